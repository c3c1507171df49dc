using UnityEngine;

/// <summary>
/// The player bomber; the weapons it drops inherit its speed.
/// </summary>
public class Player : MonoBehaviour
{
	public float speed;

	public float GetSpeed ()
	{
		return speed;
	}
}
