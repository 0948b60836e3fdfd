/*
 * One full-screen fade, on the "Fade(Clone)" object that GenericFunctionsScript.Fade makes. It
 * blends its colour from start to end over its length in real time (Time.realtimeSinceStartup), so
 * a fade started while the game is paused still ends. When it ends it calls its step on the
 * interface once, if it has one, and destroys its object.
 */
using UnityEngine;

public class FadeScript : MonoBehaviour
{
	// What the interface does when the fade ends.
	public enum Step { NONE, STARTGAME, STARTLEVEL, RETRY, QUIT, NEXTLEVEL, ENDCUTSCENE }
	
	public Color color;
	
	private Color pFrom;
	private Color pTo;
	private float pLength = 1.0f;
	private float pStartTime;
	private Step pStep = Step.NONE;
	private bool pDone = false;
	
	public void Begin(Color aFrom, Color aTo, float aLength, Step aStep)
	{
		pFrom = aFrom;
		pTo = aTo;
		pLength = aLength;
		pStep = aStep;
		pStartTime = Time.realtimeSinceStartup;
		SetColor(pFrom);
	}
	
	private void Update()
	{
		if(pDone)
			return;
		
		float lProgress = 1.0f;
		if(pLength > 0.0f)
			lProgress = (Time.realtimeSinceStartup - pStartTime) / pLength;
		
		if(lProgress < 1.0f)
		{
			SetColor(Lerp(pFrom, pTo, lProgress));
			return;
		}
		
		// Done: the step runs once, then the object goes at the end of the frame.
		pDone = true;
		SetColor(pTo);
		Destroy(gameObject);
		DoStep();
	}
	
	// Nothing draws here; the colour the screen would have is kept in color.
	private void SetColor(Color aColor)
	{
		color = aColor;
	}
	
	private static Color Lerp(Color aFrom, Color aTo, float aT)
	{
		return new Color(aFrom.r + (aTo.r - aFrom.r) * aT, aFrom.g + (aTo.g - aFrom.g) * aT,
			aFrom.b + (aTo.b - aFrom.b) * aT, aFrom.a + (aTo.a - aFrom.a) * aT);
	}
	
	private void DoStep()
	{
		switch(pStep)
		{
			case Step.STARTGAME:	Scripts.interfaceScript.StartGame();	break;
			case Step.STARTLEVEL:	Scripts.interfaceScript.StartLevel();	break;
			case Step.RETRY:		Scripts.interfaceScript.RetryGame();	break;
			case Step.QUIT:			Scripts.interfaceScript.QuitGame();		break;
			case Step.NEXTLEVEL:	Scripts.interfaceScript.NextLevel();	break;
			case Step.ENDCUTSCENE:	Scripts.interfaceScript.EndCutScene();	break;
		}
	}
}
