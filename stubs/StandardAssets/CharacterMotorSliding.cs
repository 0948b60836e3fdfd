// Stand-in for Unity's Standard Assets (CharacterMotorSliding): the steep-slope sliding switch of a CharacterMotor.
// The stand-in motor does not slide down slopes; the switch is only kept.
public class CharacterMotorSliding
{
	public bool enabled = true;

	internal CharacterMotorSliding Copy()
	{
		return (CharacterMotorSliding)MemberwiseClone();
	}
}
