using UnityEngine;
using System.IO;

/// <summary>
/// The one object kept across scenes: the chosen plane, the play count and the best score, saved as plain lines.
/// </summary>
public class GameData : MonoBehaviour
{
	public static GameData gD;

	public string plane = "PlaneA";
	public int noPlays;
	public int score;

	void Awake ()
	{
		if (gD)
		{
			Destroy (gameObject);
			return;
		}
		gD = this;
		DontDestroyOnLoad (gameObject);
		string path = FilePath ();
		if (File.Exists (path))
		{
			string[] lines = File.ReadAllLines (path);
			plane = lines [0];
			noPlays = int.Parse (lines [1]);
			score = int.Parse (lines [2]);
		}
	}

	/// <summary>
	/// Keeps the higher of the saved and the given score.
	/// </summary>
	public void SetScore (int newScore)
	{
		if (newScore > score)
		{
			score = newScore;
			Save ();
		}
	}

	public void Save ()
	{
		File.WriteAllLines (FilePath (), new string[] { plane, noPlays.ToString (), score.ToString () });
	}

	string FilePath ()
	{
		return Path.Combine (Application.persistentDataPath, "GameData.txt");
	}
}
