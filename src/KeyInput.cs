/*
 * Polls Unity input axes each frame and turns the raw values into edge flags, tap flags and a hold
 * timer that stay valid until the next Update. A button counts as pressed above 0.2, and edges
 * come from comparing last frame's value with the fresh one, so Update must run exactly once per
 * frame.
 */
using UnityEngine;

public class KeyInput
{
    public float leftRightKey = 0.0f;
    public float updownKey = 0.0f;
    public float actionKey = 0.0f;
	public float shiftKey = 0.0f;
	public float switchKey = 0.0f;
	public bool actionKeyUp = false;
	public bool actionKeyDown = false;
    public bool shiftKeyUp = false;
    public bool shiftKeyDown = false;
	public bool switchKeyUp = false;
	public bool switchKeyDown = false;
	public bool tappedUpKey = false; 
	public bool tappedDownKey = false;
	public float downKeyDownTime = 0.0f;
	private float pTapUpKeyDownTime = 0.0f; // timer for the key pressed
	private float pTapDownKeyDownTime = 0.0f; // timer for the key pressed
	public static readonly float TAPTIME = 0.3f; // max time between doubletap presses
	
	public void Update()
	{
		// Taken from last frame's values before the fields are overwritten below; this
		// before-and-after pair is what yields the edge flags.
		bool ActionKeyPressed = actionKey > 0.2f;
		bool ShiftKeyPressed = shiftKey > 0.2f;
		bool UpKeyPressed = updownKey > 0.2f;
		bool DownKeyPressed = updownKey < -0.2f;
		bool SwitchKeyPressed = switchKey > 0.2f;
	
		leftRightKey = Input.GetAxis("Horizontal");
	  	updownKey = Input.GetAxis("Vertical");
		actionKey = Input.GetAxis("Fire1");
		shiftKey = Input.GetAxis("Melee");
		switchKeyDown = Input.GetKeyDown( KeyCode.LeftShift ) || Input.GetKeyDown( KeyCode.RightShift );
		switchKeyUp = Input.GetKeyUp( KeyCode.LeftShift ) || Input.GetKeyUp( KeyCode.RightShift );
	
		actionKeyUp = ActionKeyPressed && actionKey <= 0.2f;
		shiftKeyUp = ShiftKeyPressed && shiftKey <= 0.2f;
		
		actionKeyDown = !ActionKeyPressed && actionKey >= 0.2f;
		shiftKeyDown = !ShiftKeyPressed && shiftKey >= 0.2f;
		
		// Tap flags are cleared first, so each lasts a single frame.
		if ( tappedUpKey ){ tappedUpKey = false; }
		if ( tappedDownKey ){ tappedDownKey = false; }
		
		// The timer is decremented before the press check, so the press frame keeps the full 0.3;
		// at 60 fps, up must be released within about 18 frames to count as a tap.
		if ( pTapUpKeyDownTime > 0.0f ){ pTapUpKeyDownTime -= Time.deltaTime; }
		
		if ( UpKeyPressed == false && updownKey > 0.2f ){ pTapUpKeyDownTime = TAPTIME; }
		
		if ( UpKeyPressed == true && updownKey <= 0.2f && pTapUpKeyDownTime > 0.0f ){ tappedUpKey = true; }
	
	
		if ( pTapDownKeyDownTime > 0.0f ){ pTapDownKeyDownTime -= Time.deltaTime; }
		
		if ( DownKeyPressed == false && updownKey < -0.2f ){ pTapDownKeyDownTime = TAPTIME; }
		
		if ( DownKeyPressed == true && updownKey >= -0.2f && pTapDownKeyDownTime > 0.0f ){ tappedDownKey = true; }	
		
		
		// Uses last frame's state, so the hold time lags one frame and drops to zero once down is
		// released.
		if ( DownKeyPressed ){ downKeyDownTime += Time.deltaTime; } 
		else { downKeyDownTime = 0.0f; }			
	}
	
	/// <summary>
	/// Zeroed axes make the next Update treat a still-held button as a fresh press.
	/// </summary>
	public void Reset()
	{
		leftRightKey = 0.0f;
	    updownKey = 0.0f;
	    actionKey = 0.0f;
		shiftKey = 0.0f;
		actionKeyUp = false;
		actionKeyDown = false;
	    shiftKeyUp = false;
	    shiftKeyDown = false;
		tappedUpKey = false;
		tappedDownKey = false;
		downKeyDownTime = 0.0f;
	}
}
