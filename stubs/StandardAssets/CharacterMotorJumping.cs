// Stand-in for Unity's Standard Assets (CharacterMotorJumping): the jump settings of a CharacterMotor.
public class CharacterMotorJumping
{
	// Height reached by a jump (the take-off speed is sqrt(2 * baseHeight * gravity)).
	public float baseHeight = 1f;

	// Further height gained while the jump input is held during the rise.
	public float extraHeight;

	internal CharacterMotorJumping Copy()
	{
		return (CharacterMotorJumping)MemberwiseClone();
	}
}
