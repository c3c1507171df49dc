/*
 * Turns the helicopter to face the object named PlayerBomber by swinging its yaw between 0 and 180
 * degrees. A spin speed speeds up toward the target angle and is damped every frame.
 */
using UnityEngine;

public class Helicopter : MonoBehaviour
{
	private float rotY = 1000.0f;
	private float rotYS;
	private float rotYD;
	private float rotYSMax = 2.0f;
	private float speed = 5.0f;
	private string dir = "right";
	private Quaternion pRot;
	private GameObject playerObject;

	void Start ()
	{

	}

	void Update ()
	{
		if (playerObject)
		{
			if (playerObject.transform.position.x < transform.position.x)
			{
				dir = "left";
			}
			else
			{
				dir = "right";
			}
		}
		else
		{
			playerObject = GameObject.Find("PlayerBomber");
		}

		if (dir == "left")
		{
			rotYD = 1180.0f;
		}
		else
		{
			rotYD = 1000.0f;
		}

		// With speed 5 and a 0.02 s frame, rotYS gains 0.1 and then loses 0.05 to damping, a net
		// gain of 0.05 degrees per frame while below the cap.
		if (rotY < rotYD & rotYS < rotYSMax)
		{
			rotYS += speed*Time.deltaTime;
		}

		if (rotY > rotYD & rotYS > -rotYSMax)
		{
			rotYS -= speed*Time.deltaTime;
		}

		if (rotYS > 0)
		{
			rotYS -= (speed/2)*Time.deltaTime;
		}

		if (rotYS < 0)
		{
			rotYS += (speed/2)*Time.deltaTime;
		}

		rotY += rotYS;
		pRot = Quaternion.Euler(0,(rotY-1000),0);
		transform.localRotation = pRot;
	}
}
