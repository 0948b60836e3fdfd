/*
 * Places the camera each frame in first-person or third-person mode, reading field of view and
 * position and rotation offsets from the shared "Camera" config. In first person the position
 * follows the turret's Camera001 child plus an offset, and in third person it is a fixed local
 * offset; both add random shake while GameData.camShakeIntensity is positive. The switch key,
 * SwitchToFPS and SwitchToTPS each change mode by showing one set of renderers and hiding the
 * other. Only the key path also calls Options.SetVisuals and saves user data. SetGumshipDead stops
 * all later repositioning.
 */
using UnityEngine;

public class GumshipCameraScript : MonoBehaviour 
{
	public enum pStateMachine
	{
		STATE_FIRSTPERSON,
		STATE_THIRDPERSON
	};

	public pStateMachine pState;
	
	public GameObject turret;
	public PlayerGumshipScript playerGumshipScript;
	
	private Transform pCamera001;
	private bool pGumshipDead = false;
	
	
	private Vector3 pGumShipFPSOffset = Vector3.zero;
	private Vector3 pGumShipFPSRotationOffset = Vector3.zero;
	private Vector3 pGumShipOffset = Vector3.zero;
	private Vector3 pGumShipRotationOffset = Vector3.zero;
	
	public GumshipCameraScript()
	{
	}
	
	void Start() 
	{
	    pState = pStateMachine.STATE_THIRDPERSON;

		camera.fov = Data.Shared["Camera"].d["Gumship"].d["FoV"].f;
		// The mask hides the Interface, mapsystem and Skybox layers, and clearing only depth draws
		// this view over whatever earlier cameras rendered.
		camera.cullingMask = ~((1 << LayerMask.NameToLayer("Interface")) | (1 << LayerMask.NameToLayer("mapsystem")) | (1 << LayerMask.NameToLayer("Skybox")));
		camera.clearFlags = CameraClearFlags.Depth;
		
		pCamera001 = turret.transform.Find("Camera001");
		
		pGumShipFPSOffset = GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["GumshipFPS"].d["Offset"].l);
		pGumShipFPSRotationOffset = GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["GumshipFPS"].d["RotationOffset"].l);
		pGumShipOffset = GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["Gumship"].d["Offset"].l);
		pGumShipRotationOffset = GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["Gumship"].d["RotationOffset"].l);

		GameData.player.playerScript.SetCameraMode();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// LastView is written before the dead check, so it keeps matching the mode after the
		// gumship dies.
		if(pState == pStateMachine.STATE_FIRSTPERSON)
			GameData.LastView = "FPS";
		else
			GameData.LastView = "TPS";
		
		if(pGumshipDead)
			return;
		
		if(!GameData.disableInput)
			GetInput();
		
		switch(pState)
		{
				
			case pStateMachine.STATE_FIRSTPERSON:
				// The FoV is read again every frame, so a config change takes effect on the next
				// frame.
				camera.fov = Data.Shared["Camera"].d["GumshipFPS"].d["FoV"].f;
				// Random.onUnitSphere has length 1, so an intensity of 0.2 moves the camera a
				// random 0.2 units from its rest position.
				if(GameData.camShakeIntensity > 0)
					transform.localPosition = pCamera001.localPosition + Random.onUnitSphere * GameData.camShakeIntensity + pGumShipFPSOffset;
				else
					transform.localPosition = pCamera001.localPosition+ pGumShipFPSOffset;
				// The rotation is set outright each frame from the offset, not added to the
				// previous rotation.
				transform.localRotation = Quaternion.Euler(pGumShipFPSRotationOffset);
			break;	
			
			case pStateMachine.STATE_THIRDPERSON:
				camera.fov = Data.Shared["Camera"].d["Gumship"].d["FoV"].f;
				if(GameData.camShakeIntensity > 0)
					transform.localPosition = pGumShipOffset + Random.onUnitSphere * GameData.camShakeIntensity;
				else
					transform.localPosition = pGumShipOffset;
				transform.localRotation = Quaternion.Euler(pGumShipRotationOffset);
			break;	
		}
	}

	public void GetInput()
	{
		// Acts once per press because it keys on the key-down flag.
		if (GameData.player.keyInput.switchKeyDown)
		{
			Options.SetVisuals();

			if(pState == pStateMachine.STATE_FIRSTPERSON)
			{
				GameData.LastView = "TPS";
				// The gumship renderers are enabled first and the FPS object's renderers are
				// disabled second, so any renderer found by both passes ends up disabled.
				Renderer[] comp = playerGumshipScript.gameObject.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in comp)
				{
					r.enabled = true;
				}
				Renderer[] compfps = playerGumshipScript.pGumShipFPS.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in compfps)
				{
					r.enabled = false;
				}
				pState = pStateMachine.STATE_THIRDPERSON;
			}
			else
			{
				GameData.LastView = "FPS";
				Renderer[] comp = playerGumshipScript.gameObject.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in comp)
				{
					r.enabled = false;
				}
				Renderer[] compfps = playerGumshipScript.pGumShipFPS.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in compfps)
				{
					r.enabled = true;
				}
				pState = pStateMachine.STATE_FIRSTPERSON;
			}
			// Runs after LastView is updated, so the saved data holds the new view.
			UserData.Save();
		}
	}
	
	public void SwitchToFPS()
	{
		// The guard makes the call do nothing when first person is already active.
		if(pState == pStateMachine.STATE_THIRDPERSON)
		{
			Renderer[] comp = playerGumshipScript.gameObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in comp)
			{
				r.enabled = false;
			}
			Renderer[] compfps = playerGumshipScript.pGumShipFPS.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in compfps)
			{
				r.enabled = true;
			}
			pState = pStateMachine.STATE_FIRSTPERSON;
		}
	}
	
	public void SwitchToTPS()
	{
		// The guard makes the call do nothing when third person is already active.
		if(pState == pStateMachine.STATE_FIRSTPERSON)
		{
			Renderer[] comp = playerGumshipScript.gameObject.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in comp)
			{
				r.enabled = true;
			}
			Renderer[] compfps = playerGumshipScript.pGumShipFPS.GetComponentsInChildren<Renderer>();
			foreach(Renderer r in compfps)
			{
				r.enabled = false;
			}
			pState = pStateMachine.STATE_THIRDPERSON;
		}
	}
	
	public void SetGumshipDead()
	{
		// Nothing in this class sets the flag back, so the camera stays where it last was.
		pGumshipDead = true;
	}
}
