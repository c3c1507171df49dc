// Stand-in for the Unity engine, which can't run here: only the members that src/, example/ and tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal static List<GameObject> scene = new List<GameObject> ();
		internal bool destroyed;
		internal bool kept;
		public string name;

		public static implicit operator bool (Object o)
		{
			return o != null && !o.destroyed;
		}

		/// <summary>
		/// Clones a GameObject with its children and components, calls Awake and puts the copy in the scene.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject o = ((GameObject) original).Clone (null);
			o.name = original.name + "(Clone)";
			o.transform.position = position;
			o.transform.rotation = rotation;
			o.Awake ();
			return o;
		}

		/// <summary>
		/// Objects are marked dead at once here, whereas Unity delays destruction to the end of the
		/// frame. Passing a component fails the cast, while Unity would remove just that component.
		/// </summary>
		public static void Destroy (Object obj)
		{
			GameObject o = (GameObject) obj;
			o.destroyed = true;
			o.components.ForEach (c => c.destroyed = true);
			scene.Remove (o);
			foreach (Transform child in o.transform.children)
			{
				Destroy (child.gameObject);
			}
		}

		public static void DontDestroyOnLoad (Object obj)
		{
			obj.kept = true;
		}

		/// <summary>
		/// The live active scene objects of type T, GameObjects or components.
		/// </summary>
		public static T[] FindObjectsOfType<T> () where T : Object
		{
			return scene.Where (g => g.activeSelf).SelectMany (g => new Object[] { g }.Concat (g.components)).OfType<T> ().ToArray ();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		public string tag = "Untagged";
		public Transform transform;

		public bool activeSelf { get; private set; } = true;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform ();
			Attach (transform);
			scene.Add (this);
		}

		public void SetActive (bool value)
		{
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T c = Attach (new T ());
			Call (c, "Awake");
			return c;
		}

		public T GetComponent<T> ()
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		public T[] GetComponents<T> ()
		{
			return components.OfType<T> ().ToArray ();
		}

		/// <summary>
		/// Calls the method of that name, public or private, on each component whose parameters fit.
		/// </summary>
		public void SendMessage (string methodName, object value = null)
		{
			object[] args = value == null ? new object[0] : new[] { value };
			// A message that no component takes is dropped silently, while Unity's SendMessage
			// logs an error by default.
			foreach (Component c in components.ToArray ())
			{
				MethodInfo m = c.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault (x => x.Name == methodName && Fits (x.GetParameters (), args));
				m?.Invoke (c, args);
			}
		}

		public static GameObject Find (string name)
		{
			return scene.FirstOrDefault (g => g.activeSelf && g.name == name);
		}

		public static GameObject[] FindGameObjectsWithTag (string tag)
		{
			return scene.Where (g => g.activeSelf && g.tag == tag).ToArray ();
		}

		static bool Fits (ParameterInfo[] p, object[] args)
		{
			return p.Length == args.Length && (p.Length == 0 || p[0].ParameterType.IsInstanceOfType (args[0]));
		}

		internal static void Call (Component c, string method)
		{
			c.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke (c, null);
		}

		T Attach<T> (T c) where T : Component
		{
			c.gameObject = this;
			components.Add (c);
			return c;
		}

		internal GameObject Clone (Transform parent)
		{
			GameObject o = new GameObject (name) { tag = tag, activeSelf = activeSelf };
			o.transform.position = transform.position;
			o.transform.rotation = transform.rotation;
			o.transform.parent = parent;
			foreach (Component c in components.Where (c => !(c is Transform)))
			{
				Component copy = c.Copy ();
				if (copy is MonoBehaviour b)
				{
					b.started = false;
				}
				o.Attach (copy);
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Clone (o.transform);
			}
			return o;
		}

		internal void Awake ()
		{
			foreach (Component c in components.ToArray ())
			{
				Call (c, "Awake");
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Awake ();
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}

		public T[] GetComponents<T> ()
		{
			return gameObject.GetComponents<T> ();
		}

		public void SendMessage (string methodName, object value = null)
		{
			gameObject.SendMessage (methodName, value);
		}

		internal Component Copy ()
		{
			return (Component) MemberwiseClone ();
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		/// <summary>
		/// Runs the routine to its first yield now; the player loop resumes it while its object lives.
		/// </summary>
		public void StartCoroutine (IEnumerator routine)
		{
			PlayerLoop.Resume (new PlayerLoop.Routine { owner = gameObject, steps = routine });
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		internal List<Transform> children = new List<Transform> ();
		Transform parentTransform;

		/// <summary>
		/// This returns the world rotation even for a child, unlike Unity, where a parented
		/// transform's local rotation differs.
		/// </summary>
		public Quaternion localRotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}

		/// <summary>
		/// This adds Euler angles axis by axis, whereas Unity composes the rotation in local space.
		/// </summary>
		public void Rotate (Vector3 eulers)
		{
			Vector3 e = rotation.eulerAngles;
			rotation = Quaternion.Euler (e.x + eulers.x, e.y + eulers.y, e.z + eulers.z);
		}
	}

	/// <summary>
	/// Runs frames at 60 a second: Start once on each new behaviour of a live active object, then Update, then the
	/// coroutines whose wait is over.
	/// </summary>
	public static class PlayerLoop
	{
		internal class Routine
		{
			public GameObject owner;
			public IEnumerator steps;
			public float until;
		}

		static List<Routine> waiting = new List<Routine> ();

		public static void Run (float seconds)
		{
			for (int frame = (int) Math.Round (seconds * 60); frame > 0; frame--)
			{
				Time.deltaTime = Time.timeScale / 60;
				Time.time += Time.deltaTime;
				MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour> ();
				foreach (MonoBehaviour b in behaviours.Where (b => !b.started))
				{
					b.started = true;
					GameObject.Call (b, "Start");
				}
				foreach (MonoBehaviour b in behaviours.Where (b => b.gameObject))
				{
					GameObject.Call (b, "Update");
				}
				Routine[] due = waiting.Where (r => Time.time >= r.until).ToArray ();
				waiting.RemoveAll (due.Contains);
				foreach (Routine r in due)
				{
					Resume (r);
				}
			}
		}

		internal static void Resume (Routine r)
		{
			if (r.owner && r.steps.MoveNext ())
			{
				r.until = r.steps.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
				waiting.Add (r);
			}
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public static class Random
	{
		static System.Random random = new System.Random ();

		public static int Range (int min, int max)
		{
			return random.Next (min, max);
		}

		/// <summary>
		/// This never returns max, whereas Unity's float Random.Range can.
		/// </summary>
		public static float Range (float min, float max)
		{
			return min + (float) random.NextDouble () * (max - min);
		}
	}

	public static class Resources
	{
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject> ();

		/// <summary>
		/// Registers a prefab under its name and takes it out of the scene.
		/// </summary>
		public static void Add (GameObject prefab)
		{
			Object.scene.Remove (prefab);
			foreach (Transform child in prefab.transform.children)
			{
				Add (child.gameObject);
			}
			prefabs[prefab.name] = prefab;
		}

		/// <summary>
		/// The prefab of that name; any other name is a blank placeholder (missing art).
		/// </summary>
		public static Object Load (string name)
		{
			// An unknown name gives an empty registered GameObject here, while Unity's
			// Resources.Load gives null.
			if (!prefabs.ContainsKey (name))
			{
				Add (new GameObject (name));
			}
			return prefabs[name];
		}
	}

	public class AudioSource : Component
	{
		/// <summary>
		/// This plays nothing, unlike Unity.
		/// </summary>
		public void Play ()
		{
		}
	}

	[AttributeUsage (AttributeTargets.Class)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored, so AddComponent adds no required components as Unity does.
		/// </summary>
		public RequireComponent (Type type)
		{
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public static Vector3 up = new Vector3 (0, 1, 0);
		public static Vector3 forward = new Vector3 (0, 0, 1);

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator * (Vector3 v, float f)
		{
			return new Vector3 (v.x * f, v.y * f, v.z * f);
		}

		public static float Distance (Vector3 a, Vector3 b)
		{
			return (float) Math.Sqrt ((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		}

		public override string ToString ()
		{
			return string.Format ("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	/// <summary>
	/// Holds Euler angles, each kept in 0..360.
	/// </summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion identity = Euler (0, 0, 0);

		public static Quaternion Euler (float x, float y, float z)
		{
			return new Quaternion { eulerAngles = new Vector3 (Wrap (x), Wrap (y), Wrap (z)) };
		}

		static float Wrap (float angle)
		{
			return (angle % 360 + 360) % 360;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}
	}

	public static class Application
	{
		/// <summary>
		/// A folder under the user's local application data, created if missing.
		/// </summary>
		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game")).FullName; }
		}

		public static void OpenURL (string url)
		{
			// This prints the line instead of opening a page as Unity does.
			Console.WriteLine ("open " + url);
		}
	}
}
