// The start: does Unity's part. Builds the level scene and its prefabs as the project's assets would, then plays
// typed commands as button clicks and runs frames.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the level from the console instead of the editor. Begin ensures a GameData exists,
/// registers tagged prefab objects, hooks Build to scene loading and loads "GameScene", where Build
/// creates the spawn points, the Fader and a Manager whose UI fields it fills by reflection. Main
/// then turns each input line into a wait, a listing, a player crash or a Manager message, and
/// prints Status afterwards. Status reads the same Manager fields back by reflection, so every name
/// built from the arrays below must match a public Manager field.
/// </summary>
public static class Play
{
	/// <summary>
	/// Each name yields a "&lt;name&gt;Btn" field; flare has a button but no HUD text.
	/// </summary>
	static readonly string[] weapons = { "canon", "gattling", "bomb", "rocket", "missile", "nuke", "flare" };
	/// <summary>
	/// Each name yields a "&lt;name&gt;Text" field, including life and score, which have no
	/// buttons.
	/// </summary>
	static readonly string[] hud = { "life", "score", "canon", "gattling", "bomb", "rocket", "missile", "nuke" };
	/// <summary>
	/// Panel fields start inactive, and Status lists them once they are active.
	/// </summary>
	static readonly string[] panels = { "HelpTip", "RateTip", "OptionsMenu", "FinishGameOver", "FinishHighScore" };
	/// <summary>
	/// Status prints how many objects carry each of these tags.
	/// </summary>
	static readonly string[] tags = { "Player", "EnemyGround", "EnemyAir" };

	/// <summary>
	/// dotnet run -- [PlaneA..PlaneE], then commands: wait S, PlayerDeath, list, or a message to the Manager.
	/// </summary>
	public static void Main (string[] args)
	{
		Begin (args.Length > 0 ? args [0] : null);
		Console.WriteLine (Status ());
		string line;
		while ((line = Console.ReadLine ()) != null)
		{
			string[] word = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (word.Length == 0)
			{
				continue;
			}
			if (word [0] == "wait")
			{
				// Invariant culture makes "wait 0.5" parse the same under any locale.
				PlayerLoop.Run (float.Parse (word [1], CultureInfo.InvariantCulture));
			}
			else if (word [0] == "list")
			{
				foreach (GameObject o in GameObject.FindObjectsOfType<GameObject> ())
				{
					Console.WriteLine ("  " + o.name + " " + o.tag + " " + o.transform.position + " " + o.transform.rotation.eulerAngles);
				}
			}
			else if (word [0] == "PlayerDeath")
			{
				PlayerDeath ();
			}
			else
			{
				// Any other first word is sent to the Manager as a message, with the second word
				// as an int argument or null when there is none.
				Level ().SendMessage (word [0], word.Length > 1 ? int.Parse (word [1]) : null);
			}
			// A message that loads another scene ends the loop, printing that scene's name.
			// "Restart" reloads GameScene, which Build rebuilds, so play continues.
			if (SceneManager.GetActiveScene ().name != "GameScene")
			{
				Console.WriteLine (SceneManager.GetActiveScene ().name);
				return;
			}
			Console.WriteLine (Status ());
		}
	}

	/// <summary>
	/// Creates GameData if there is none, stores the plane given (null keeps the saved one), registers the prefabs
	/// and loads the level.
	/// </summary>
	public static Manager Begin (string plane)
	{
		// Created only when none survived from an earlier load, since GameData destroys later
		// copies of itself.
		if (!GameData.gD)
		{
			new GameObject ("GameData").AddComponent<GameData> ();
		}
		if (plane != null)
		{
			GameData.gD.plane = plane;
		}
		foreach (string name in new[] { "PlaneA", "PlaneB", "PlaneC", "PlaneD", "PlaneE" })
		{
			Prefab (name, "Player").AddComponent<Player> ().speed = 20;
		}
		foreach (string name in new[] { "EnemyJeep", "EnemyTank", "EnemyAntiAir", "EnemyFlak", "EnemyMissileLauncher" })
		{
			Prefab (name, "EnemyGround");
		}
		Prefab ("EnemyFighter", "EnemyAir");
		Prefab ("EnemyAiPlane", "EnemyAir");
		// Built by hand because the helicopter needs rotor children that Prefab does not create.
		GameObject helicopter = new GameObject ("EnemyHelicopter") { tag = "EnemyAir" };
		helicopter.AddComponent<Helicopter> ();
		new GameObject ("Rotor").AddComponent<HelicopterRotor> ().transform.parent = helicopter.transform;
		new GameObject ("TailRotor").AddComponent<HelicopterTailRotor> ().transform.parent = helicopter.transform;
		Resources.Add (helicopter);

		// Removing before adding keeps Build subscribed once, so calling Begin again does not
		// build the scene twice per load.
		SceneManager.sceneLoaded -= Build;
		SceneManager.sceneLoaded += Build;
		SceneManager.LoadScene ("GameScene");
		// LoadScene raises sceneLoaded before returning, so Build has already created the Manager
		// found here.
		return Level ();
	}

