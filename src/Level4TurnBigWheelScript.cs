/*
 * Spins this object about its own Y axis at anglePerSec degrees per second from its starting
 * rotation, holding still while Data.pause is set.
 */
using UnityEngine;

public class Level4TurnBigWheelScript : MonoBehaviour
{
	private Quaternion pStartRotation;

	private float pAngle;

	public float anglePerSec = 20.0f;

	void Start () 
	{
		pStartRotation = transform.rotation;
	}
	
	void Update () 
	{
		if(Data.pause)
		{
			return;
		}

		pAngle += anglePerSec * Time.deltaTime;

		// Wrapping keeps the angle near ±360 so it never grows unbounded, e.g. 365 becomes 5.
		if(pAngle > 360.0f)
		{
			pAngle -= 360.0f;
		}
		
		if(pAngle < -360.0f)
		{
			pAngle += 360.0f;
		}
		
		transform.rotation = pStartRotation * Quaternion.Euler(0.0f, pAngle, 0.0f);
	}
}
