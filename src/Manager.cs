/*
 * Runs a level of the game. Start reads the spawn markers and the chosen plane, sets weapon caps
 * and dims unavailable buttons, spawns the player and the clouds, and starts the enemy spawn loop.
 * Update refills canon, gattling and bomb ammo one unit per reload interval, up to their capacity
 * counters. The button handlers fire weapons from the player's position and use SendMessage to set
 * projectile velocity or target and to fade buttons. PlayerDeath spends lives or ends the game,
 * and RemoveEnemy frees a slot in the live-enemy count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Start indexes audio sources 0 to 4 as canon, bomb, rocket, missile and gattling, so the object
/// needs five sources in that order.
/// </summary>
[RequireComponent (typeof (AudioSource))]
public class Manager : MonoBehaviour
{
	private GameObject playerObject;
	private Player playerScript;

	public GameObject cameraOjbect;

	public GameObject canonBtn;
	public GameObject gattlingBtn;
	public GameObject bombBtn;
	public GameObject rocketBtn;
	public GameObject missileBtn;
	public GameObject nukeBtn;
	public GameObject flareBtn;

	/// <summary>
	/// spawnTime is the delay between spawn passes; each spawn shifts it by spawnInc and floors it
	/// at spawnMin, and spawnMax caps spawnQty.
	/// </summary>
	public float spawnTime;
	public float spawnMin;
	public float spawnInc;
	public int spawnMax;

	public GameObject[] spawnPosition;
	public GameObject jetSpawn;
	public GameObject spawnPlayer;
	/// <summary>
	/// Counts enemies spawned minus RemoveEnemy calls.
	/// </summary>
	private int spawnQty;

	public int life;
	public int canon;
	public int gattling;
	public int bomb;
	public int rocket;
	public int missile;
	public int nuke;
	public int score;

	/// <summary>
	/// Refill capacities: Update raises canon, gattling and bomb only until they reach these
	/// values.
	/// </summary>
	public int canonQty;
	public int gattlingQty;
	public int bombQty;

	public GameObject FinishGameOver;
	public GameObject FinishHighScore;

	public GameObject HelpTip;
	public GameObject RateTip;
	public GameObject OptionsMenu;

	/// <summary>
	/// Per-plane caps set in Start. AddCanon and AddBomb compare capacity against them, while
	/// rocket, missile and nuke compare the current count.
	/// </summary>
	private int gattlingMax;
	private int canonMax;
	private int bombMax;
	private int rocketMax;
	private int missileMax;
	private int nukeMax;

	/// <summary>
	/// Name of the player prefab loaded from Resources, taken from GameData.
	/// </summary>
	private string plane;
	/// <summary>
	/// Exclusive upper bound for the enemy roll in SpawnEnemy: 40 never yields EnemyAiPlane, and 42
	/// lets rolls 40 and 41 pick it.
	/// </summary>
	private int spawnType;

	public float canonReloadTime;
	public float gattlingReloadTime;
	public float bombReloadTime;
	public float flareReloadTime;

	/// <summary>
	/// Each holds the Time.time after which the next refill or flare is allowed.
	/// </summary>
	private float canonReloadTimer;
	private float gattlingReloadTimer;
	private float flareReloadTimer;
	private float bombReloadTimer;

	public Text canonText;
	public Text gattlingText;
	public Text bombText;
	public Text rocketText;
	public Text missileText;
	public Text nukeText;
	public Text lifeText;
	public Text scoreText;

	private AudioSource[] aSources;
	private AudioSource canonFire;
	private AudioSource bombFire;
	private AudioSource rocketFire;
	private AudioSource missileFire;
	private AudioSource gattlingFire;

	void Start ()
	{
		// Needs an object named LevelSpecific in the scene, or GetComponent is called on null.
		LevelSpecific data = GameObject.Find ("LevelSpecific").GetComponent<LevelSpecific> ();
		spawnPosition = data.spawnPosition;
		jetSpawn = data.jetSpawn;
		spawnPlayer = data.spawnPlayer;

		lifeText.text = life.ToString ();
		rocketText.text = rocket.ToString ();
		missileText.text = missile.ToString ();
		nukeText.text = nuke.ToString ();
		bombText.text = bomb.ToString ();
		canonText.text = canon.ToString ();
		gattlingText.text = gattling.ToString ();

		// Inspector start counts are the default caps. A plane name matching no branch below keeps
		// these, and its rocket, missile and nuke caps stay 0.
		canonMax = canon;
		bombMax = bomb;
		gattlingMax = gattling;

		plane = GameData.gD.plane;

		if (plane == "PlaneA")
		{
			canonMax = 12;
			bombMax = 6;
			rocketMax = 0;
			missileMax = 0;
			nukeMax = 0;
			gattlingMax = 0;
			// An alpha of 0.1 shows these weapons as unavailable without hiding them.
			rocketBtn.GetComponent<Image> ().color = new Color (1, 1, 1, 0.1f);
			missileBtn.GetComponent<Image> ().color = new Color (1, 1, 1, 0.1f);
			nukeBtn.GetComponent<Image> ().color = new Color (1, 1, 1, 0.1f);
			gattlingBtn.SetActive (false);
			rocketText.color = new Color (1, 1, 1, 0.1f);
			missileText.color = new Color (1, 1, 1, 0.1f);
			nukeText.color = new Color (1, 1, 1, 0.1f);
			spawnType = 40;
		}

		if (plane == "PlaneB")
		{
			canonMax = 12;
			bombMax = 8;
			rocketMax = 8;
			missileMax = 0;
			nukeMax = 0;
			gattlingMax = 0;
			missileBtn.GetComponent<Image> ().color = new Color (1, 1, 1, 0.1f);
			nukeBtn.GetComponent<Image> ().color = new Color (1, 1, 1, 0.1f);
			gattlingBtn.SetActive (false);
			missileText.color = new Color (1, 1, 1, 0.1f);
			nukeText.color = new Color (1, 1, 1, 0.1f);
			spawnType = 40;
		}

		if (plane == "PlaneC")
		{
			canonMax = 12;
			bombMax = 10;
			rocketMax = 10;
			missileMax = 10;
			nukeMax = 0;
			gattlingMax = 0;
			nukeBtn.GetComponent<Image> ().color = new Color (1, 1, 1, 0.1f);
			gattlingBtn.SetActive (false);
			nukeText.color = new Color (1, 1, 1, 0.1f);
			spawnType = 42;
		}

		if (plane == "PlaneD")
		{
			canonMax = 12;
			bombMax = 12;
			rocketMax = 12;
			missileMax = 12;
			nukeMax = 12;
			gattlingMax = 0;
			gattlingBtn.SetActive (false);
			spawnType = 42;
		}

		if (plane == "PlaneE")
		{
			canonMax = 12;
			bombMax = 12;
			rocketMax = 12;
			missileMax = 12;
			nukeMax = 12;
			gattlingMax = 12;
			canonBtn.SetActive (false);
			spawnType = 42;
		}

		// Restart must run after plane is set, because it loads that prefab. The spawn loop needs
		// spawnPosition, which was copied above.
		Restart ();
		SpawnStart ();
		StartCoroutine (SpawnEnemy ());

		// The count is read before it is incremented, so the help tip shows on the first play and
		// the rate tip on the eleventh.
		int pC = GameData.gD.noPlays;
		if (pC == 0)
		{
			HelpTip.SetActive (true);
		}
		if (pC == 10)
		{
			RateTip.SetActive (true);
		}
		GameData.gD.noPlays++;
		GameData.gD.Save ();

		aSources = GetComponents<AudioSource> ();
		canonFire = aSources [0];
		bombFire = aSources [1];
		rocketFire = aSources [2];
		missileFire = aSources [3];
		gattlingFire = aSources [4];
	}

	void Update ()
	{
		// Canon
		if (canon < canonQty)
		if (Time.time > canonReloadTimer)
		{
			// The timer resets on each unit. With a 0.5 s reload and 12 shots spent, the load is
			// full again after about 6 s.
			canonReloadTimer = Time.time + canonReloadTime;
			canon++;
			canonText.text = canon.ToString ();
		}
		// Gattling
		if (gattling < gattlingQty)
		if (Time.time > gattlingReloadTimer)
		{
			gattlingReloadTimer = Time.time + gattlingReloadTime;
			gattling++;
			gattlingText.text = gattling.ToString ();
		}
		// Bomb
		if (bomb < bombQty)
		if (Time.time > bombReloadTimer)
		{
			bombReloadTimer = Time.time + bombReloadTime;
			bomb++;
			bombText.text = bomb.ToString ();
			// The bomb button is unfaded as soon as any bomb is back.
			bombBtn.SendMessage ("Fade", false);
		}
	}
	// LEVEL

	public void Restart ()
	{
		// Tagged objects are collected before the new player is made, so the new player is not
		// among those destroyed.
		GameObject[] o = GameObject.FindGameObjectsWithTag ("Player");
		foreach (GameObject go in o)
		{
			Destroy (go);
		}

		GameObject[] o1 = GameObject.FindGameObjectsWithTag ("EnemyGround");
		foreach (GameObject go1 in o1)
		{
			Destroy (go1);
		}

		GameObject[] o2 = GameObject.FindGameObjectsWithTag ("EnemyAir");
		foreach (GameObject go2 in o2)
		{
			Destroy (go2);
		}

		playerObject = Instantiate (Resources.Load (plane), spawnPlayer.transform.position, Quaternion.Euler (0, 0, 180)) as GameObject;
		// Helicopter looks the player up by this name.
		playerObject.name = "PlayerBomber";
		playerScript = playerObject.GetComponent<Player> ();
	}

	public void AddScore (int qty)
	{
		score += qty;
		scoreText.text = score.ToString ();
	}

	public void AddLife (int qty)
	{
		life += qty;
		lifeText.text = life.ToString ();
	}

	public void AddCanon (int qty)
	{
		// The check comes before the add, so canonQty 11 with cap 12 and qty 2 ends at 13.
		if (canonQty < canonMax)
		{
			canon += qty;
			canonQty += qty;
			canonText.text = canon.ToString ();
		}
	}

	public void AddBomb (int qty)
	{
		if (bombQty < bombMax)
		{
			bomb += qty;
			bombQty += qty;
			bombText.text = bomb.ToString ();
			bombBtn.SendMessage ("Fade", false);
		}
	}

	public void AddMissile (int qty)
	{
		if (missile < missileMax)
		{
			missile += qty;
			missileText.text = missile.ToString ();
			missileBtn.SendMessage ("Fade", false);
		}
	}

	public void AddRocket (int qty)
	{
		if (rocket < rocketMax)
		{
			rocket += qty;
			rocketText.text = rocket.ToString ();
			rocketBtn.SendMessage ("Fade", false);
		}
	}

	public void AddNuke (int qty)
	{
		if (nuke < nukeMax)
		{
			nuke += qty;
			nukeText.text = nuke.ToString ();
			nukeBtn.SendMessage ("Fade", false);
		}
	}

	public void MenuBtn ()
	{
		// Options may have paused time. The score is stored before fading to the menu.
		Time.timeScale = 1;
		GameData.gD.SetScore (score);
		GameObject.Find ("Fader").SendMessage ("Fade", "MenuScene");
	}

	public void OptionsBtn ()
	{
		// Opening the options menu pauses the game by setting timeScale to 0, and closing it
		// resumes.
		if (OptionsMenu.activeSelf == true)
		{
			OptionsMenu.SetActive (false);
			Time.timeScale = 1;
		}
		else
		{
			OptionsMenu.SetActive (true);
			Time.timeScale = 0;
		}
	}

	public void RestartBtn ()
	{
		Time.timeScale = 1;
		GameObject.Find ("Fader").SendMessage ("Fade", "Restart");
	}

	public void GetFullGameBtn ()
	{
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.games.bomberFighterPro");
	}

	public void HelpCloseBtn ()
	{
		HelpTip.SetActive (false);
	}

	public void RateCloseBtn ()
	{
		RateTip.SetActive (false);
	}

	public void RateBtn ()
	{
		RateTip.SetActive (false);
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.games.bomberFighterLite");
	}

	public void ShareCloseBtn ()
	{
	}

	public void ShareBtn ()
	{
		Application.OpenURL ("https://www.facebook.com/sharer/sharer.php?u=https%3A//gamepage.example/");
	}

	// WEAPONS

	public void CanonBtn ()
	{
		// The canon fires only with a full load, emptying it at 0.05 s spacing. The button stays
		// faded for (canon + 1) reloads, for example 13 × 0.5 = 6.5 s for 12 shells.
		if (playerObject)
		if (canon == canonQty)
		{
			canonBtn.SendMessage ("Fade", false);
			canonReloadTimer = Time.time + canonReloadTime;
			StartCoroutine (DisableBtn (canonBtn, (canon + 1) * canonReloadTime));
			StartCoroutine (MultiFire (canon, 0.05f));
		}
	}

	public void GattlingBtn ()
	{
		if (playerObject)
		if (gattling == gattlingQty)
		{
			gattlingBtn.SendMessage ("Fade", false);
			// Like the canon, but with 0.02 s between rounds.
			gattlingReloadTimer = Time.time + gattlingReloadTime;
			StartCoroutine (DisableBtn (gattlingBtn, (gattling + 1) * gattlingReloadTime));
			StartCoroutine (GattlingFire (gattling, 0.02f));
		}
	}

	public void BombBtn ()
	{
		if (playerObject)
		if (bomb > 0)
		{
			bombFire.Play ();
			GameObject o = Instantiate (Resources.Load ("WeaponBombA"), playerObject.transform.position, playerObject.transform.rotation)as GameObject;
			// The bomb takes the player's current speed from Player.GetSpeed.
			o.SendMessage ("SetVelocity", playerScript.GetSpeed ());
			bomb--;
			// Each drop pushes the next bomb refill back by a full interval.
			bombReloadTimer = Time.time + bombReloadTime;
			bombText.text = bomb.ToString ();
			if (bomb == 0)
			{
				bombBtn.SendMessage ("Fade", true);
			}
		}
	}

	public void RocketBtn ()
	{
		if (playerObject)
		if (rocket > 0)
		{
			rocketFire.Play ();
			GameObject o = Instantiate (Resources.Load ("WeaponRocketA"), playerObject.transform.position, playerObject.transform.rotation)as GameObject;
			// Rockets get a fixed speed of 30 rather than the player's speed.
			o.SendMessage ("SetVelocity", 30);
			rocket--;
			rocketText.text = rocket.ToString ();
			if (rocket == 0)
			{
				rocketBtn.SendMessage ("Fade", true);
			}
		}
	}

	public void MissileBtn ()
	{
		if (playerObject)
		if (missile > 0)
		{
			// Picks the nearest EnemyAir within 100 units. If none is that close, nothing is fired
			// and no missile is spent.
			float distMin = 100.0f;
			int dMin = 0;
			GameObject[] objects = GameObject.FindGameObjectsWithTag ("EnemyAir");
			if (objects.Length > 0)
			{
				for (int i = 0; i < objects.Length; i++)
				{
					float d = Vector3.Distance (playerObject.transform.position, objects [i].transform.position);
					if (d < distMin)
					{
						dMin = i;
						distMin = d;
					}
				}

				if (distMin < 100)
				{
					missileFire.Play ();
					GameObject o = Instantiate (Resources.Load ("WeaponMissileA"), playerObject.transform.position, playerObject.transform.rotation)as GameObject;
					// The missile starts at the player's heading and is then given its target.
					o.SendMessage ("SetAngle", playerObject.transform.rotation.eulerAngles.z);
					o.SendMessage ("SetTarget", objects [dMin]);
					missile--;
					missileText.text = missile.ToString ();
				}
				else
				{
					Debug.Log ("nothing to fire play sound");
				}
			}
		}
	}

	public void NukeBtn ()
	{
		if (playerObject)
		if (nuke > 0)
		{
			// The nuke reuses the bomb sound.
			bombFire.Play ();
			GameObject o = Instantiate (Resources.Load ("WeaponNukeA"), playerObject.transform.position, playerObject.transform.rotation)as GameObject;
			o.SendMessage ("SetVelocity", playerScript.GetSpeed ());
			nuke--;
			nukeText.text = nuke.ToString ();
		}
	}

	public void FlareBtn ()
	{
		// The flare is limited only by its timer, not by an ammo count.
		if (playerObject)
		if (Time.time > flareReloadTimer)
		{
			flareBtn.SendMessage ("Fade", false);
			flareReloadTimer = Time.time + flareReloadTime;
			StartCoroutine (DisableBtn (flareBtn, flareReloadTime));
			GameObject o = Instantiate (Resources.Load ("Flare"), playerObject.transform.position, playerObject.transform.rotation)as GameObject;
			o.SendMessage ("SetVelocity", playerScript.GetSpeed ());
		}
	}

	public void PlayerDeath (Vector3 pos)
	{
		// life counts spare planes: with life 2, the first two deaths respawn and the third ends
		// the game.
		if (life > 0)
		{
			life--;
			lifeText.text = life.ToString ();
			bombBtn.SendMessage ("Fade", false);
			StartCoroutine (SpawnPlayer (pos, 1.0f));
		}
		else
		{
			// GameData.gD.score is read after SetScore, and a lower current score shows the
			// game-over panel.
			GameData.gD.SetScore (score);
			if (score < GameData.gD.score)
			{
				FinishGameOver.SetActive (true);
			}
			else
			{
				FinishHighScore.SetActive (true);
			}
		}
	}

	public int GetPlayerScore ()
	{
		return score;
	}

	// COROUTINES
	public IEnumerator SpawnPlayer (Vector3 pos, float time)
	{
		yield return new WaitForSeconds (time);
		if (pos.x < -165)
		{
			pos.x = -120;
		}
		else if (pos.x > 165)
		{
			pos.x = 120;
		}
		// Respawns at the spawnPlayer marker with the same name and rotation as Restart, so
		// Helicopter finds the new player.
		playerObject = Instantiate (Resources.Load (plane), spawnPlayer.transform.position, Quaternion.Euler (0, 0, 180)) as GameObject;
		playerObject.name = "PlayerBomber";
		playerScript = playerObject.GetComponent<Player> ();
	}

	public IEnumerator MultiFire (int qty, float time)
	{
		// Fires qty shots, one every time seconds. While the player is gone, a shot is still
		// counted but not fired, and no ammo is spent.
		int count = 0;
		bool loop = true;
		while (loop == true)
		{
			count++;
			if (count == qty)
			{
				loop = false;
			}
			if (playerObject)
			{
				canonFire.Play ();
				// Integer Random.Range returns -20 to 19, and integer division by 10 gives a
				// whole-degree spread from -2 to 1.
				Quaternion p1Rot = Quaternion.Euler (0, 0, (playerObject.transform.rotation.eulerAngles.z + Random.Range (-20, 20) / 10));
				GameObject o1 = Instantiate (Resources.Load ("WeaponCanonA"), playerObject.transform.position, p1Rot)as GameObject;
				o1.SendMessage ("SetVelocity", 50);
				canon--;
				canonText.text = canon.ToString ();
			}
			yield return new WaitForSeconds (time);
		}
	}

	public IEnumerator GattlingFire (int qty, float time)
	{
		int count = 0;
		bool loop = true;
		while (loop == true)
		{
			count++;
			if (count == qty)
			{
				loop = false;
			}
			if (playerObject)
			{
				gattlingFire.Play ();
				Quaternion p1Rot = Quaternion.Euler (0, 0, (playerObject.transform.rotation.eulerAngles.z + Random.Range (-20, 20) / 10));
				GameObject o1 = Instantiate (Resources.Load ("WeaponGattlingA"), playerObject.transform.position, p1Rot)as GameObject;
				o1.SendMessage ("SetVelocity", 50);
				// Each round spends ammo as it leaves, so Update can begin refilling once the
				// timer set in GattlingBtn passes.
				gattling--;
				gattlingText.text = gattling.ToString ();
			}
			yield return new WaitForSeconds (time);
		}
	}

	public IEnumerator DisableBtn (GameObject btn, float time)
	{
		// Fades the button, then restores it after time seconds.
		btn.SendMessage ("Fade", true);
		yield return new WaitForSeconds (time);
		btn.SendMessage ("Fade", false);
	}

	public IEnumerator SpawnEnemy ()
	{
		bool loop = true;
		while (loop == true)
		{
			// The loop never exits; at spawnMax it only waits out spawnTime.
			if (spawnQty < spawnMax)
			{
				// One ground spawn point is picked each pass and used only by ground types.
				Vector3 spawn = spawnPosition [Random.Range (0, spawnPosition.Length)].transform.position;
				float y = 0;
				string enemyType = string.Empty;
				for (int i = 0; i < 1; i++)
				{
					GameObject o;
					// Roll bands: 0-9 jeep, 10-19 tank, 20-24 anti-air, 25-29 flak, 30-34 missile
					// launcher, 35-37 helicopter, 38-39 fighter, 40 and up AI plane. With
					// spawnType 40, a jeep comes up 25% of the time and a fighter 5%.
					int index = Random.Range (0, spawnType);
					if (index >= 0 & index < 10)
					{
						enemyType = "EnemyJeep";
					}
					if (index >= 10 & index < 20)
					{
						enemyType = "EnemyTank";
					}
					if (index >= 20 & index < 25)
					{
						enemyType = "EnemyAntiAir";
					}
					if (index >= 25 & index < 30)
					{
						enemyType = "EnemyFlak";
					}
					if (index >= 30 & index < 35)
					{
						enemyType = "EnemyMissileLauncher";
					}
					if (index >= 35 & index < 38)
					{
						enemyType = "EnemyHelicopter";
					}
					if (index >= 38 & index < 40)
					{
						enemyType = "EnemyFighter";
					}
					if (index >= 40)
					{
						enemyType = "EnemyAiPlane";
					}
					// Air types start at height 200 with a random x. Fighters start at x -235,
					// between the jetSpawn height and 120. Others start at the ground point.
					if (enemyType == "EnemyHelicopter" || enemyType == "EnemyAiPlane")
					{
						o = Instantiate (Resources.Load (enemyType), new Vector3 (Random.Range (-200, 200), 200, 0), Quaternion.Euler (0, 0, 0))as GameObject;
					}
					else if (enemyType == "EnemyFighter")
					{
						o = Instantiate (Resources.Load (enemyType), new Vector3 (-235, Random.Range (jetSpawn.transform.position.y, 120), 0), Quaternion.Euler (0, y, 0))as GameObject;
					}
					else
					{
						o = Instantiate (Resources.Load (enemyType), spawn, Quaternion.Euler (0, y, 0))as GameObject;
					}
					// Enemies are told the player's plane and given this object to call back.
					o.SendMessage ("SetPlayerType", plane);
					o.SendMessage ("SetManager", gameObject);
				}
				// With spawnTime 5, spawnInc -0.2 and spawnMin 2, the delay reaches 2 after 15
				// spawns and stays there.
				spawnTime += spawnInc;
				if (spawnTime < spawnMin)
				{
					spawnTime = spawnMin;
				}
				spawnQty++;
			}
			yield return new WaitForSeconds (spawnTime);
		}
	}

	// BACKGROUND
	void SpawnStart ()
	{
		// Integer Random.Range(1, 3) gives 1 or 2, so each of the 15 clouds loads Cloud1 or
		// Cloud2.
		for (int i = 0; i < 15; i++)
		{
			float r = Random.Range (1, 3);
			GameObject o = Instantiate (Resources.Load ("Cloud" + r), new Vector3 (Random.Range (-180, 180), Random.Range (-90, 120), -1), Quaternion.identity)as GameObject;
		}
	}

	public void RemoveEnemy ()
	{
		// Frees a spawn slot so SpawnEnemy can add another enemy.
		spawnQty--;
	}
}
