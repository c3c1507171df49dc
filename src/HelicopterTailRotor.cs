/*
 * Spins the object about its local forward axis at 2000 degrees per second.
 */
using UnityEngine;

public class HelicopterTailRotor : MonoBehaviour
{
	void Start ()
	{

	}

	void Update ()
	{
		transform.Rotate(Vector3.forward * 2000 * Time.deltaTime);
	}
}
