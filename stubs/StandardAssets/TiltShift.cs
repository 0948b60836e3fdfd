// Stand-in for Unity's Standard Assets (TiltShift): the tilt-shift image effect; nothing is drawn, the game only removes it.
public class TiltShift : PostEffectsBase
{
}
