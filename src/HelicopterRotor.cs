/*
 * Spins the object about its local up axis at 1000 degrees per second.
 */
using UnityEngine;

public class HelicopterRotor : MonoBehaviour
{
	void Start ()
	{

	}

	void Update ()
	{
		transform.Rotate(Vector3.up * 1000 * Time.deltaTime);
	}
}
