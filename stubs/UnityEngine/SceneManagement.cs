// Stand-in for Unity's scene loading: the start builds a scene when it is loaded.
using System;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		static Scene active;

		/// <summary>
		/// Where the start builds the scene just loaded.
		/// </summary>
		public static event Action<Scene> sceneLoaded;

		/// <summary>
		/// Destroys every object not kept by DontDestroyOnLoad and makes the scene of that name active.
		/// </summary>
		public static void LoadScene (string sceneName)
		{
			foreach (GameObject o in Object.scene.ToArray ())
			{
				if (!o.kept)
				{
					Object.Destroy (o);
				}
			}
			active = new Scene { name = sceneName };
			sceneLoaded?.Invoke (active);
		}

		public static Scene GetActiveScene ()
		{
			return active;
		}
	}
}
