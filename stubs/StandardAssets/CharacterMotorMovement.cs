// Stand-in for Unity's Standard Assets (CharacterMotorMovement): the walking and falling settings of a CharacterMotor.
using UnityEngine;

public class CharacterMotorMovement
{
	// Top speeds (units per second) when walking forwards, sideways and backwards relative to the character's facing.
	public float maxForwardSpeed = 10f;
	public float maxSidewaysSpeed = 10f;
	public float maxBackwardsSpeed = 10f;

	// How fast the speed may change (units per second squared) on the ground and in the air.
	public float maxGroundAcceleration = 30f;
	public float maxAirAcceleration = 20f;

	// Downward acceleration (units per second squared).
	public float gravity = 10f;

	// Current velocity; the motor writes it every step and the game may overwrite it.
	public Vector3 velocity;

	internal CharacterMotorMovement Copy()
	{
		return (CharacterMotorMovement)MemberwiseClone();
	}
}
