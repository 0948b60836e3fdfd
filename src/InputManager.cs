/*
 * Refreshes each player's KeyInput once per frame, then lets P or Escape toggle pause, using
 * Data.pause to choose the direction.
 */
using UnityEngine;

public class InputManager
{
	public InputManager()
	{			
	}
	
	public void UpdateKeys()
	{
		foreach ( PlayerBaseData pl in Data.playerBaseList )
		{	
			pl.keyInput.Update();
    	}
		
		if ( Data.pausingAllowed )
		{		
			// GetKeyDown is true only on the press frame, so holding the key toggles pause once.
			bool pauseKeyDown = Input.GetKeyDown( KeyCode.P ) || Input.GetKeyDown( KeyCode.Escape );
		
			if ( pauseKeyDown )
			{
				if ( Data.pause )
				{			
					 Scripts.levelScript.UnPauseGame();
				}
				else
				{
					 Scripts.levelScript.PauseGame();
				}
			}
		}
	}
	
	public void ResetKeys()
	{
		foreach ( PlayerBaseData pl in Data.playerBaseList )
		{ 	
			pl.keyInput.Reset();
    	}
	}
}
