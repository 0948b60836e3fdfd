/*
 * One full-screen fade, on the "Fade(Clone)" object that GenericFunctionsScript.Fade makes. It
 * runs over its length in real time (Time.realtimeSinceStartup), so a fade started while the game
 * is paused still ends. Nothing draws it here. When it ends it calls its step on the
 * interface once, if it has one, and destroys its object.
 */
using UnityEngine;

public class FadeScript : MonoBehaviour
{
	// What the interface does when the fade ends.
	public enum Step { NONE, STARTGAME, STARTLEVEL, RETRY, QUIT, NEXTLEVEL, ENDCUTSCENE }
	
	private float pLength = 1.0f;
	private float pStartTime;
	private Step pStep = Step.NONE;
	private bool pDone = false;
	
	public void Begin(float aLength, Step aStep)
	{
		pLength = aLength;
		pStep = aStep;
		pStartTime = Time.realtimeSinceStartup;
	}
	
	private void Update()
	{
		if(pDone)
			return;
		
		if(Time.realtimeSinceStartup - pStartTime < pLength)
			return;
		
		// Done: the step runs once, then the object goes at the end of the frame.
		pDone = true;
		Destroy(gameObject);
		DoStep();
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
