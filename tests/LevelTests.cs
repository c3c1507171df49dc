/*
 * Exercises one game level end to end. Each test fills GameData with a chosen play count and best
 * score, starts a level through Play.Begin, presses Manager buttons, and advances time with
 * PlayerLoop.Run at 60 frames a second. It then checks the text of Play.Status, the HUD texts, how
 * far buttons are dimmed, and counts of live objects. The object list, GameData.gD and
 * Time.timeScale are static and carry over from one test to the next, which is why the assembly
 * attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The level's jobs: built with the start's builder, clicked through the Manager, run with the player loop.
/// </summary>
public class LevelTests
{
	/// <summary>
	/// xUnit builds a fresh instance for each test, so this runs before every test. On Unix-like
	/// systems .NET takes LocalApplicationData from XDG_DATA_HOME, which sends the save file to a
	/// temp folder. timeScale is reset because the options tests change it.
	/// </summary>
	public LevelTests ()
	{
		Environment.SetEnvironmentVariable ("XDG_DATA_HOME", Path.Combine (Path.GetTempPath (), "GameTests"));
		Time.timeScale = 1;
	}

	/// <summary>
	/// The level for the plane, after noPlays plays with the best score best.
	/// </summary>
	static Manager Level (string plane, int noPlays = 1, int best = 0)
	{
		// If an earlier GameData is still live, the new one destroys itself in Awake, so these
		// assignments go to whichever instance is current. They override any values Awake read
		// from the save file.
		new GameObject ("GameData").AddComponent<GameData> ();
		GameData.gD.noPlays = noPlays;
		GameData.gD.score = best;
		return Play.Begin (plane);
	}

	static int Count (string name)
	{
		// Clones carry the "(Clone)" suffix, and only live objects whose activeSelf is true are
		// counted.
		return GameObject.FindObjectsOfType<GameObject> ().Count (o => o.name == name);
	}

	static int Enemies ()
	{
		return GameObject.FindGameObjectsWithTag ("EnemyGround").Length + GameObject.FindGameObjectsWithTag ("EnemyAir").Length;
	}

	static bool Dimmed (GameObject button)
	{
		// BtnFade sets alpha 0.1 while a button is faded and 1 otherwise, so any alpha below 1
		// counts as dimmed.
		return button.GetComponent<Image> ().color.a < 1;
	}

	static GameObject Spawn (string prefab, float x)
	{
		// Height 60 only sets the vertical spot. The x argument is what varies each enemy's
		// distance from the bomber.
		return (GameObject) GameObject.Instantiate (Resources.Load (prefab), new Vector3 (x, 60, 0), Quaternion.identity);
	}

	class Target : MonoBehaviour
	{
		public GameObject target;

		/// <summary>
		/// Private on purpose. SendMessage also finds non-public methods, so a missile clone
		/// records whatever object was sent to it.
		/// </summary>
		void SetTarget (GameObject t)
		{
			target = t;
		}
	}

	[Theory]
	[InlineData ("PlaneA", "hidden: gattling | dimmed: rocket missile nuke |", "bomb 6 rocket 0 missile 0 nuke 0")]
	[InlineData ("PlaneB", "hidden: gattling | dimmed: missile nuke |", "bomb 8 rocket 8 missile 0 nuke 0")]
	[InlineData ("PlaneC", "hidden: gattling | dimmed: nuke |", "bomb 10 rocket 10 missile 10 nuke 0")]
	[InlineData ("PlaneD", "hidden: gattling | dimmed: |", "bomb 12 rocket 12 missile 12 nuke 12")]
	[InlineData ("PlaneE", "hidden: canon | dimmed: |", "bomb 12 rocket 12 missile 12 nuke 12")]
	public void LevelStartSetsHudButtonsCapsBomberAndClouds (string plane, string buttons, string caps)
	{
		Manager m = Level (plane);
		// Every plane starts with the same counts, and planes lacking a weapon have its button
		// dimmed or hidden.
		Assert.Contains ("life 3 score 0 canon 6 gattling 20 bomb 4 rocket 0 missile 0 nuke 0 | shown: | " + buttons + " Player 1 ", Play.Status ());
		Assert.Equal (m.spawnPlayer.transform.position, GameObject.Find ("PlayerBomber").transform.position);
		Assert.Equal (15, GameObject.FindObjectsOfType<GameObject> ().Count (o => o.name.StartsWith ("Cloud")));
		// Fifteen of each pickup is more than any cap. Canon goes from 6 to 12, and PlaneA's bomb
		// stops at 6, which the caps string shows. A weapon whose cap is 0 stays at 0, so its
		// button stays dimmed.
		for (int i = 0; i < 15; i++)
		{
			m.AddCanon (1);
			m.AddBomb (1);
			m.AddRocket (1);
			m.AddMissile (1);
			m.AddNuke (1);
		}
		Assert.Contains ("canon 12 gattling 20 " + caps + " | shown: | " + buttons, Play.Status ());
	}

	[Theory]
	[InlineData (0, "shown: HelpTip |")]
	[InlineData (10, "shown: RateTip |")]
	[InlineData (5, "shown: |")]
	public void TipsShowOnFirstAndEleventhPlayAndClose (int noPlays, string shown)
	{
		Manager m = Level ("PlaneA", noPlays);
		Assert.Contains (shown, Play.Status ());
		// Both close buttons are pressed whether or not their tip was shown, so closing a hidden
		// panel must be harmless.
		m.HelpCloseBtn ();
		m.RateCloseBtn ();
		Assert.Contains ("shown: |", Play.Status ());
	}

	[Fact]
	public void SavedDataIsReadBackOnTheNextRun ()
	{
		Level ("PlaneD", 4, 70);
		NextRun ();
		// The expected count of 5 shows the test expects Play.Begin to count a play and save it.
		Assert.Equal (("PlaneD", 5, 70), (GameData.gD.plane, GameData.gD.noPlays, GameData.gD.score));
		// With a null plane passed, the test still expects the saved PlaneD to stand.
		Manager m = Play.Begin (null);
		m.AddScore (90);
		m.MenuBtn ();
		NextRun ();
		Assert.Equal (("PlaneD", 6, 90), (GameData.gD.plane, GameData.gD.noPlays, GameData.gD.score));

		static void NextRun ()
		{
			// Destroying the object makes gD test false even though the reference remains. The
			// next Awake therefore takes over and reads the file back.
			GameObject.Destroy (GameData.gD.gameObject);
			new GameObject ("GameData").AddComponent<GameData> ();
		}
	}

	[Fact]
	public void BombsAreDroppedAndReloadUpToTheOwnedQuantity ()
	{
		Manager m = Level ("PlaneA");
		for (int i = 0; i < 5; i++)
		{
			m.BombBtn ();
		}
		// Five presses with four bombs owned give only four clones, and the button dims at zero.
		Assert.Equal (("0", true, 4), (m.bombText.text, Dimmed (m.bombBtn), Count ("WeaponBombA(Clone)")));
		// 2.1 seconds is 126 frames, a little past two seconds, so one reload has finished.
		PlayerLoop.Run (2.1f);
		Assert.Equal (("1", false), (m.bombText.text, Dimmed (m.bombBtn)));
		PlayerLoop.Run (10);
		Assert.Equal ("4", m.bombText.text);
	}

	[Fact]
	public void CanonAndGattlingBurstsFireWhenFullAndDimTheButtonWhileReloading ()
	{
		Manager m = Level ("PlaneA");
		m.CanonBtn ();
		PlayerLoop.Run (1);
		// Pressed one second after the burst while the canon is still reloading. The test expects
		// no new shots, the text at "1" and the button dimmed.
		m.CanonBtn ();
		Assert.Equal (("1", true, 6), (m.canonText.text, Dimmed (m.canonBtn), Count ("WeaponCanonA(Clone)")));
		PlayerLoop.Run (2.6f);
		// After a full reload the count is back to 6, but no extra burst has fired.
		Assert.Equal (("6", false, 6), (m.canonText.text, Dimmed (m.canonBtn), Count ("WeaponCanonA(Clone)")));

		m = Level ("PlaneE");
		m.GattlingBtn ();
		PlayerLoop.Run (1);
		Assert.Equal ((20, true), (Count ("WeaponGattlingA(Clone)"), Dimmed (m.gattlingBtn)));
	}

	[Fact]
	public void RocketsAndNukesAreFiredFromTheBomberAndCounted ()
	{
		Manager m = Level ("PlaneD");
		m.AddRocket (2);
		m.AddNuke (1);
		m.RocketBtn ();
		m.NukeBtn ();
		// The second nuke press finds none left, so only one nuke clone exists.
		m.NukeBtn ();
		Assert.Equal (("1", "0", 1), (m.rocketText.text, m.nukeText.text, Count ("WeaponNukeA(Clone)")));
		Assert.Equal (GameObject.Find ("PlayerBomber").transform.position, GameObject.Find ("WeaponRocketA(Clone)").transform.position);
		m.RocketBtn ();
		Assert.True (Dimmed (m.rocketBtn));
		m.AddRocket (1);
		Assert.False (Dimmed (m.rocketBtn));
	}

	[Fact]
	public void MissileIsAimedAtTheNearestAirEnemyWithinRange ()
	{
		GameObject missile = new GameObject ("WeaponMissileA");
		missile.AddComponent<Target> ();
		Resources.Add (missile);
		Manager m = Level ("PlaneC");
		// Restart clears the tagged objects, leaving only the enemies spawned below as candidate
		// targets.
		m.Restart ();
		m.AddMissile (2);
		Spawn ("EnemyFighter", 20);
		m.MissileBtn ();
		// A missile count still at 2 means the fighter at x 20 did not draw a shot.
		Assert.Equal ("2", m.missileText.text);
		GameObject near = Spawn ("EnemyFighter", -130);
		Spawn ("EnemyAiPlane", -40);
		m.MissileBtn ();
		Assert.Equal ("1", m.missileText.text);
		Assert.Same (near, GameObject.Find ("WeaponMissileA(Clone)").GetComponent<Target> ().target);
	}

	[Fact]
	public void FlareFiresOncePerReloadTime ()
	{
		Manager m = Level ("PlaneA");
		m.FlareBtn ();
		PlayerLoop.Run (1);
		m.FlareBtn ();
		// One second is shorter than the flare reload, so the second press fires nothing.
		Assert.Equal ((1, true), (Count ("Flare(Clone)"), Dimmed (m.flareBtn)));
		PlayerLoop.Run (4.1f);
		m.FlareBtn ();
		Assert.Equal (2, Count ("Flare(Clone)"));
	}

	[Fact]
	public void ScoreAndLifePickupsAreCounted ()
	{
		Manager m = Level ("PlaneA");
		m.AddLife (1);
		m.AddScore (30);
		Assert.Equal (("4", "30", 30), (m.lifeText.text, m.scoreText.text, m.GetPlayerScore ()));
	}

	[Fact]
	public void PlayerDeathSpendsALifeAndRespawnsAfterOneSecond ()
	{
		Manager m = Level ("PlaneA");
		Play.PlayerDeath ();
		PlayerLoop.Run (0.9f);
		Assert.Equal (("2", null), (m.lifeText.text, GameObject.Find ("PlayerBomber")));
		PlayerLoop.Run (0.2f);
		Assert.Equal (m.spawnPlayer.transform.position, GameObject.Find ("PlayerBomber").transform.position);
	}

	[Theory]
	[InlineData (40, "FinishHighScore")]
	[InlineData (20, "FinishGameOver")]
	public void LastDeathSavesTheBestScoreAndShowsTheFinish (int score, string panel)
	{
		Manager m = Level ("PlaneA", best: 30);
		// Lives drop from 3 to 0, so the next death ends the game rather than respawning.
		m.AddLife (-3);
		m.AddScore (score);
		Play.PlayerDeath ();
		Assert.Contains ("shown: " + panel + " |", Play.Status ());
		// A score of 40 beats the best of 30 and is saved, while 20 leaves 30.
		Assert.Equal (Math.Max (score, 30), GameData.gD.score);
	}

	[Fact]
	public void EnemiesSpawnFasterUpToSpawnMaxAndRemoveEnemyFreesAPlace ()
	{
		Manager m = Level ("PlaneA");
		PlayerLoop.Run (14);
		Assert.Equal (6, Enemies ());
		PlayerLoop.Run (10);
		m.RemoveEnemy ();
		PlayerLoop.Run (2.5f);
		Assert.Equal (7, Enemies ());
		// Raising the cap lets the spawn rate show. The range allows for random spawn timing.
		m.spawnMax = 1000;
		PlayerLoop.Run (40);
		Assert.InRange (Enemies (), 35, 45);
	}

	[Theory]
	[InlineData ("PlaneA", false)]
	[InlineData ("PlaneB", false)]
	[InlineData ("PlaneC", true)]
	public void AiPlanesSpawnOnlyAgainstPlaneCToE (string plane, bool aiPlanes)
	{
		Manager m = Level (plane);
		m.spawnMax = 1000;
		// A 0.01 s interval is under one frame, so a spawn is tried every frame and a rare AI
		// plane has many chances in 6 seconds.
		m.spawnTime = m.spawnMin = 0.01f;
		PlayerLoop.Run (6);
		Assert.Equal (aiPlanes, Count ("EnemyAiPlane(Clone)") > 0);
	}

	[Fact]
	public void RestartClearsTaggedObjectsAndPlacesOneBomber ()
	{
		Manager m = Level ("PlaneA");
		Spawn ("EnemyFighter", 0);
		m.Restart ();
		Assert.EndsWith ("| Player 1 EnemyGround 0 EnemyAir 0", Play.Status ());
	}

	[Fact]
	public void OptionsBtnStopsTimeAndResumesIt ()
	{
		Manager m = Level ("PlaneA");
		m.BombBtn ();
		m.OptionsBtn ();
		// The test expects paused time to stop the bomb reload and enemy spawning. PlayerLoop
		// advances Time.time by timeScale/60 a frame, so no coroutine wait comes due while
		// timeScale is 0.
		PlayerLoop.Run (5);
		Assert.Contains ("bomb 3 rocket 0 missile 0 nuke 0 | shown: OptionsMenu |", Play.Status ());
		Assert.Equal (1, Enemies ());
		m.OptionsBtn ();
		PlayerLoop.Run (3);
		Assert.Contains ("bomb 4 rocket 0 missile 0 nuke 0 | shown: |", Play.Status ());
		Assert.Equal (2, Enemies ());
	}

	[Fact]
	public void MenuBtnKeepsTheBestScoreAndLoadsTheMenu ()
	{
		Manager m = Level ("PlaneA", best: 50);
		m.AddScore (40);
		m.OptionsBtn ();
		m.MenuBtn ();
		// Manager was not kept by DontDestroyOnLoad, so loading the menu removed it.
		Assert.Equal ((1f, 50, "MenuScene", null), (Time.timeScale, GameData.gD.score, SceneManager.GetActiveScene ().name, GameObject.Find ("Manager")));
	}

	[Fact]
	public void RestartBtnSetsTimeBackAndLoadsTheLevelAgain ()
	{
		Manager m = Level ("PlaneA", 3);
		m.AddScore (40);
		m.OptionsBtn ();
		m.RestartBtn ();
		Assert.NotSame (m, Play.Level ());
		// Level set 3, the first Begin made it 4 and the reload made it 5.
		Assert.Equal ((1f, 5), (Time.timeScale, GameData.gD.noPlays));
		Assert.Contains ("score 0 ", Play.Status ());
	}

	[Fact]
	public void RateFullGameAndShareOpenTheirPages ()
	{
		Manager m = Level ("PlaneA", 10);
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter ();
		Console.SetOut (output);
		m.RateBtn ();
		m.GetFullGameBtn ();
		m.ShareBtn ();
		m.ShareCloseBtn ();
		// The console is restored before asserting, so a failing test still prints normally.
		Console.SetOut (console);
		Assert.Equal (3, output.ToString ().Split ('\n').Count (l => l.StartsWith ("open https://")));
		Assert.Contains ("shown: |", Play.Status ());
	}

	[Fact]
	public void HelicopterTurnsToFaceThePlayerOnEitherSide ()
	{
		Level ("PlaneA").Restart ();
		GameObject helicopter = Spawn ("EnemyHelicopter", 0);
		PlayerLoop.Run (5);
		// Precision 0 compares after rounding to whole degrees.
		Assert.Equal (180, helicopter.transform.rotation.eulerAngles.y, 0);
		GameObject.Find ("PlayerBomber").transform.position = new Vector3 (100, 60, 0);
		PlayerLoop.Run (5);
		// Adding 180 modulo 360 turns a facing near 0 or near 360 into about 180. The check then
		// passes on either side of the wrap.
		Assert.Equal (180, (helicopter.transform.rotation.eulerAngles.y + 180) % 360, 0);
	}

	[Fact]
	public void RotorsSpinAtTheirRates ()
	{
		Level ("PlaneA").Restart ();
		Spawn ("EnemyHelicopter", 0);
		// 0.3 seconds is 18 frames. Angles are wrapped into 0..360, so the expected values are
		// after wrapping.
		PlayerLoop.Run (0.3f);
		Assert.Equal (300, GameObject.FindObjectsOfType<HelicopterRotor> ().Single ().transform.rotation.eulerAngles.y, 1);
		Assert.Equal (240, GameObject.FindObjectsOfType<HelicopterTailRotor> ().Single ().transform.rotation.eulerAngles.z, 1);
	}
}
