/*
 * A component whose start step does nothing, so it adds no behaviour.
 */
using UnityEngine;

public class LoadingObject : MonoBehaviour
{
	void Start()
	{
	}
}
