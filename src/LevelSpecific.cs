/*
 * Holds one level's spawn markers, which Manager reads from the object named LevelSpecific on
 * start.
 */
using UnityEngine;

public class LevelSpecific : MonoBehaviour
{
	public GameObject[] spawnPosition;
	public GameObject jetSpawn;
	public GameObject spawnPlayer;
}
