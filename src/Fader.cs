using UnityEngine;
using UnityEngine.SceneManagement;

public class Fader : MonoBehaviour
{
	/// <summary>
	/// Loads the scene of that name; "Restart" loads the active scene again.
	/// </summary>
	public void Fade (string scene)
	{
		if (scene == "Restart")
		{
			scene = SceneManager.GetActiveScene ().name;
		}
		SceneManager.LoadScene (scene);
	}
}