	/// <summary>
	/// The player bomber crashes: destroyed where it is, and the Manager told its position.
	/// </summary>
	public static void PlayerDeath ()
	{
		GameObject player = GameObject.Find ("PlayerBomber");
		if (player)
		{
			GameObject.Destroy (player);
			// The Manager receives the position the bomber had when it was destroyed.
			Level ().PlayerDeath (player.transform.position);
		}
	}

	public static Manager Level ()
	{
		return GameObject.Find ("Manager").GetComponent<Manager> ();
	}

	/// <summary>
	/// One line read from the scene: time, HUD texts, panels shown, buttons hidden and dimmed, tagged objects.
	/// </summary>
	public static string Status ()
	{
		Manager m = Level ();
		return SceneManager.GetActiveScene ().name + " t=" + Time.time.ToString ("F2", CultureInfo.InvariantCulture)
			+ " |" + string.Concat (hud.Select (h => " " + h + " " + Field<Text> (m, h + "Text").text))
			+ " | shown:" + string.Concat (panels.Where (p => Field<GameObject> (m, p).activeSelf).Select (p => " " + p))
			+ " | hidden:" + string.Concat (weapons.Where (w => !Field<GameObject> (m, w + "Btn").activeSelf).Select (w => " " + w))
			+ " | dimmed:" + string.Concat (weapons.Where (w => Field<GameObject> (m, w + "Btn").GetComponent<Image> ().color.a < 1).Select (w => " " + w))
			+ " |" + string.Concat (tags.Select (t => " " + t + " " + GameObject.FindGameObjectsWithTag (t).Length));
	}

	/// <summary>
	/// Builds the level scene with the inspector's values, then runs its first frame.
	/// </summary>
	static void Build (Scene scene)
	{
		// sceneLoaded fires for every load, but only GameScene gets objects built.
		if (scene.name != "GameScene")
		{
			return;
		}
		LevelSpecific level = new GameObject ("LevelSpecific").AddComponent<LevelSpecific> ();
		level.spawnPosition = new[] { Point ("SpawnGround1", -150, -80), Point ("SpawnGround2", 0, -80), Point ("SpawnGround3", 150, -80) };
		level.jetSpawn = Point ("jetSpawn", -235, 40);
		level.spawnPlayer = Point ("spawnPlayer", -100, 60);
		new GameObject ("Fader").AddComponent<Fader> ();

		GameObject managerObject = new GameObject ("Manager");
		// Five AudioSources are added before the Manager component, so they already exist when it
		// is added.
		for (int i = 0; i < 5; i++)
		{
			managerObject.AddComponent<AudioSource> ();
		}
		Manager m = managerObject.AddComponent<Manager> ();
		foreach (string w in weapons)
		{
			GameObject button = new GameObject (w + "Btn");
			button.AddComponent<Image> ();
			button.AddComponent<BtnFade> ();
			Set (m, w + "Btn", button);
		}
		foreach (string h in hud)
		{
			Text text = new GameObject (h + "Text").AddComponent<Text> ();
			text.text = "0";
			Set (m, h + "Text", text);
		}
		foreach (string p in panels)
		{
			GameObject panel = new GameObject (p);
			panel.SetActive (false);
			Set (m, p, panel);
		}
		m.life = 3;
		// The chained assignment sets both the current count and the full quantity.
		m.canon = m.canonQty = 6;
		m.gattling = m.gattlingQty = 20;
		m.bomb = m.bombQty = 4;
		m.canonReloadTime = 0.5f;
		m.gattlingReloadTime = 0.1f;
		m.bombReloadTime = 2;
		m.flareReloadTime = 5;
		m.spawnTime = 3;
		m.spawnMin = 1;
		m.spawnInc = -0.1f;
		m.spawnMax = 6;
		// A single 1/60 s step runs the Manager's first frame before the first Status is printed.
		PlayerLoop.Run (1 / 60f);
	}

	static GameObject Prefab (string name, string tag)
	{
		GameObject prefab = new GameObject (name) { tag = tag };
		Resources.Add (prefab);
		return prefab;
	}

	static GameObject Point (string name, float x, float y)
	{
		GameObject point = new GameObject (name);
		point.transform.position = new Vector3 (x, y, 0);
		return point;
	}

	static void Set (Manager m, string field, object value)
	{
		// GetField finds only public fields, so a misspelled name returns null and SetValue
		// throws.
		typeof (Manager).GetField (field).SetValue (m, value);
	}

	static T Field<T> (Manager m, string field)
	{
		// The cast throws if the field's type is not T.
		return (T) typeof (Manager).GetField (field).GetValue (m);
	}
}
