/*
 * Drives the player character each frame: Awake builds the model, cameras, motor, weapons and
 * ground effects from shared data, and Update runs a small state machine (idle, in air, landing,
 * dead) before calling the input handlers in a fixed order. Weapon changes take two steps:
 * SetWeapon only records the new id and SwitchWeapon starts the switch animation. Partway through
 * that animation, Update activates the matching object from GameData.player.TPSWeapons and stores
 * it in pCurrentWep. SetWeaponNormal instead swaps the object at once, with no animation. The
 * inherited BFG, Grenade and Health strings are suffixes added to animation clip names, so every
 * CrossFade picks the clip variant for the held weapon. Coroutines for shooting, melee, smashing
 * and throwing set flags such as pIsShooting, pMelee, pBFGSmash and throwingGrenade, which block
 * movement, idle animations and other actions until the coroutine clears them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerScript : PlayerBaseScript
{
	/// <summary>
	/// Hidden from the inspector because Awake adds the motor at runtime, so it is null before
	/// Awake runs.
	/// </summary>
	[HideInInspector]
	public CharacterMotor pController;
	/// <summary>
	/// Set false when a shoot animation starts and true once its fire clip ends; the idle
	/// crossfades in InputWalk wait for it.
	/// </summary>
	private bool pBackToIdle = true;
	/// <summary>
	/// True from the start of a shoot coroutine until the weapon's fire rate has passed; InputWalk
	/// also clears it when the player walks on the ground.
	/// </summary>
	private bool pIsShooting;
	/// <summary>
	/// True while MeleeAttack runs; it zeroes movement input, makes InputFire return at once and
	/// blocks a second melee.
	/// </summary>
	private bool pMelee;
	
	/// <summary>
	/// Set by InputFire when a smash triggers and cleared at the end of the BFGSmash coroutine; it
	/// freezes movement and keeps the LANDING state from ending.
	/// </summary>
	private bool pBFGSmash;
	
	/// <summary>
	/// True from SwitchWeapon until Update sees the switch clip finish; while it is set,
	/// SwitchWeapon returns early and firing is blocked.
	/// </summary>
	private bool pIsChangingWeapon;
	
	/// <summary>
	/// Animation of the third-person model; both ConstructPlayer and Awake assign it.
	/// </summary>
	private Animation pAnim;
	
	/// <summary>
	/// Animation of the first-person arms under FPSCamera.
	/// </summary>
	private Animation pAnimFPS;
	
	/// <summary>
	/// Written by the aim-zoom block in Update: true while the aim key is held.
	/// </summary>
	private bool pNeedsAimZoom;
	
	/// <summary>
	/// Seconds spent in the INAIR state; a fall of 0.4 s or more ends in the landing animation.
	/// </summary>
	private float pAirTimer;
	
	/// <summary>
	/// Counts down while walking on the ground. A step sound plays at zero and the timer resets to
	/// 0.35 s, giving about 2.9 steps per second.
	/// </summary>
	private float pFootStepTimer = 0.35f;
	
	/// <summary>
	/// The active weapon object from TPSWeapons. Its WeaponScript supplies the ammo count, fire
	/// rate, gun name and Fire call.
	/// </summary>
	private GameObject pCurrentWep;
	/// <summary>
	/// Copied each frame from pCurrentWep's gun name. It drives the BFG and Grenade suffixes and
	/// the WeaponsZoom data lookups.
	/// </summary>
	public string pCurrentWeapon;
	
	/// <summary>
	/// Set by FallToDeath. While set, Die leaves the motor unlocked and the death animation uses
	/// Fall. It is cleared once ground appears within 3 units below.
	/// </summary>
	private bool pIsFallingToDeath;
	
	/// <summary>
	/// Toggled by the GodMode pickup; while set, Damage returns without effect.
	/// </summary>
	private bool pGodMode;
	/// <summary>
	/// Toggled by the FlyMode pickup; it sets gravity to 0 each frame and enables the R, F and
	/// Space moves in InputWalk.
	/// </summary>
	private bool pFlyMode;
	
	private enum State { IDLE, WALKING, INAIR, LANDING, DEAD }
	
	/// <summary>
	/// Replaced in Awake by the length of the Landing clip; LANDING counts down from it.
	/// </summary>
	private float pConstLandingDuration = 1.0f;
	
	/// <summary>
	/// Seconds left in the LANDING state.
	/// </summary>
	private float pLandingTime = -0.1f;
	
	/// <summary>
	/// Seconds since the last egg throw; a throw needs at least 1.
	/// </summary>
	private float pGrenadeTimer;
	
	/// <summary>
	/// Seconds since the current weapon switch began; Update resets it when the switch clip ends.
	/// </summary>
	private float pSwitchWeaponTimer;
	
	/// <summary>
	/// Aim blend from 0 to 1 between normal and zoomed field of view. While it is above 0, weapon
	/// cycling and number-key selection are ignored.
	/// </summary>
	private float pAimZoomTimer;
	
	private float pLavaHurtTimer = 0.5f;
	
	private int pCurrentGrenade = 1;
	
	private int pPreviousWeapon = 1;
	
	/// <summary>
	/// Set to 1, 2 or 3 at random while no idle variation is playing; Random.Range with int bounds
	/// excludes the upper bound 4.
	/// </summary>
	private int pCurrentIdleAnimation = 1;
	
	/// <summary>
	/// Set to 1 by a jump and lowered by deltaTime on each frame where either axis is zero. It is
	/// the lerp factor that pulls pMovementVector toward zero.
	/// </summary>
	private float pMovementVectorLerpTimer;
	private Vector3 pMovementVector = Vector3.zero;
	
	/// <summary>
	/// True while ThrowGrenade runs. It zeroes movement, blocks melee and a second throw, and keeps
	/// idle animations from starting.
	/// </summary>
	private bool throwingGrenade = false;
	
	/// <summary>
	/// Set by SwitchWeapon and cleared when Update swaps the weapon object, so each switch swaps
	/// the object only once.
	/// </summary>
	private bool pNotSwitchedYet;
	
	/// <summary>
	/// Starts as IDLE, the first enum member.
	/// </summary>
	private State pState;
	
	/// <summary>
	/// Horizontal and vertical movement input. InputWalk snaps both to -1, 0 or 1 while the player
	/// is on the ground.
	/// </summary>
	private float pHorAxis;
	private float pVertAxis;
	
	/// <summary>
	/// Whether jetpack input is handled; set from GameData in Awake, by the Jetpack pickup, or by
	/// the cheat key.
	/// </summary>
	private bool pHasJetpack;
	
	/// <summary>
	/// Remaining fuel, clamped each frame to -0.1..1. Awake replaces the default with the data
	/// value.
	/// </summary>
	private float pJetpackFuel = 1;
	
	/// <summary>
	/// Fuel regained per second while not thrusting, unless burnt out; Awake overwrites it from
	/// data.
	/// </summary>
	private float pJetpackFuelReplenish = 0.01f;
	
	/// <summary>
	/// Fuel spent per second while thrusting; Awake overwrites it from data.
	/// </summary>
	private float pJetpackFuelUsage = 0.04f;

	/// <summary>
	/// Lerp factor from the current vertical speed toward the jetpack force. It changes by
	/// pJetpackAcceleration on every frame, not every second, and is clamped to -1..1.
	/// </summary>
	private float pJetpackAccelerationTimer = 0.0f;
	
	/// <summary>
	/// Step added to or taken from the acceleration factor each frame.
	/// </summary>
	private float pJetpackAcceleration = 0.3f;
	
	/// <summary>
	/// Time the jump key has been held while fuelled. Thrust starts only after 0.2 s, and the timer
	/// resets whenever the player stands on the ground.
	/// </summary>
	private float pJetpackActivationTimer = 0.0f;
	
	/// <summary>
	/// Time spent burnt out; when it reaches BurnoutTime the jetpack works again.
	/// </summary>
	private float pJetpackDrainedTimer = 0.0f;
	
	/// <summary>
	/// Set when fuel falls to 0.01 or less. While set, thrust is blocked and fuel does not refill.
	/// </summary>
	private bool pJetpackDrained = false;
	
	/// <summary>
	/// Object whose child particle systems show the jetpack flame; null until a jetpack is
	/// attached.
	/// </summary>
	private GameObject pJetpackEnginePS;
	
	/// <summary>
	/// Makes the jetpack stop sound play only once per stop.
	/// </summary>
	private bool pJetpackStopped = false;
	
	/// <summary>
	/// Layer mask of the enemy, default and buildings layers, used by the under-cursor and kill-cam
	/// raycasts.
	/// </summary>
	private int pRayCastEnemies;
	
	/// <summary>
	/// Particle effects for walking in water and in level 4's fudge. Both follow the player with
	/// emission off until InputWalk turns one on.
	/// </summary>
	private GameObject pWaterEffect;
	private GameObject pFudgeEffect;
	
	/// <summary>
	/// Static, so every instance and other scripts share the current camera mode.
	/// </summary>
	public static bool isInFirstPerson = true;
	
	/// <summary>
	/// Set in the inspector; Start initialises its CameraScript.
	/// </summary>
	public GameObject TPSCam;
	
	/// <summary>
	/// Seconds since the last BFG smash, compared with the BFG Firerate value.
	/// </summary>
	private float pSmashTimer = 0.0f;
	
	/// <summary>
	/// True while the sniper scope is shown.
	/// </summary>
	private bool pScopeActive;
	
	/// <summary>
	/// One-based weapon slot: TPSWeapons[id - 1] is the weapon. It starts at 0, so Awake's
	/// SetWeaponNormal goes ahead for any stored id other than 0.
	/// </summary>
	private int pCurrentWeaponID;
	
	/// <summary>
	/// Order matters here. ConstructPlayer must come first because it creates the TPSPlayer and
	/// FPSCamera children that the Find calls below look up. SpawnWeapons must run before
	/// SetWeaponNormal so that TPSWeapons is filled.
	/// </summary>
	void Awake ()
	{
		// Registers this script globally; ThrowGrenade and other code reach the player through
		// GameData.player.playerScript.
		GameData.player.playerScript = this;
		gameObject.layer = LayerMask.NameToLayer("Player");
		ConstructPlayer();
		
		// Replaces the Animation that ConstructPlayer stored with the one found on the child it
		// named TPSPlayer.
		pAnim = transform.Find("TPSPlayer").gameObject.GetComponent<Animation>();
		pAnimFPS = transform.Find("FPSCamera/CandyArms_Prefab").gameObject.GetComponent<Animation>();
		pController = gameObject.AddComponent<CharacterMotor>();
		
		// Reshapes the CharacterController already on this object: its centre sits 0.95 units up,
		// it climbs slopes up to 45 degrees, and its radius is 0.5.
		gameObject.GetComponent<CharacterController>().center = new Vector3(0, 0.95f, 0);
		gameObject.GetComponent<CharacterController>().slopeLimit = 45;
		gameObject.GetComponent<CharacterController>().radius = 0.5f;
		
		SpawnWeapons();
		
		Scripts.audioManager.PlaySFX("Misc/chimesEnter");
		
		// Activates the stored weapon at once, without the switch animation, provided that weapon
		// is in obtainedWeapons.
		SetWeaponNormal(GameData.player.currentWeaponId);
		
		// Very large accelerations let the motor reach its target speed almost within one frame,
		// on the ground and in the air.
		pController.movement.maxGroundAcceleration = 1000000;
		
		pController.movement.maxAirAcceleration = 1000000;
		
		// Forward, backward and sideways speed all use RunSpeed; holding the Tab cheat multiplies
		// them by 4.
		pController.movement.maxForwardSpeed = pController.movement.maxBackwardsSpeed = pController.movement.maxSidewaysSpeed = Data.Shared["Player"].d["RunSpeed"].f;
		
		pController.sliding.enabled = false;
		// The motor steps in Update rather than FixedUpdate.
		pController.useFixedUpdate = false;
		
		pController.jumping.baseHeight = Data.Shared["Player"].d["JumpHeight"].f;
		pController.jumping.extraHeight = 0.0f;
		
		// Update sets gravity again every frame, to 40 or to 0 in fly mode.
		pController.movement.gravity = 40;
		
		pAnim.Play("Idle");
		pAnimFPS.Play("Idle");
		name = "Player_Prefab";
		
		health = 100;
		
		GameData.sensitivity = Data.Shared["Camera"].d["Sensitivity"].f;
		
		// Parents the audio manager to the player so that sounds come from the player's position.
		Scripts.audioManager.transform.parent = transform;
		Scripts.audioManager.transform.localPosition = Vector3.zero;
		Scripts.audioManager.transform.localRotation = Quaternion.Euler(0, 0, 0);

		
		// The body turns on the mouse X axis and the camera tilts on the mouse Y axis, each
		// through its own MouseLook2.
		gameObject.AddComponent<MouseLook2> ().axes = MouseLook2.RotationAxes.MouseX;
		
		GameObject tFPSCamera = transform.Find("FPSCamera").gameObject;
		tFPSCamera.AddComponent<MouseLook2>().axes = MouseLook2.RotationAxes.MouseY;
		// Clears two layer bits from the FPS camera's culling mask. If Skybox were layer 8 and
		// mapsystem layer 9, the mask would lose bits 256 and 512.
		tFPSCamera.camera.cullingMask &= ~((1 << LayerMask.NameToLayer("Skybox")) | (1 << LayerMask.NameToLayer("mapsystem")));
		
		// Speeds up the movement clips. Run and diagonal clips play at 1.5 and strafe clips at 2,
		// in both normal and BFG variants.
		pAnim["Run"].speed = 1.5f;
		pAnim["RunBFG"].speed = 1.5f;
		pAnim["RunBack"].speed = 1.5f;
		pAnim["RunBackBFG"].speed = 1.5f;
		pAnim["StrafeRight"].speed = 2;
		pAnim["StrafeRightBFG"].speed = 2;
		pAnim["StrafeLeft"].speed = 2;
		pAnim["StrafeLeftGrenade"].speed = 2;
		pAnim["StrafeRightGrenade"].speed = 2;
		pAnim["StrafeLeftBFG"].speed = 2;
		pAnim["RunRight"].speed = 1.5f;
		pAnim["RunRightBFG"].speed = 1.5f;
		pAnim["RunLeft"].speed = 1.5f;
		pAnim["RunLeftBFG"].speed = 1.5f;
		pAnim["RunLeftBack"].speed = 1.5f;
		pAnim["RunLeftBackBFG"].speed = 1.5f;
		pAnim["RunRightBack"].speed = 1.5f;
		pAnim["RunRightBackBFG"].speed = 1.5f;
		
		pAnim["RunRightBackGrenade"].speed = 1.5f;
		pAnim["RunLeftBackGrenade"].speed = 1.5f;
		pAnim["RunGrenade"].speed = 1.5f;
		pAnim["RunRightGrenade"].speed = 1.5f;
		pAnim["RunLeftGrenade"].speed = 1.5f;
		
		// Looping Fall keeps the falling pose for as long as the fall lasts.
		pAnim["Fall"].wrapMode = WrapMode.Loop;
		
		pConstLandingDuration = pAnim["Landing"].length;
		
		GameData.LockCursor = true;
		
		tFPSCamera.transform.Find("WeaponCamera").localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["Weapon"].d["Offset"].l);
		
		tFPSCamera.camera.fov = Data.Shared["Camera"].d["FPS"].d["FoV"].f;
		tFPSCamera.transform.Find("WeaponCamera").camera.fov = Data.Shared["Camera"].d["Weapon"].d["FoV"].f;
		
		tFPSCamera.transform.Find("WeaponCamera").rotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Camera"].d["Weapon"].d["RotationOffset"].l));

		tFPSCamera.AddComponent<FPSCameraScript>();
		
		// An empty suffix selects the normal idle clips; Update sets "LowHealth" when health is
		// low and the player stands still.
		Health = string.Empty;
		
		pJetpackFuel = Data.Shared["Jetpack"].d["Fuel"].f;
		pJetpackFuelReplenish = Data.Shared["Jetpack"].d["FuelReplenish"].f;
		pJetpackFuelUsage = Data.Shared["Jetpack"].d["FuelUsage"].f;
		pJetpackAcceleration = Data.Shared["Jetpack"].d["JetpackAcceleration"].f;
		
		pHasJetpack = GameData.jetpack;
		
		// Builds the mask with one bit per layer index, so each of the three layers is included.
		pRayCastEnemies = (1 << GameData.enemyLayer)|(1 << GameData.defaultLayer)|(1 << GameData.buildingsLayer);
		
		pWaterEffect = Loader.LoadGameObject("Shared", "Effects/Player/PlayerWalkInWater");
		pWaterEffect.transform.parent = transform;
		pWaterEffect.transform.localPosition = Vector3.zero;
		pWaterEffect.transform.localRotation = Quaternion.identity;
		
		// Effects start silent; InputWalk turns emission on only while the player walks over
		// water.
		foreach(ParticleSystem tParticle in pWaterEffect.GetComponentsInChildren<ParticleSystem>())
		tParticle.enableEmission = false;
		
		pFudgeEffect = Loader.LoadGameObject("Shared", "Effects/Player/PlayerWalkInFudge");
		pFudgeEffect.transform.parent = transform;
		pFudgeEffect.transform.localPosition = Vector3.zero;
		pFudgeEffect.transform.localRotation = Quaternion.identity;
		
		foreach(ParticleSystem tParticle in pFudgeEffect.GetComponentsInChildren<ParticleSystem>())
		tParticle.enableEmission = false;
		
		// At this point the id was just set by SetWeaponNormal from the stored weapon id.
		if(pCurrentWeaponID == 6)
		pPreviousWeapon = 1;

	}
	
	/// <summary>
	/// Applies the saved view. Level 5 uses the gumship's camera script and leaves isInFirstPerson
	/// unchanged; other levels use the level's CameraModeSwitch and set isInFirstPerson to match.
	/// </summary>
	public override void SetCameraMode()
	{
		if(Data.level == 5)
		{
			GumshipCameraScript tGumshipCamScript = GenericFunctionsScript.Search(GameObject.Find("Level5").transform, "PlayerGumship_Prefab").gameObject.GetComponentInChildren<GumshipCameraScript>();
			
			if(GameData.LastView == "FPS")
				tGumshipCamScript.SwitchToFPS();
			else
				tGumshipCamScript.SwitchToTPS();
		} else {
		
			CameraModeSwitch tCameraModeSwitch = GameObject.Find("Level" + Data.level).GetComponent<CameraModeSwitch>();
			
			if(GameData.LastView == "FPS")
			{	
				isInFirstPerson = true;
				tCameraModeSwitch.SwitchToFPS();
			}
			else
			{
				isInFirstPerson = false;
				tCameraModeSwitch.SwitchToTPS();
			}
		}
	}
	
	/// <summary>
	/// Picks the starting weapon id from the player model. Any other model keeps the stored id. The
	/// weapon then swaps in immediately through SetWeaponNormal.
	/// </summary>
	public override void SetDefaultWeapon()
	{		
		if(GameData.playerModel == "CandyCosplay")
			GameData.player.currentWeaponId = 2;
		
		if(GameData.playerModel == "CandyAgent")
			GameData.player.currentWeaponId = 1;
		
		if(GameData.playerModel == "CandyExterminator")
			GameData.player.currentWeaponId = 3;
		
		SetWeaponNormal(GameData.player.currentWeaponId);
	}
	
	/// <summary>
	/// Builds the visible character: the model prefab with its skin and bag textures, every clip
	/// from the shared AnimationHolder, the first-person camera rig and, if owned, the jetpack.
	/// Awake looks up the names given here.
	/// </summary>
	public void ConstructPlayer()
	{
		GameObject tCandy = Loader.LoadGameObject(GameData.playerModel, GameData.playerModel + "_Prefab");
		
		Material tBodyMaterial = Loader.LoadMaterial("Shared", "Characters/Candy_Material");
		// The texture name is built from the model and skin number, for example model + "Skin" + 2
		// + "_Texture".
		tBodyMaterial.SetTexture("_MainTex", Loader.LoadTexture(GameData.playerModel, GameData.playerModel + "Skin" + GameData.playerTexture + "_Texture"));
		
		Material tBagMaterial = Loader.LoadMaterial("Shared", "Characters/CandyBag_Material");
		tBagMaterial.SetTexture("_MainTex", Loader.LoadTexture(GameData.playerModel, GameData.playerModel + "Bag1_Texture"));
		
		// Unity returns a copy of the materials array, so the edited array is assigned back below.
		// Slot 0 takes the body material and slot 1 the bag material.
		Material[] mats = tCandy.transform.GetChild(0).renderer.materials;
		
		GameObject tAnimationHolder = Loader.LoadGameObject("Shared", "AnimationHolder");
		
		// Enumerating an Animation yields its states; each clip is added to the model under the
		// same state name.
		foreach(AnimationState tAnimationState in tAnimationHolder.animation)
			tCandy.animation.AddClip(tAnimationHolder.animation[tAnimationState.name].clip, tAnimationState.name);
		
		pAnim = tCandy.animation;
		
		mats[0] = tBodyMaterial;
		mats[1] = tBagMaterial;
		
		tCandy.transform.GetChild(0).renderer.materials = mats;
		
		tCandy.transform.parent = transform;
		tCandy.transform.localPosition = new Vector3(0, -0.1f, 0);
		// The model is turned 180 degrees around Y relative to the player root and sits 0.1 units
		// lower.
		tCandy.transform.localRotation = Quaternion.Euler(0, 180, 0);
		tCandy.name = "TPSPlayer";
		
		GameObject tFPSCamera = Loader.LoadGameObject("Shared", "FPSCamera1");
		tFPSCamera.transform.parent = transform;
		// Camera rig placed 1.35 units above the player root.
		tFPSCamera.transform.localPosition = new Vector3(0, 1.35f, 0);
		tFPSCamera.name = "FPSCamera";
		
		tCandy.layer = LayerMask.NameToLayer("Player");
		tCandy.transform.Find(GameData.playerModel).gameObject.layer = LayerMask.NameToLayer("Player");
		tFPSCamera.layer = LayerMask.NameToLayer("Player");
		
		// The jetpack is hung on the "PlayerBip Bag" bone. Update performs the same attachment
		// later if the jetpack is picked up during play.
		if(GameData.jetpack)
		{
			GameObject tJetpack = Loader.LoadGameObject("Shared", "Jetpack_Prefab");
			tJetpack.transform.parent = GenericFunctionsScript.Search(tCandy.transform, "PlayerBip Bag");
			tJetpack.transform.localPosition = Vector3.zero;
			tJetpack.transform.localRotation = Quaternion.identity;
			
			pJetpackEnginePS = tJetpack.transform.Find("JetpackEngine").gameObject;
		}
	}
	
	private void Die()
	{
		// Dead before the Update below, so that Update does not call Die again.
		pState = State.DEAD;
		
		// Stops the taunt sounds PlayerTaunt1 to PlayerTaunt7.
		for(int i = 1; i < 8; i++)
		Scripts.audioManager.StopSound("PlayerTaunt" + i);
		
		// A falling death keeps the motor unlocked so the body keeps dropping.
		if(!pIsFallingToDeath)
		LockCharacter();
		
		// In first person the camera is first switched to third person and placed at the death
		// position, so that the death animation can be seen.
		if(!isInFirstPerson)
		StartCoroutine("DieAnimation");
		else if(isInFirstPerson)
		{
			GameObject.Find("Level" + Data.level).GetComponent<CameraModeSwitch>().SwitchToTPS(false);
			GameObject.Find("Level" + Data.level).GetComponent<CameraModeSwitch>().pCam.GetComponent<CameraScript>().SetDeathPosition(transform.position);
			GameObject.Find("Level" + Data.level).GetComponent<CameraModeSwitch>().pCam.GetComponent<CameraScript>().LateUpdate();
			
			// Runs a frame of Update at once. With the state already DEAD, it returns after the
			// death and cut-scene checks.
			Update();
			
			StartCoroutine("DieAnimation");
		}
		
		RaycastHit tHit;
	
		// A blood decal appears only if ground lies within 3 units below; Random.Range(1, 3) picks
		// decal 1 or 2.
		if(Physics.Raycast(transform.position, Vector3.down, out tHit, 3))
		{
			GameObject tDecal = Loader.LoadGameObject("Shared", "Effects/BloodDecal" + Random.Range(1, 3));
			// Lifting the decal 0.02 units along the surface normal keeps it from sinking into the
			// surface.
			tDecal.transform.position = tHit.point + tHit.normal * 0.02f;
			tDecal.transform.rotation = Quaternion.LookRotation(tHit.normal);
			tDecal.transform.parent = LevelScript.effectGroup.transform;
			
			tDecal.AddComponent<ScalerScript>().Initialize(1.25f, 1);
		}
	}
	
	/// <summary>
	/// Plays the death sound and clip. A normal death uses a random death sound from 1 to 4 and the
	/// Die clip. A fall to death uses the falling sound, and the Fall clip only while no ground is
	/// within 3 units.
	/// </summary>
	private IEnumerator DieAnimation ()
	{
		
		// Forces one camera update so that the third-person camera is placed before the death clip
		// starts.
		GameObject.Find("TPSCamera").GetComponent<CameraScript>().LateUpdate();
		if(!pIsFallingToDeath)
		{
			Scripts.audioManager.StopSound("playerFalling1");
			Scripts.audioManager.PlaySFX("Player/playerDeath" + Random.Range(1, 5));
		}
		else
		Scripts.audioManager.PlaySFX("Player/playerFalling1");
		
	
		
		if(!pIsFallingToDeath)
		pAnim.CrossFade("Die" + BFG + Grenade, 0.1f);
		else
		{
			if(!Physics.Raycast(transform.position, Vector3.down, 3))
				pAnim.CrossFade("Fall" + BFG + Grenade, 0.1f);
		}
		if(!pIsFallingToDeath)
		yield return new WaitForSeconds(pAnim["Die"].clip.length);
		else
		yield return new WaitForSeconds(pAnim["Fall"].clip.length);
	}

	/// <summary>
	/// Shows a checkpoint sparkle 2 units below the player, removed when its particle duration
	/// ends, and initialises the third-person camera directly.
	/// </summary>
	void Start ()
	{
		GameObject tSparkle = Loader.LoadGameObject("Shared", "Effects/CheckpointSparkle");
		tSparkle.transform.position = transform.position - (Vector3.up*2);
		tSparkle.transform.parent = transform;
		
		Destroy(tSparkle, tSparkle.particleSystem.duration);
		
		CameraScript tTPSCam = TPSCam.GetComponent<CameraScript>();
		tTPSCam.Start();
		tTPSCam.SetBegin();
	}
	
	/// <summary>
	/// Per-frame driver. Cut scenes, an unlocked cursor and pause each end the frame early, and a
	/// dead state ends it after the state machine. Otherwise Update refreshes weapon and ammo
	/// state, runs input unless landing, finishes weapon switches, applies aim zoom, and handles
	/// low health and the jetpack.
	/// </summary>
	void Update () 
	{
		// Turns the water and fudge effects off when the player is airborne, standing still,
		// jetpacking or jumping; InputWalk turns them back on.
		if(!pController.IsGrounded() || (pVertAxis == 0 && pHorAxis == 0) || GameData.jetpackInUse || pController.IsJumping())
		{
			foreach(ParticleSystem tParticle in pFudgeEffect.GetComponentsInChildren<ParticleSystem>())
				tParticle.enableEmission = false;
			
			foreach(ParticleSystem tParticle in pWaterEffect.GetComponentsInChildren<ParticleSystem>())
				tParticle.enableEmission = false;
		}
		
		// During a cut scene the jetpack is silenced and its flame hidden, and no input or state
		// logic runs.
		if(GameData.InCutScene)
		{
			Scripts.audioManager.StopSound("PlayerJetPack");
			
			if(!Scripts.audioManager.GetSound("PlayerJetPackStop") && !pJetpackStopped)
			{
				Scripts.audioManager.PlaySFX("Player/PlayerJetPackStop");
				pJetpackStopped = true;
			}
			
			if(pJetpackEnginePS != null)
			foreach(ParticleSystem tParticle in pJetpackEnginePS.GetComponentsInChildren<ParticleSystem>())
				tParticle.enableEmission = false;
			
			return;
		}
		
		if(health <= 0)
		{
			// A fall to death becomes a normal death once ground comes within 3 units: the fall
			// sound stops and the death sound and clip play.
			if(pIsFallingToDeath)
			{
			
				RaycastHit tHit;
				
				if(Physics.Raycast(transform.position, Vector3.down, out tHit, 3))
				{
					pIsFallingToDeath = false;
					
					Scripts.audioManager.StopSound("playerFalling1");
					
					Scripts.audioManager.PlaySFX("Player/playerDeath" + Random.Range(1, 5));

					pAnim.CrossFade("Die" + BFG + Grenade, 0.1f);
				}
			}
		}
		else
		{
			
			// A player who drops below y = -50 while alive counts as falling out of the level.
			if(transform.position.y < -50.0f)
				FallToDeath();
		}
		
		//Hide cursor and set playerInput to nothing
		if(!Screen.lockCursor && !Data.pause && health > 0)
		{
			// While the cursor is free, movement is zeroed and a left click locks the cursor
			// again; the rest of the frame is skipped.
			pController.inputMoveDirection = Vector3.zero;
			
			if(Input.GetMouseButtonDown(0))
				Screen.lockCursor = true;
			return;
		}
		
		// A first guess at the suffix from the global weapon name; it is set again further down
		// from pCurrentWeapon.
		if(GameData.player.currentWeapon == "BFG")
			BFG = "BFG";
		else
			BFG = string.Empty;
		
		if(Data.pause)
		{
			// Pausing freezes the motor and skips all other logic.
			pController.paused = true;
			return;
		}
		else
			pController.paused = false;
		
		
		if(Input.GetKeyDown(KeyCode.F2) && Data.cheats)
			Scripts.interfaceScript.Message("MessageWelcomeText");
		
		// An egg slot with no eggs left falls back to slot 1. LateUpdate and SwitchWeapon make the
		// same check.
		if(pCurrentWeaponID == 6 && GameData.player.ammoList["EasterEgg"] == 0 && GameData.player.obtainedWeapons.Contains("EasterEgg"))
			pCurrentWeaponID = 1;
		
		// pIdleVariation is inherited. Random.Range(0, 25) returns 0 to 24, so a new idle choice
		// happens on about 1 frame in 25.
		if(!pIdleVariation && Random.Range(0, 25) == 5)
			pCurrentIdleAnimation = Random.Range(1, 4);
		
		//If in flying mode disable gravity
		if(pFlyMode)
			pController.movement.gravity = 0;
		else
			pController.movement.gravity = 40;
		
		// Every live state goes to DEAD through Die when health drops to zero; IDLE and WALKING go
		// to INAIR when the motor leaves the ground.
		switch (pState)
		{
			
			case State.IDLE :
				if(health <= 0)
				{
					Die();
					pState = State.DEAD;
				}
				else if (!pController.grounded)
				{
					// In IDLE the first-person jump clip plays only when no movement key is
					// pressed.
					if(GameData.player.keyInput.leftRightKey == 0 && GameData.player.keyInput.updownKey == 0)
						pAnimFPS.CrossFade("Jump" + BFG + Grenade, 0.01f);
					
					pAnim.CrossFade("Fall" + BFG + Grenade, 0.1f);
					
					pState = State.INAIR;
				}
				break;
			
			case State.WALKING :
				if(health <= 0)
				{
					Die();
					pState = State.DEAD;
				}
				else if (!pController.grounded)
				{
					
					pAnimFPS.CrossFade("Jump" + BFG + Grenade, 0.01f);
					
					pAnim.CrossFade("Fall" + BFG + Grenade, 0.1f);
					
					pState = State.INAIR;
				}
				break;
			
			case State.INAIR :
				if(health <= 0)
				{
					Die();
					pState = State.DEAD;
				}
				else if(pController.grounded)
				{
					// Only falls of at least 0.4 s play the landing. For example, a 0.3 s hop
					// returns straight to IDLE, while a 0.6 s drop zeroes input and enters LANDING
					// for the length of the Landing clip.
					if(pAirTimer >= 0.4f && !pBFGSmash)
					{
						Scripts.audioManager.PlaySFX("Footstep/footstepLand");
						
						pAnim.CrossFade("Landing" + BFG + Grenade, 0.1f);
				
						if(!pIsShooting)
							pAnimFPS.CrossFade("Landing" + BFG + Grenade, 0.1f);
						pLandingTime = pConstLandingDuration;
						pController.inputMoveDirection = Vector3.zero;
						pState = State.LANDING;
					} else
					pState = State.IDLE;
					pAirTimer = 0;
				}
				else
				pAirTimer += Time.deltaTime;
				
				break;
				
				
			case State.LANDING :
				
				// LANDING ends when its timer runs out or any movement key is pressed, unless a
				// smash is in progress, in which case the state stays LANDING.
				pLandingTime -= Time.deltaTime;
				
				if(pLandingTime < 0 || GameData.player.keyInput.leftRightKey != 0 || GameData.player.keyInput.updownKey != 0)
				if(!pBFGSmash)
				{
					pAnim.CrossFade("Idle" + BFG + Grenade, 0.1f);
					pAnimFPS.CrossFade("Idle" + BFG + Grenade, 0.3f);
					pState = State.IDLE;
				}
				
				break;
			
			case State.DEAD :
				break;
		}
		
		// A dead player gets no ammo, weapon, input, zoom or jetpack updates.
		if(pState == State.DEAD)
			return;
		
		// The shown ammo comes from the weapon's own counter for normal guns, and from the shared
		// ammo list for the BFG and the eggs.
		if(BFG == string.Empty && Grenade == string.Empty)
			GameData.player.currentAmmo = pCurrentWep.GetComponent<WeaponScript>().pAmmo;
		
		else if(BFG == "BFG")
			GameData.player.currentAmmo = GameData.player.ammoList["BFG"];
		
		else if(Grenade == "Grenade")
			GameData.player.currentAmmo = GameData.player.ammoList["EasterEgg"];

		
		if(BFG == "BFG" && pCurrentWeapon != "EasterEgg")
			Grenade = string.Empty;
		
		if(Grenade == "Grenade" && pCurrentWeapon == "EasterEgg")
			BFG = string.Empty;
		
		
		// Refreshes the weapon name from the active object. The suffix block below then sets BFG
		// and Grenade again from this name.
		pCurrentWeapon = pCurrentWep.GetComponent<WeaponScript>().pGunName;
		
		GameData.player.currentWeapon = pCurrentWeapon;
		
		// The player layer is set again every frame on the root and on the model.
		gameObject.layer = LayerMask.NameToLayer("Player");
		transform.Find("TPSPlayer").gameObject.layer = gameObject.layer;
		
		Screen.lockCursor = GameData.LockCursor;
		
		// Input runs in a fixed order: walk, jump (not in the air), number keys, fire, melee, then
		// cycle. It is skipped entirely while landing.
		if(pState != State.LANDING)
		{
			InputWalk();
			
			if(pState != State.INAIR)
				InputJump();

			InputSetWeapon();
			
			InputFire();
			
			InputMelee();
			
			InputCycleWeapon();
		}
		
		if(Input.GetKeyDown (KeyCode.I) && !GameData.disableInput)
			GameData.invertMouse = !GameData.invertMouse;
		
		
		if(Data.cheats && !GameData.disableInput)
		{
			// Cheat: holding Tab gives four times RunSpeed, and releasing it restores the normal
			// speed.
			if(Input.GetKey(KeyCode.Tab))
				pController.movement.maxForwardSpeed = pController.movement.maxBackwardsSpeed = pController.movement.maxSidewaysSpeed = Data.Shared["Player"].d["RunSpeed"].f * 4;
			
			
			if(Input.GetKeyUp(KeyCode.Tab))
				pController.movement.maxForwardSpeed = pController.movement.maxBackwardsSpeed = pController.movement.maxSidewaysSpeed = Data.Shared["Player"].d["RunSpeed"].f * 1;
		
			
			if(Input.GetKeyDown(KeyCode.Minus))
			{
				// Cheat: sets health to 20 both here and in GameData, which triggers the
				// low-health idle.
				health = 20;	
				GameData.player.health = 20;
			}
			
			if(Input.GetKeyDown(KeyCode.Backslash))
			{
				Debug.Log("Enabled Jetpack");
				pHasJetpack = true;
				PickUp("Jetpack");
			}
		
		}
		
		//EasterEgg Reset, if no eggs switch
		if(Grenade == "Grenade" && !throwingGrenade && pCurrentWeapon == "EasterEgg" && GameData.player.ammoList["EasterEgg"] == 0 && pCurrentWeapon == "EasterEgg" && !pIsChangingWeapon)
		{
			// When the eggs run out, the switch animation starts and slot 1 is recorded; Update
			// then swaps the object in after the usual delay.
			Grenade = string.Empty;
			SwitchWeapon();
			SetWeapon(1);
		}
		
		//Update Animation states to match weapon.
		if(pCurrentWeapon == "EasterEgg")
		{	
			BFG = string.Empty;
			Grenade = "Grenade";
		}
		else if(pCurrentWeapon == "BFG")
		{
			BFG = "BFG";
			Grenade = string.Empty;
		}
		else
		{
			BFG = string.Empty;
			Grenade = string.Empty;
		}
		
		
		// Object swap for a weapon switch. First person swaps at 0.2 s and third person at 0.4 s,
		// each only once because of pNotSwitchedYet.
		if(pIsChangingWeapon)
		{
			pSwitchWeaponTimer += Time.deltaTime;
			
			if(isInFirstPerson)
			{
				if(pSwitchWeaponTimer >= 0.2f && pNotSwitchedYet)
				{
					pNotSwitchedYet = false;
					
					foreach(GameObject tWeaponParticles in GameData.player.WeaponParticleSystems)
						Destroy(tWeaponParticles);
					
					// Slot 0, which CycleDown can produce, wraps to slot 6.
					if(pCurrentWeaponID - 1 < 0)
						pCurrentWeaponID = 6;
					
					// The egg slot with no eggs falls back to slot 5.
					if(pCurrentWeaponID  == 6 && GameData.player.ammoList["EasterEgg"] == 0 && GameData.player.obtainedWeapons.Contains("EasterEgg"))
					{	pPreviousWeapon = 1;
						pCurrentWeaponID = 5;
					}
					
					// The target object's gun name must be in obtainedWeapons. If it is not,
					// Update returns for this frame; pNotSwitchedYet is already false, so the old
					// object stays active and no retry follows.
					bool tContainsGun = false;
					foreach(string tName in GameData.player.obtainedWeapons)
					if(GameData.player.TPSWeapons[pCurrentWeaponID - 1] != null)
						if(GameData.player.TPSWeapons[pCurrentWeaponID - 1].GetComponent<WeaponScript>().pGunName == tName)
						{
							tContainsGun = true;
							break;
						}
		
					if(!tContainsGun)
						return;
					
					Scripts.audioManager.PlaySFX("Misc/changeGun");
					
					DisableAllTPSWeapons();
					
					GameData.player.TPSWeapons[pCurrentWeaponID - 1].SetActive(true);

					pCurrentWep = GameData.player.TPSWeapons[pCurrentWeaponID - 1];
				}
				
				// The FPS switch clip plays at speed 2.5, so the flag clears when the clip ends.
				// For example, a 1.5 s clip ends after 0.6 s.
				if(pSwitchWeaponTimer >= pAnimFPS["SwitchWeapon" + BFG].length / 2.5f)
				{
					pIsChangingWeapon = false;
					pSwitchWeaponTimer = 0;
					pAnimFPS.CrossFade("Idle" + BFG + Grenade, 0.2f);
				}
			}
			else
			{
				// Third-person version of the same swap, made at 0.4 s into the switch.
				if(pSwitchWeaponTimer >= 0.4f && pNotSwitchedYet)
				{
					pNotSwitchedYet = false;
					
					foreach(GameObject tWeaponParticles in GameData.player.WeaponParticleSystems)
						Destroy(tWeaponParticles);
					
					if(pCurrentWeaponID - 1 < 0)
						pCurrentWeaponID = 6;
					
					if(pCurrentWeaponID  == 6 && GameData.player.ammoList["EasterEgg"] == 0 && GameData.player.obtainedWeapons.Contains("EasterEgg"))
					{
						pPreviousWeapon = 1;
						pCurrentWeaponID = 5;
					}
					
					bool tContainsGun = false;
					foreach(string tName in GameData.player.obtainedWeapons)
					if(GameData.player.TPSWeapons[pCurrentWeaponID - 1] != null)
						if(GameData.player.TPSWeapons[pCurrentWeaponID - 1].GetComponent<WeaponScript>().pGunName == tName)
						{
							tContainsGun = true;
							break;
						}
		
					if(!tContainsGun)
						return;
						
					Scripts.audioManager.PlaySFX("Misc/changeGun");
					
					DisableAllTPSWeapons();
					
					GameData.player.TPSWeapons[pCurrentWeaponID - 1].SetActive(true);
					
					pCurrentWep = GameData.player.TPSWeapons[pCurrentWeaponID - 1];
				}
				
				// The third-person flag clears when the switch clip, played at speed 2.5, ends;
				// this clip name includes both suffixes.
				if(pSwitchWeaponTimer >= pAnim["SwitchWeapon" + BFG + Grenade].length / 2.5f)
				{
					pIsChangingWeapon = false;
					pSwitchWeaponTimer = 0;
				}
			}
		}
		
		
		// Aim zoom for every weapon but the sniper. Holding the right mouse button or E raises the
		// blend by 1/ZoomSpeedIn per second, so a ZoomSpeedIn of 0.25 reaches full zoom in 0.25 s;
		// releasing lowers it by 1/ZoomSpeedOut per second.
		if(pCurrentWeapon != "Sniper" && !pIsChangingWeapon)
		{
			if(Input.GetMouseButton(1) || Input.GetKey(KeyCode.E))
			{
				pAimZoomTimer += (1 / Data.Shared["WeaponsZoom"].d[pCurrentWeapon].d["ZoomSpeedIn"].f) * Time.deltaTime;
				pAimZoomTimer = Mathf.Clamp(pAimZoomTimer, 0, 1);
				pNeedsAimZoom = true;
			}
			else
			{
				pAimZoomTimer -= (1 / Data.Shared["WeaponsZoom"].d[pCurrentWeapon].d["ZoomSpeedOut"].f) * Time.deltaTime;
				pAimZoomTimer = Mathf.Clamp(pAimZoomTimer, 0, 1);
				pNeedsAimZoom = false;
			}
		
			// InputFire has already reset the active camera's field of view earlier this frame, so
			// this lerp overrides it while the blend is above 0. First person sets both the view
			// and weapon cameras; third person sets TPSCamera.
			if(pAimZoomTimer > 0)
			if(isInFirstPerson)
			{
				GenericFunctionsScript.FindChild(gameObject, "FPSCamera").camera.fov = Mathf.Lerp(Data.Shared["Camera"].d["FPS"].d["FoV"].f, Data.Shared["WeaponsZoom"].d[pCurrentWeapon].d["FOVFP"].f, pAimZoomTimer);
				GenericFunctionsScript.FindChild(gameObject, "WeaponCamera").camera.fov = Mathf.Lerp(Data.Shared["Camera"].d["Weapon"].d["FoV"].f, Data.Shared["WeaponsZoom"].d[pCurrentWeapon].d["FOVWeapon"].f, pAimZoomTimer);
			}
			else
				GameObject.Find("TPSCamera").camera.fov = Mathf.Lerp(Data.Shared["Camera"].d["Default"].d["FoV"].f, Data.Shared["WeaponsZoom"].d[pCurrentWeapon].d["FOVTP"].f, pAimZoomTimer);
		}
		
		pHorAxis = GameData.player.keyInput.leftRightKey;
		pVertAxis = GameData.player.keyInput.updownKey;
		
		// The lerp factor falls on each frame where either axis is zero. Airborne input then
		// overwrites the matching component of pMovementVector.
		if(pHorAxis == 0 || pVertAxis == 0)
			pMovementVectorLerpTimer -= Time.deltaTime;
		
		pMovementVector = Vector3.Lerp(pMovementVector, Vector3.zero, pMovementVectorLerpTimer);
		
		if(!pController.IsGrounded())
		{	
			if(pHorAxis != 0)
				pMovementVector = new Vector3(pHorAxis, 0, pMovementVector.z);
			
			if(pVertAxis != 0)
				pMovementVector = new Vector3(pMovementVector.x, 0, pVertAxis);
		}
		
		//Update Low Health status to update player animation
		if(GameData.player.health <= 20 && pHorAxis == 0 && pVertAxis == 0)
		{
			Health = "LowHealth";
			
			if(!Scripts.audioManager.GetSound("PlayerBreathing"))
				Scripts.audioManager.PlaySFX("Player/PlayerBreathing");
		}
		else
			Health = string.Empty;
	
		if(pHasJetpack)
		{
			GameData.jetpackFuel = pJetpackFuel;
			// Attaches the jetpack model the first time it is needed, for example after a Jetpack
			// pickup during play.
			if(pJetpackEnginePS == null)
			{
				GameObject tJetpack = Loader.LoadGameObject("Shared", "Jetpack_Prefab");
				tJetpack.transform.parent = GenericFunctionsScript.Search(transform, "PlayerBip Bag");
				tJetpack.transform.localPosition = Vector3.zero;
				tJetpack.transform.localRotation = Quaternion.identity;
			
				pJetpackEnginePS = tJetpack.transform.Find("JetpackEngine").gameObject;
			}
			
			// After a burnout, thrust stays blocked for BurnoutTime seconds, then the drained
			// flags reset.
			if(pJetpackDrained)
			{
				pJetpackDrainedTimer += Time.deltaTime;
				
				if(pJetpackDrainedTimer >= Data.Shared["Jetpack"].d["BurnoutTime"].f)
				{
					pJetpackDrained = false;
					GameData.jetpackBurnout = false;
					pJetpackDrainedTimer = 0;
				}
			}
			
			if(Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.X))
			{
				// Thrust needs fuel, no burnout and enabled input, and starts only after the key
				// has been held for 0.2 s.
				if(pJetpackFuel > 0 && !pJetpackDrained && !GameData.disableInput)
				{
					pJetpackActivationTimer += Time.deltaTime;
				
					if(pJetpackActivationTimer >= 0.2f)
					{
						
						if(!Scripts.audioManager.GetSound("PlayerJetPack"))
							Scripts.audioManager.PlaySFX("Player/PlayerJetPack");
						
						// Fuel drains per second. The acceleration factor rises by a fixed step
						// per frame: with a step of 0.3 it goes 0.3, 0.6, 0.9, then 1 after
						// clamping, so vertical speed reaches Force on the fourth thrust frame.
						pJetpackFuel -= pJetpackFuelUsage * Time.deltaTime;
						pJetpackAccelerationTimer += pJetpackAcceleration;
						
						float tEndVelo = Data.Shared["Jetpack"].d["Force"].f;
						
						float tInitVelo = pController.movement.velocity.y;
						
						// Lerp clamps its factor to 0..1, so a negative factor left from coasting
						// keeps the current speed. From -1 the factor needs four frames (-0.7,
						// -0.4, -0.1, 0.2) before thrust has any effect.
						float tResultVelocity = Mathf.Lerp(tInitVelo, tEndVelo, pJetpackAccelerationTimer);
						
						
						pController.SetVelocity(new Vector3(0, tResultVelocity, 0));
						
						foreach(ParticleSystem tParticle in pJetpackEnginePS.GetComponentsInChildren<ParticleSystem>())
							tParticle.enableEmission = true;
						
						// Falling to 0.01 fuel or less starts a burnout.
						if(pJetpackFuel <= 0.01f)
						{
							pJetpackDrained = true;
							GameData.jetpackBurnout = true;
						}
						
						pJetpackStopped = false;
						
						GameData.jetpackInUse = true;
					}
				}
				else
				{
					Scripts.audioManager.StopSound("PlayerJetPack");
			
					if(!Scripts.audioManager.GetSound("PlayerJetPackStop") && !pJetpackStopped)
					{
						Scripts.audioManager.PlaySFX("Player/PlayerJetPackStop");
						pJetpackStopped = true;
					}
					
					foreach(ParticleSystem tParticle in pJetpackEnginePS.GetComponentsInChildren<ParticleSystem>())
						tParticle.enableEmission = false;
			
					if(!pJetpackDrained)
						pJetpackFuel += pJetpackFuelReplenish * Time.deltaTime;
					pJetpackAccelerationTimer -= pJetpackAcceleration;
					GameData.jetpackInUse = false;
				}
			}
			else
			{
				Scripts.audioManager.StopSound("PlayerJetPack");
			
				if(!Scripts.audioManager.GetSound("PlayerJetPackStop") && !pJetpackStopped)
				{
					Scripts.audioManager.PlaySFX("Player/PlayerJetPackStop");
					pJetpackStopped = true;
				}
				
				foreach(ParticleSystem tParticle in pJetpackEnginePS.GetComponentsInChildren<ParticleSystem>())
					tParticle.enableEmission = false;
			
				if(!pJetpackDrained)
					pJetpackFuel += pJetpackFuelReplenish * Time.deltaTime;
				pJetpackAccelerationTimer -= pJetpackAcceleration;
				GameData.jetpackInUse = false;
			}
					
			// The factor stays within -1..1 and fuel within -0.1..1.
			pJetpackAccelerationTimer = Mathf.Clamp(pJetpackAccelerationTimer, -1, 1);
			pJetpackFuel = Mathf.Clamp(pJetpackFuel, -0.1f, 1);
			
		}
		
		// Standing on the ground restarts the 0.2 s activation delay.
		if(pController.IsGrounded() && !pController.IsJumping())
		pJetpackActivationTimer = 0;
		
	}
	
	/// <summary>
	/// LateUpdate runs after the input handlers, so the jump press that clears skipJump does not
	/// itself jump; it also applies the empty-egg fallback again.
	/// </summary>
	void LateUpdate()
	{
		if(Input.GetButtonDown("Jump") || Input.GetKeyDown(KeyCode.X))
			GameData.skipJump = false;
		
		if(pCurrentWeaponID == 6 && GameData.player.ammoList["EasterEgg"] == 0 && GameData.player.obtainedWeapons.Contains("EasterEgg"))
			pCurrentWeaponID = 1;
	}
	
	/// <summary>
	/// First-person shot. It restarts the fire clip from time 0 (FireShotgun for the shotgun),
	/// allows idle again when the clip ends, then holds pIsShooting until the fire rate has passed.
	/// </summary>
	private IEnumerator ShootFPSAnim ()
	{    
		pIsShooting = true;
		
		pBackToIdle = false;

		pAnimFPS["Fire"].time = 0;
		pAnimFPS["FireShotgun"].time = 0;
		
		if(GameData.player.currentWeapon == "Shotgun")
		{
			pAnimFPS["FireShotgun"].wrapMode = WrapMode.Once;
			pAnimFPS.Play("FireShotgun");
		}
		else
		{
			pAnimFPS["Fire"].wrapMode = WrapMode.Once;
			pAnimFPS.Play("Fire");
		}
		// Example: a 0.3 s clip and a 0.5 s fire rate leave pIsShooting set for a further 0.2 s.
		float tFireLength = pAnimFPS[GameData.player.currentWeapon == "Shotgun" ? "FireShotgun" : "Fire"].length;
		yield return new WaitForSeconds (tFireLength);
		
		pBackToIdle = true;
		
		// This waits out whatever part of the fire rate is left after the fire clip, before
		// shooting counts as finished.
		float remainingTime = pCurrentWep.GetComponent<WeaponScript>().pFirerate - tFireLength;
		
		if(remainingTime > 0)
			yield return new WaitForSeconds (remainingTime);
		
		pIsShooting = false;
	}
	
	/// <summary>
	/// Third-person shot. It runs only on the ground with a normal weapon; otherwise it ends at
	/// once with no flag changes. Every weapon except the SubMachineGun uses the FireShotGun clip.
	/// </summary>
	private IEnumerator ShootTPSAnim ()
	{    
		if(pController.IsGrounded() && BFG == string.Empty && Grenade == string.Empty)
		{
			pIsShooting = true;
		
			pBackToIdle = false;
	
			pAnim["Fire"].time = 0;
			pAnim["FireShotGun"].time = 0;
			
			if(GameData.player.currentWeapon != "SubMachineGun")
			{
				pAnim["FireShotGun"].wrapMode = WrapMode.Once;
				pAnim.Play("FireShotGun");
				// Sample applies the first frame of the clip at once, before the next animation
				// update.
				pAnim.Sample();
				// The wait is the clip length minus 0.7 s. For example, a 1.2 s clip waits 0.5 s,
				// and a 0.8 s fire rate then adds 0.3 s before pIsShooting clears.
				yield return new WaitForSeconds (pAnim["FireShotGun"].clip.length - 0.7f);
			}
			else
			{
				pAnim["Fire"].wrapMode = WrapMode.Once;
				pAnim.Play("Fire");
				pAnim.Sample();
				yield return new WaitForSeconds (pAnim["Fire"].clip.length - 0.7f);
			}
			
			pBackToIdle = true;
			float remainingTime;
			
			if(GameData.player.currentWeapon != "SubMachineGun")
				remainingTime = pCurrentWep.GetComponent<WeaponScript>().pFirerate - (pAnim["FireShotGun"].clip.length - 0.7f);
			else
				remainingTime = pCurrentWep.GetComponent<WeaponScript>().pFirerate - (pAnim["Fire"].clip.length - 0.7f);
			
			if(remainingTime > 0)
				yield return new WaitForSeconds (remainingTime);
			
			pIsShooting = false;
		}
	}

	/// <summary>
	/// Turns key input into motor movement and picks movement animations, ground effects,
	/// footsteps, lava damage and the jump sound. Most of it runs only while the motor is grounded.
	/// </summary>
	protected void InputWalk ()
	{
		pHorAxis = GameData.player.keyInput.leftRightKey;
		pVertAxis = GameData.player.keyInput.updownKey;
		
		if(pController.IsGrounded())
		{
			// On the ground the axes snap to -1, 0 or 1, and each axis is zeroed unless a keyboard
			// key for it (WASD or arrows) is held.
			if(pHorAxis > 0) pHorAxis = 1;
			if(pHorAxis < 0) pHorAxis = -1;
			if(pVertAxis > 0) pVertAxis = 1;
			if(pVertAxis < 0) pVertAxis = -1;
			
			if(!Input.GetKey(KeyCode.W) && !Input.GetKey(KeyCode.S) && !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.DownArrow))
				pVertAxis = 0;
			if(!Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D) && !Input.GetKey(KeyCode.LeftArrow) && !Input.GetKey(KeyCode.RightArrow))
				pHorAxis = 0;
			
		}
					
		// Smashing, melee, throwing or disabled input freeze movement.
		if (pBFGSmash || pMelee || throwingGrenade || GameData.disableInput)
			pHorAxis = pVertAxis = 0;
		
		Vector3 forward = new Vector3(pHorAxis, 0, pVertAxis);
		
		// Fly mode moves the transform directly each frame: R and F by 0.05 units, and Space by 1
		// unit upward.
		if(pFlyMode && !GameData.disableInput)
		{
			if(Input.GetKey(KeyCode.R))
				transform.position += Vector3.up * 0.05f;
			if(Input.GetKey(KeyCode.F))
				transform.position += Vector3.down * 0.05f;
			if(Input.GetKey(KeyCode.Space))
				transform.position += Vector3.up * 1;
		
			forward = new Vector3(pHorAxis, 0, pVertAxis);
		}
		else
			forward = new Vector3(pHorAxis, 0, pVertAxis);
		
		// Keeps the direction but squares a length capped at 1. A diagonal (1, 0, 1) becomes about
		// (0.707, 0, 0.707); an airborne (0.5, 0, 0) becomes (0.25, 0, 0).
		if(forward != Vector3.zero)
		{
			float length = forward.magnitude;
			forward /= length;
			length = Mathf.Min(1, length);
			length *= length;
			forward *= length;
		}
		
		// Only the player's yaw rotates the input, so looking up or down does not tilt movement.
		pController.inputMoveDirection = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0) * forward;

		if(pController.grounded)
		{
			if(!isInFirstPerson)
			{
				if(pVertAxis == 0 && pHorAxis == 0 && !pIsShooting)
					pBackToIdle = true;

				// Each direction clip needs its own sign combination with a 0.1 threshold, so at
				// most one of these crossfades matches in a frame.
				if(pVertAxis > 0.1f && pHorAxis == 0 && !pMelee && !throwingGrenade)
				{
					pBFGSmash = false;
					pAnim.CrossFade("Run" + BFG + Grenade, 0.1f);
				}
				
				if(pVertAxis < -0.1f && pHorAxis == 0)
				{
					pMelee = false;
					pBFGSmash = false;
					pAnim.CrossFade("RunBack" + BFG + Grenade, 0.1f);
				}
				
				if(pHorAxis > 0.1f && pVertAxis == 0)
				{
					pAnim.CrossFade("StrafeRight" + BFG + Grenade, 0.1f);
				}
				
				if(pHorAxis < -0.1f && pVertAxis == 0)
				{
					pAnim.CrossFade("StrafeLeft" + BFG + Grenade, 0.1f);
				}
				
				if(pHorAxis > 0.1f && pVertAxis > 0.1f)
				{
					pAnim.CrossFade("RunRight" + BFG + Grenade, 0.1f);
				}
				
				if(pHorAxis < -0.1f && pVertAxis > 0.1f)
				{
					pAnim.CrossFade("RunLeft" + BFG + Grenade, 0.1f);
				}
				
				if(pHorAxis < -0.1f && pVertAxis < -0.1f)
				{
					pAnim.CrossFade("RunLeftBack" + BFG + Grenade, 0.1f);
				}
				
				if(pHorAxis > 0.1f && pVertAxis < -0.1f)
				{
					pAnim.CrossFade("RunRightBack" + BFG + Grenade, 0.1f);
				}
				
				// Returns to idle when the player is still and nothing is firing, switching,
				// smashing or throwing. StopAllCoroutines ends any coroutine still running, such
				// as a shot waiting out its fire rate, and leaves its flags as they are.
				if(pVertAxis == 0 && pHorAxis == 0 && pBackToIdle && !Input.GetMouseButton(0) && !pMelee && !pIsChangingWeapon && pController.IsGrounded() && !pBFGSmash && !throwingGrenade)
				{
					StopAllCoroutines();
					pAnim.CrossFade("Idle" + Health + BFG + Grenade, 0.4f);
				}
				
			}
			else
			{
				// First person crossfades between idle and run on the same blocking conditions,
				// and only while not shooting.
				if(!pIsShooting && pVertAxis == 0 && pHorAxis == 0 && !pMelee && !pIsChangingWeapon && pBackToIdle && !Input.GetMouseButton(0) && pController.IsGrounded() && !pBFGSmash && !throwingGrenade)
				pAnimFPS.CrossFade("Idle" + BFG + Grenade, 0.3f);
				
				if(!pIsShooting)
				if(pVertAxis != 0 || pHorAxis != 0)
				if(!pMelee && !pIsChangingWeapon && pBackToIdle && !Input.GetMouseButton(0) && pController.IsGrounded() && !pBFGSmash && !throwingGrenade)
					pAnimFPS.CrossFade("Run" + BFG + Grenade, 0.3f);
			}
			
			GameObject tObjBelowMe = ObjectUnderPlayer();
			
			if(pVertAxis != 0 || pHorAxis != 0)
			{
				if(pController.IsGrounded() && !GameData.jetpackInUse && !pController.IsJumping())
				{
				
					// A ray from 1.8 units above the feet, 5 units down, against water and default
					// layers. Water shows the splash effect, except in level 4, where the fudge
					// effect is shown instead.
					Ray tWaterRay = new Ray(transform.position + new Vector3(0, 1.8f, 0), new Vector3(0, -1.0f, 0));
					RaycastHit tRayCastHit;
	
					if(Physics.Raycast(tWaterRay, out tRayCastHit, 5, (1 << GameData.waterLayer) | (1 << GameData.defaultLayer)))
					{
						if(tRayCastHit.collider.gameObject.layer == GameData.waterLayer)
						{
							tObjBelowMe = tRayCastHit.collider.gameObject;
							
							if(Data.level != 4)
							{
								foreach(ParticleSystem tParticle in pWaterEffect.GetComponentsInChildren<ParticleSystem>())
								{
							
									pWaterEffect.transform.position = tRayCastHit.point;
									pWaterEffect.transform.rotation = Quaternion.LookRotation(tRayCastHit.normal);

									tParticle.enableEmission = true;
								}
								
								foreach(ParticleSystem tParticle in pFudgeEffect.GetComponentsInChildren<ParticleSystem>())
									tParticle.enableEmission = false;
							}
							else
							{
							
								foreach(ParticleSystem tParticle in pFudgeEffect.GetComponentsInChildren<ParticleSystem>())
								{
									
									pFudgeEffect.transform.position = tRayCastHit.point;
							
									tParticle.enableEmission = true;
								}
								
								foreach(ParticleSystem tParticle in pWaterEffect.GetComponentsInChildren<ParticleSystem>())
									tParticle.enableEmission = false;
							}
						}
						else
						{

							foreach(ParticleSystem tParticle in pFudgeEffect.GetComponentsInChildren<ParticleSystem>())
								tParticle.enableEmission = false;
							
							foreach(ParticleSystem tParticle in pWaterEffect.GetComponentsInChildren<ParticleSystem>())
								tParticle.enableEmission = false;
						}
						
					}
					
					// Walking clears the idle-variation, shooting and back-to-idle flags.
					pIdleVariation = false;
					pIsShooting = false;
					pBackToIdle = false;
					
					//Footstep sounds

					pFootStepTimer -= Time.deltaTime;
					
						// The else pairs with the inner if, so nothing plays when no object is
						// under the player, yet the timer still resets. Water gives splash sounds
						// 1 to 4; anything else gives ground sounds 1 to 4.
						if(pFootStepTimer <= 0)
						{
						
							if(tObjBelowMe != null)
							if(tObjBelowMe.layer == GameData.waterLayer)
								Scripts.audioManager.PlaySFX("Footstep/footstepSplash" + Random.Range(1, 5), 0.5f);
							else
								Scripts.audioManager.PlaySFX("Footstep/footstepGround" + Random.Range(1, 5), 0.5f);
						
							pFootStepTimer = 0.35f;
						}
					
				}
			}
			
			// Standing still or holding Space allows the idle animations again.
			if((pVertAxis == 0 && pHorAxis == 0) || Input.GetKey(KeyCode.Space))
			pBackToIdle = true;
			
			// Water in level 4 does 10 damage every 0.5 s; the timer starts at 0.5, so the first
			// frame on it already hurts.
			if(tObjBelowMe != null && tObjBelowMe.layer == GameData.waterLayer && Data.level == 4)
			{
				pLavaHurtTimer += Time.deltaTime;
				
				if(pLavaHurtTimer >= 0.5f)
				{
					Damage(10);
					pLavaHurtTimer = 0;
				}
			}
			
			if(!GameData.HACKFixJumpAfterCamSkip)
			if(Input.GetButtonDown("Jump") || Input.GetKeyDown(KeyCode.X))
			{
				// A valid jump press plays one of three jump sounds and sets the lerp factor for
				// pMovementVector to 1.
				if(pController.grounded && !GameData.disableInput && !GameData.skipJump)
				{
				
				Scripts.audioManager.PlaySFX("Player/PlayerJump" + Random.Range(1, 4));
				
				pMovementVectorLerpTimer = 1.0f;
				}
			}
		}
	}

	/// <summary>
	/// Casts 1 unit down to measure the ground's slope. On slopes under 50 degrees a grounded
	/// player gets a -5 vertical velocity each frame, which keeps it pressed to the ground. A jump
	/// is allowed only on slopes under 30 degrees.
	/// </summary>
	protected void InputJump ()
	{
		Vector3 tNormal = Vector3.zero;
		Ray ray = new Ray(transform.position, new Vector3(0, -1, 0));
					  
		RaycastHit hit;
	
		if(Physics.Raycast(ray, out hit, 1))
			tNormal = hit.normal;

		
		float tSlopeAngle = Vector3.Angle(Vector3.up, tNormal);

		if(tSlopeAngle < 50 && pController.grounded)
		{
			pController.movement.velocity = new Vector3(0, -5, 0);
		}
		
		if(!GameData.HACKFixJumpAfterCamSkip)
		pController.inputJump = (Input.GetButtonDown("Jump") || Input.GetKeyDown(KeyCode.X)) && (tSlopeAngle < 30 && !GameData.disableInput) && !GameData.skipJump;
	}
	
	/// <summary>
	/// BFG ground smash. The hit lands 0.5 s before the attack clip ends, and pBFGSmash clears 0.3
	/// s after the hit. For example, a 1.5 s clip hits at 1.0 s and frees the player at 1.3 s.
	/// </summary>
	private IEnumerator BFGSmash ()
	{
		pBFGSmash = true;
		
		float tTimeForSmash = 0.5f;
		
		if(isInFirstPerson)
		{
			Scripts.audioManager.PlaySFX("Player/playerGrunt" + Random.Range(1, 3));
				
			pAnimFPS["Attack1BFG"].time = 0;
			pAnimFPS["Attack1BFG"].speed = 1.0f;
			pAnimFPS["Attack1BFG"].wrapMode = WrapMode.Once;
			pAnimFPS.Play("Attack1BFG");
			
			Scripts.audioManager.PlaySFX("Weapons/whoosh");
			
			yield return new WaitForSeconds(pAnimFPS["Attack1BFG"].length - tTimeForSmash);
			
			// Hits every Enemy collider within 18 units of a point 2 units ahead. The third-person
			// branch below also includes Buildings.
			Collider[] tColliderList = Physics.OverlapSphere(transform.position + transform.forward * 2, 18, (1 << LayerMask.NameToLayer("Enemy")));
			
			foreach(Collider tCollider in tColliderList)
			{
				// Each collider gets a Damage message with the BFG damage, a flesh impact sound,
				// five blood effects and a melee impact effect, each destroyed after its particle
				// duration.
				DamageInfo tDamageInfo = new DamageInfo("Body", Data.Shared["Weapons"].d["BFG"].d["Damage"].f, "BFG", transform.forward, transform.position + transform.forward);
				tCollider.SendMessageUpwards("Damage", tDamageInfo, SendMessageOptions.DontRequireReceiver);
				Scripts.audioManager.PlaySFX("Impacts/ImpactFlesh2", tCollider.gameObject);
				
				
				for(int i = 0; i < 5; i++)
				{
					GameObject tBloodEffect = Loader.LoadGameObject("Shared", "Effects/BloodHit1");
					tBloodEffect.transform.position = tCollider.transform.position;
					tBloodEffect.transform.rotation = Quaternion.LookRotation(-transform.right);
					tBloodEffect.transform.parent = tCollider.transform;
					
					Destroy(tBloodEffect, tBloodEffect.transform.GetChild(0).GetComponent<ParticleSystem>().duration);
				}
				GameObject tImpactEffect = Loader.LoadGameObject("Shared", "Effects/BulletImpacts/MeleeImpact");
				tImpactEffect.transform.position = tCollider.transform.position;
				tImpactEffect.transform.rotation = Quaternion.LookRotation(transform.position - tCollider.transform.position);
				tImpactEffect.transform.parent = tCollider.transform;
				
				Destroy(tImpactEffect, tImpactEffect.GetComponent<ParticleSystem>().duration);
			}
			
			GameObject tGroundImpactEffect = Loader.LoadGameObject("Shared", "Effects/BulletImpacts/BFGImpact");
			tGroundImpactEffect.transform.position = transform.position + transform.forward;
			
			// Shakes the camera and spawns the ground impact 1 unit ahead.
			Scripts.levelScript.AddCameraShake(transform.position, 0.5f);
			
			Destroy(tGroundImpactEffect, tGroundImpactEffect.GetComponent<ParticleSystem>().duration);
			
			Scripts.audioManager.PlaySFX("Weapons/smash");
			
			yield return new WaitForSeconds(tTimeForSmash - 0.2f);
			
			pBFGSmash = false;
		}
		else
		{
			// Third-person smash. It matches the first-person one except that it also hits the
			// Buildings layer and plays the grunt after the clip starts.
			pAnim["Attack1BFG"].time = 0;
			pAnim["Attack1BFG"].speed = 1.0f;
			pAnim["Attack1BFG"].wrapMode = WrapMode.Once;
			pAnim.Play("Attack1BFG");
			
			Scripts.audioManager.PlaySFX("Player/playerGrunt" + Random.Range(1, 3));
			Scripts.audioManager.PlaySFX("Weapons/whoosh");
			yield return new WaitForSeconds(pAnim["Attack1BFG"].length - tTimeForSmash);
			
			Collider[] tColliderList = Physics.OverlapSphere(transform.position + transform.forward * 2, 18, (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("Buildings")));
			
			foreach(Collider tCollider in tColliderList)
			{
				DamageInfo tDamageInfo = new DamageInfo("Body", Data.Shared["Weapons"].d["BFG"].d["Damage"].f, "BFG", transform.forward, transform.position + transform.forward);
				tCollider.SendMessageUpwards("Damage", tDamageInfo, SendMessageOptions.DontRequireReceiver);
				Scripts.audioManager.PlaySFX("Impacts/ImpactFlesh2", tCollider.gameObject);
				
				for(int i = 0; i < 5; i++)
				{
					GameObject tBloodEffect = Loader.LoadGameObject("Shared", "Effects/BloodHit1");
					tBloodEffect.transform.position = tCollider.transform.position;
					tBloodEffect.transform.rotation = Quaternion.LookRotation(-transform.right);
					tBloodEffect.transform.parent = tCollider.transform;
					
					Destroy(tBloodEffect, tBloodEffect.transform.GetChild(0).GetComponent<ParticleSystem>().duration);
				}
				GameObject tImpactEffect = Loader.LoadGameObject("Shared", "Effects/BulletImpacts/MeleeImpact");
				tImpactEffect.transform.position = tCollider.transform.position;
				tImpactEffect.transform.rotation = Quaternion.LookRotation(transform.position - tCollider.transform.position);
				tImpactEffect.transform.parent = tCollider.transform;
				
				Destroy(tImpactEffect, tImpactEffect.GetComponent<ParticleSystem>().duration);
			}
			
			GameObject tGroundImpactEffect = Loader.LoadGameObject("Shared", "Effects/BulletImpacts/BFGImpact");
			tGroundImpactEffect.transform.position = transform.position + transform.forward;
			
			Destroy(tGroundImpactEffect, tGroundImpactEffect.GetComponent<ParticleSystem>().duration);
			
			Scripts.levelScript.AddCameraShake(transform.position, 0.5f);
			
			Scripts.audioManager.PlaySFX("Weapons/smash");
			
			yield return new WaitForSeconds(tTimeForSmash - 0.2f);
		
			pBFGSmash = false;
		}
	}

	/// <summary>
	/// Handles, in this order, the BFG smash, the egg throw, the sniper scope, a field-of-view
	/// reset and normal firing. A smash or a throw returns early, so no shot can happen in the same
	/// frame.
	/// </summary>
	protected void InputFire ()
	{
		if(pMelee)
			return;

		pSmashTimer += Time.deltaTime;
		
		// A smash needs the fire key, the ground, BFG ammo and a full Firerate interval since the
		// last one. The ammo is spent before the coroutine starts.
		if(BFG == "BFG" && pSmashTimer >= Data.Shared["Weapons"].d["BFG"].d["Firerate"].f)
		{
			if(GameData.player.keyInput.actionKey > 0 || Input.GetKey(KeyCode.Z))
			{
				if(pController.grounded && GameData.player.ammoList["BFG"] > 0 && !pBFGSmash && !pMelee && !GameData.disableInput)
				{
					pBFGSmash = true;
					
					GameData.player.ammoList["BFG"]--;
					
					pSmashTimer = 0;
					StartCoroutine("BFGSmash");
					
					return;
				}
			}
		}
		
		// A throw needs the ground, at least 1 s since the last throw, eggs and the egg weapon;
		// holding Z counts as well as the grenade buttons.
		pGrenadeTimer += Time.deltaTime;
		
		if(pController.grounded && !throwingGrenade)
		{
			if(GameData.player.keyInput.actionKey > 0 || Input.GetKey(KeyCode.Z) || Input.GetButtonDown("Grenade") || Input.GetKeyDown(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.LeftControl))
			{
		
				if(pGrenadeTimer >= 1		
				   && GameData.player.ammoList["EasterEgg"] > 0
				   && Grenade == "Grenade"
				   && !pMelee && !GameData.disableInput)
				{
				Scripts.audioManager.PlaySFX("Player/playerGrunt" + Random.Range(1, 3));
	
					pGrenadeTimer = 0;
					
					GameData.player.ammoList["EasterEgg"]--;
				
					StartCoroutine("ThrowGrenade");
					
					return;
				}
					
			}
		}
		
		if(pCurrentWeapon == "Sniper" && !pIsChangingWeapon && !GameData.disableInput)		
		{
			if(!GameData.killCamMode)
			{
				// Pressing zoom notes whether the view was third person, then shows the scope
				// overlay.
				if(Input.GetMouseButtonDown(1) || Input.GetButtonDown("Zoom") || Input.GetKeyDown(KeyCode.E))
				{
					GameData.wasInThirdPerson = GetActiveCamera().name == "TPSCamera";
					
					Scripts.interfaceScript.Scope(true);
					
					pScopeActive = true;
					
					Scripts.audioManager.PlaySFX("Weapons/SniperScopeIn");
				}
				
				if(Input.GetMouseButtonUp(1) || Input.GetButtonUp("Zoom") || Input.GetKeyUp(KeyCode.E))
				{
					Scripts.interfaceScript.Scope(false);
					
					pScopeActive = false;
					
					Scripts.audioManager.PlaySFX("Weapons/SniperScopeOut");
				}
				
				
				// While zoom is held with the scope on, a third-person view switches to first
				// person, the field of view drops to 10, zoom sensitivity applies, and the rifle
				// and arms are hidden.
				if((Input.GetMouseButton(1) || Input.GetAxis("Zoom") > 0 || Input.GetKey(KeyCode.E)) && pScopeActive)
				{
					if(GameData.wasInThirdPerson)
					{	
						if(GetActiveCamera().name == "TPSCamera")
							GameObject.Find("Level" + Data.level).GetComponent<CameraModeSwitch>().SwitchToFPS();
					}
					GetActiveCamera().fov = 10;
					GameData.sniperZoomActive = true;
					GameData.sensitivity = Data.Shared["Camera"].d["ZoomSensitivity"].f;
					pCurrentWep.transform.Find("SniperRifle").renderer.enabled = false;
					GameObject.Find("Player_Prefab").transform.Find("FPSCamera/CandyArms_Prefab").renderer.enabled = false;
				}
				else
				{
					// Releasing zoom undoes all of that and returns to third person if that was
					// the view before.
					if(GameData.sniperZoomActive)
					{
						GameData.sniperZoomActive = false;
						pScopeActive = false;
						pCurrentWep.transform.Find("SniperRifle").renderer.enabled = true;
						GameObject.Find("Player_Prefab").transform.Find("FPSCamera/CandyArms_Prefab").renderer.enabled = true;
						GetActiveCamera().fov = Data.Shared["Camera"].d["FPS"].d["FoV"].f;
						
						if(GameData.wasInThirdPerson)
						{	
							if(GetActiveCamera().name != "TPSCamera")
								GameObject.Find("Level" + Data.level).GetComponent<CameraModeSwitch>().SwitchToTPS();
						}
						
						GameData.sensitivity = Data.Shared["Camera"].d["Sensitivity"].f;
					}
				}
			}
				
		}
		else
		{
			// Any weapon but the sniper clears the scope state and resets the field of view for
			// the current view mode.
			pScopeActive = false;
			GameData.sniperZoomActive = false;
			GetActiveCamera().fov = Data.Shared["Camera"].d[isInFirstPerson ? "FPS" : "Default"].d["FoV"].f;
		}
		
		// Resets the field of view each frame unless scoped or the middle button is held; Update's
		// aim zoom may override it later in the frame.
		if(!pScopeActive && !Input.GetMouseButton(2))
			GetActiveCamera().fov = Data.Shared["Camera"].d[isInFirstPerson ? "FPS" : "Default"].d["FoV"].f;
		
		// With no zoom input at all, the scope overlay is hidden and an active sniper zoom is
		// undone.
		if(!Input.GetMouseButton(1) && Input.GetAxis("Zoom") == 0 && !GameData.killCamMode && !Input.GetKey(KeyCode.E))
		{
			Scripts.interfaceScript.Scope(false);
				
			pScopeActive = false;
			
			if(GameData.sniperZoomActive)
			{
				GameData.sniperZoomActive = false;
				
				pCurrentWep.transform.Find("SniperRifle").renderer.enabled = true;
				GameObject.Find("Player_Prefab").transform.Find("FPSCamera/CandyArms_Prefab").renderer.enabled = true;
				GetActiveCamera().fov = Data.Shared["Camera"].d["FPS"].d["FoV"].f;
				
				if(GameData.wasInThirdPerson)
				{	
					if(GetActiveCamera().name != "TPSCamera")
						GameObject.Find("Level" + Data.level).GetComponent<CameraModeSwitch>().SwitchToTPS();
				}
				
				GameData.sensitivity = Data.Shared["Camera"].d["Sensitivity"].f;
			}
		}
		
		if(GameData.player.keyInput.actionKey > 0 || Input.GetKey(KeyCode.Z))
		{
			// Normal firing needs a locked cursor, no switch in progress and a weapon that is
			// neither the BFG nor eggs.
			if(Screen.lockCursor && !pIsChangingWeapon && BFG == string.Empty && Grenade == string.Empty && pCurrentWeapon != "EasterEgg" && !GameData.disableInput)
			{
				Ray tCameraRayCast = GetActiveCamera().ScreenPointToRay (new Vector3 (Screen.width * 0.5f,Screen.height * 0.5f,0.0f));
				RaycastHit tHit;
				
				Vector3 tAimpoint = Vector3.zero;
				
				// Aims through the screen centre up to 1000 units, ignoring the Player, Trigger
				// and InvisibleWall layers.
				if(Physics.Raycast(tCameraRayCast, out tHit, 1000, ~(1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Trigger") | 1 << LayerMask.NameToLayer("InvisibleWall"))))
				{
					tAimpoint = tHit.point;
					
					// A hit closer than about 1.41 units (squared distance 2) to the muzzle is
					// replaced by a point 1000 units along the camera's view, which keeps shots
					// from aiming back into nearby geometry.
					if((tAimpoint - pCurrentWep.transform.Find("BulletSpawnDummy").position).sqrMagnitude < 2.0f)
					tAimpoint = GetActiveCamera().transform.position + GetActiveCamera().transform.forward * 1000;
					
					if(!isInFirstPerson)
					{
						// In third person, a hit nearer than the camera-to-player distance lies
						// between the camera and the player, so it is replaced by the far point
						// too.
						float tCameraSqrDistance = (GetActiveCamera().transform.position - transform.position).sqrMagnitude;
					
						if(tHit.distance * tHit.distance < tCameraSqrDistance)
							tAimpoint = GetActiveCamera().transform.position + GetActiveCamera().transform.forward * 1000;
					}
				}
				else
				{
					tAimpoint = GetActiveCamera().transform.position + GetActiveCamera().transform.forward * 1000;
				}
				
				// The third-person shoot animation plays only when Fire returns true and the
				// player is standing still.
				if(!isInFirstPerson)
				{
					if(pCurrentWep.GetComponent<WeaponScript>().Fire(tAimpoint) && pVertAxis == 0 && pHorAxis == 0)
				    	StartCoroutine ("ShootTPSAnim");
				}
				else if(pCurrentWep.GetComponent<WeaponScript>().Fire(tAimpoint))
					StartCoroutine ("ShootFPSAnim");
			}
		}
	}
	
	/// <summary>
	/// Leaves the sniper zoom without checking whether it was active: the scope is hidden, the
	/// rifle and arms are shown, the first-person field of view and normal sensitivity come back,
	/// and a third-person view is restored if the zoom began in one.
	/// </summary>
	public override void DisableScope()
	{
		Scripts.interfaceScript.Scope(false);
		
		pScopeActive = false;
		
		
			GameData.sniperZoomActive = false;
			
			pCurrentWep.transform.Find("SniperRifle").renderer.enabled = true;
			GameObject.Find("Player_Prefab").transform.Find("FPSCamera/CandyArms_Prefab").renderer.enabled = true;
			GetActiveCamera().fov = Data.Shared["Camera"].d["FPS"].d["FoV"].f;
			
			if(GameData.wasInThirdPerson)
			{	
				if(GetActiveCamera().name != "TPSCamera")
					GameObject.Find("Level" + Data.level).GetComponent<CameraModeSwitch>().SwitchToTPS();
			}
			
			GameData.sensitivity = Data.Shared["Camera"].d["Sensitivity"].f;
	}
	
	/// <summary>
	/// Plays the throw clip and releases the egg 0.7 s before the third-person clip ends, or 0.4 s
	/// before the first-person clip ends.
	/// </summary>
	private IEnumerator ThrowGrenade ()
	{
		throwingGrenade = true;
		
		Scripts.audioManager.PlaySFX("Weapons/whoosh");
		
		if(!isInFirstPerson)
		{
			pAnim.CrossFade("Throw" + BFG + Grenade, 0.1f);
			yield return new WaitForSeconds(pAnim["Throw" + BFG + Grenade].length - 0.7f);
		}
		if(isInFirstPerson)
		{
			pAnimFPS.CrossFade("Throw" + BFG + Grenade, 0.1f);
			yield return new WaitForSeconds(pAnimFPS["Throw" + BFG + Grenade].length - 0.4f);
		}
		
		GameObject tGrenadeObject = Loader.LoadGameObject("Shared", "Weapons/EasterEgg_Prefab");
		
		tGrenadeObject.layer = LayerMask.NameToLayer("Bullet");
		// The egg starts 1 unit ahead of the player and 1.5 units up, with mass 0.01 and a random
		// spin.
		tGrenadeObject.transform.position = transform.position + transform.forward + new Vector3(0, 1.5f, 0);
		
		tGrenadeObject.AddComponent<Rigidbody>().mass = 0.01f;
		tGrenadeObject.rigidbody.angularVelocity = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
		
		// Pushes with force 20 along the camera's view, pitched 15 degrees upward by the -15 X
		// rotation.
		Quaternion tRot = Quaternion.LookRotation(GameData.player.playerScript.GetActiveCamera().transform.forward);
        tRot *= Quaternion.Euler(-15, 0, 0);
		tGrenadeObject.rigidbody.AddForce(tRot * Vector3.forward * 20);
		
		tGrenadeObject.AddComponent<GrenadeScript>();
		
		Material tEggMaterial = Loader.LoadMaterial("Shared", "Weapons/EasterEgg_Material");
		// Gives the egg material a random texture from 1 to 4.
		tEggMaterial.SetTexture("_MainTex", Loader.LoadTexture("Shared", "Weapons/EasterEgg" + Random.Range(1, 5) + "_Texture"));
		
		// throwingGrenade clears 0.3 s after the release.
		yield return new WaitForSeconds(0.3f);
		throwingGrenade = false;
	}
	
	/// <summary>
	/// Cycles slots with the CycleUp and CycleDown buttons or the scroll wheel. Slots 5 (BFG) and 6
	/// (eggs) are skipped when not owned or empty. Cycling is ignored while scoped, zooming or with
	/// input disabled.
	/// </summary>
	public void InputCycleWeapon ()
	{
		if(pScopeActive || pAimZoomTimer > 0 || GameData.disableInput)
			return;
		
		if(Input.GetButtonDown("CycleUp") || Input.GetAxis("Mouse ScrollWheel") > 0)
		{
			// Up traces: from 4 with BFG ammo the result is slot 5. From 4 without it, the id
			// jumps to 5 and then the egg check runs. From 5 without eggs, the id becomes 6 and
			// wraps to 0, giving slot 1.
			if(pCurrentWeaponID + 1 == 5)
			{
				if(GameData.player.obtainedWeapons.Contains("BFG") && GameData.player.ammoList["BFG"] > 0)
					BFG = "BFG";
				else
				{
					BFG = string.Empty;
					pCurrentWeaponID = 5;
				}	
			}
			
			if(pCurrentWeaponID + 1 == 6)
			{
				if(GameData.player.obtainedWeapons.Contains("EasterEgg") && GameData.player.ammoList["EasterEgg"] > 0)
					Grenade = "Grenade";
				else
				{
					Grenade = string.Empty;
					pCurrentWeaponID = 6;
				}
			}
			
			if(pCurrentWeaponID == 6)
				pCurrentWeaponID = 0;
			
			pCurrentWeaponID = Mathf.Clamp(pCurrentWeaponID, 0, 7);
			
			StartCoroutine("SwitchWeapon");
			
			SetWeapon(pCurrentWeaponID + 1);
		}
		else
		if(Input.GetButtonDown("CycleDown") || Input.GetAxis("Mouse ScrollWheel") < 0)
		{
			// Down traces: from 1 with eggs the id becomes 7, giving slot 6. With only the BFG it
			// becomes 6, giving slot 5. With neither, slot 0 results, which the switch step in
			// Update wraps to 6. From 6 without BFG ammo the result is slot 4.
			if(pCurrentWeaponID - 1 == 6)
			{
				if(GameData.player.obtainedWeapons.Contains("EasterEgg") && GameData.player.ammoList["EasterEgg"] > 0)
					Grenade = "Grenade";
				else
				{
					Grenade = string.Empty;
					pCurrentWeaponID = 6;
				}	
			}
			
			if(pCurrentWeaponID - 1 == 5)
			{
				if(GameData.player.obtainedWeapons.Contains("BFG") && GameData.player.ammoList["BFG"] > 0)
					BFG = "BFG";
				else
				{
					BFG = string.Empty;
					pCurrentWeaponID = 5;
				}	
			}
			
			if(pCurrentWeaponID == 1)
			{	
				if(GameData.player.obtainedWeapons.Contains("EasterEgg") && GameData.player.ammoList["EasterEgg"] > 0)
				{
					pCurrentWeaponID = 7;
					
					Grenade = "Grenade";
					BFG = string.Empty;
				}
				else if(GameData.player.obtainedWeapons.Contains("BFG") && GameData.player.ammoList["BFG"] > 0)
				{
					pCurrentWeaponID = 6;
					
					BFG = "BFG";
					Grenade = string.Empty;
				}
			}
			
			pCurrentWeaponID = Mathf.Clamp(pCurrentWeaponID, 0, 7);
			
			StartCoroutine("SwitchWeapon");
			
			// SwitchWeapon is started as a coroutine by name, but it is a plain method, so this
			// call and the one in the CycleUp branch run it at once, before SetWeapon.
			SetWeapon(pCurrentWeaponID - 1);

		}
		else
		pCurrentWeaponID = Mathf.Clamp(pCurrentWeaponID, 0, 7);
	}
	
	/// <summary>
	/// The clip plays at speed 2.5 and the wait is 0.4 times its length, which equals the length
	/// divided by 2.5, so pMelee clears when the faster clip ends. For example, a 1 s clip clears
	/// after 0.4 s.
	/// </summary>
	private IEnumerator MeleeAttack ()
	{
		pMelee = true;
		
		if(isInFirstPerson)
		{
			pAnimFPS["Melee" + BFG + Grenade].time = 0;
			pAnimFPS["Melee" + BFG + Grenade].speed = 2.5f;
			pAnimFPS["Melee" + BFG + Grenade].wrapMode = WrapMode.Once;
			pAnimFPS.Play("Melee" + BFG + Grenade);
			
			yield return new WaitForSeconds(pAnimFPS["Melee" + BFG + Grenade].length * 0.4f);
			pMelee = false;
		}
		else
		{
			pAnim["Melee" + BFG + Grenade].time = 0;
			pAnim["Melee" + BFG + Grenade].speed = 2.5f;
			pAnim["Melee" + BFG + Grenade].wrapMode = WrapMode.Once;
			pAnim.Play("Melee" + BFG + Grenade);
			
			yield return new WaitForSeconds(pAnim["Melee" + BFG + Grenade].length * 0.4f);
			pMelee = false;
		}
		pMelee = false;
	}
	
	/// <summary>
	/// Melee on shift, the middle button or keypad 0. It is blocked while meleeing, smashing,
	/// zoomed, airborne or throwing. Damage is applied at once when the key is pressed, not at a
	/// point in the clip.
	/// </summary>
	protected void InputMelee ()
	{
		//Melee (shift)
		if(GameData.player.keyInput.shiftKeyDown || Input.GetMouseButtonDown(2) || Input.GetKeyDown(KeyCode.Keypad0))
			
			if(!pMelee && !pBFGSmash && !GameData.sniperZoomActive && pController.grounded && !throwingGrenade && !GameData.disableInput)
			{
			
				Scripts.audioManager.PlaySFX("Player/playerGrunt" + Random.Range(1, 3));
				// Starting melee stops all coroutines, including an ongoing shoot, whose flags then
				// stay as they were. A smash or a throw blocks melee until it ends.
				StopAllCoroutines();
				StartCoroutine("MeleeAttack");
				
				// Hits Enemy and Buildings colliders within 1 unit of a point 1 unit ahead and 1.5
				// units up. Colliders with "Head" in their name are skipped, so heads take no
				// melee damage.
				Collider[] tColliderList = Physics.OverlapSphere(transform.position + transform.forward + Vector3.up * 1.5f, 1, (1 << LayerMask.NameToLayer("Enemy")) | (1 << LayerMask.NameToLayer("Buildings")));
			
				foreach(Collider tCollider in tColliderList)
				{
					
					if(tCollider.name.Contains("Head"))
						continue;
					
					Scripts.audioManager.PlaySFX("Player/PlayerMeleeImpact");
				
					DamageInfo tDamageInfo = new DamageInfo("Body", Data.Shared["Weapons"].d["Melee"].d["Damage"].f, "Melee", transform.forward, transform.position + transform.forward);
					tCollider.SendMessageUpwards("Damage", tDamageInfo, SendMessageOptions.DontRequireReceiver);
						
					Scripts.audioManager.PlaySFX("Impacts/ImpactFlesh2", tCollider.gameObject);
					
					for(int i = 0; i < 5; i++)
					{
						GameObject tBloodEffect = Loader.LoadGameObject("Shared", "Effects/BloodHit1");
						tBloodEffect.transform.position = tCollider.transform.position;
						tBloodEffect.transform.rotation = Quaternion.LookRotation(-transform.right);
						tBloodEffect.transform.parent = tCollider.transform;
						
						Destroy(tBloodEffect, tBloodEffect.transform.GetChild(0).GetComponent<ParticleSystem>().duration);
					}
					GameObject tImpactEffect = Loader.LoadGameObject("Shared", "Effects/BulletImpacts/MeleeImpact");
					tImpactEffect.transform.position = tCollider.transform.position;
					tImpactEffect.transform.parent = tCollider.transform;
					tImpactEffect.transform.LookAt(transform);
					Destroy(tImpactEffect, tImpactEffect.GetComponent<ParticleSystem>().duration);
				}
			}
	}
	
	//Update which gun is being used
	protected void InputSetWeapon ()
	{
		// Number keys 1 to 6 select a slot only when it is not current and is owned; slot 6 also
		// needs eggs. Selection is blocked while paused, zoomed or aiming.
		if(Data.pause || GameData.sniperZoomActive || GameData.disableInput)
			return;
		
		if(pScopeActive || pAimZoomTimer > 0)
			return;
		
		//Set weapon to SMG number one
		if(Input.GetKeyDown("1") || Input.GetKeyDown(KeyCode.Keypad1))
		{
			if(pCurrentWeaponID != 1 && GameData.player.obtainedWeapons.Contains("SubMachineGun"))
			{
				BFG = string.Empty;
				Grenade = string.Empty;
				
				SetWeapon(1);
				SwitchWeapon();
			}
		}
		
		if(Input.GetKeyDown("2") || Input.GetKeyDown(KeyCode.Keypad2))
		{
			if(pCurrentWeaponID != 2 && GameData.player.obtainedWeapons.Contains("Shotgun"))
			{
				BFG = string.Empty;
				Grenade = string.Empty;
				
				SetWeapon(2);
				SwitchWeapon();
				
			}
		}
		
		if(Input.GetKeyDown("3") || Input.GetKeyDown(KeyCode.Keypad3))
		{
			if(pCurrentWeaponID != 3 && GameData.player.obtainedWeapons.Contains("RocketLauncher"))
			{
				BFG = string.Empty;
				Grenade = string.Empty;
				
				SetWeapon(3);
				SwitchWeapon();
			}
		}
		
		if(Input.GetKeyDown("4") || Input.GetKeyDown(KeyCode.Keypad4))
		{
			if(pCurrentWeaponID != 4 && GameData.player.obtainedWeapons.Contains("Sniper"))
			{
				BFG = string.Empty;
				Grenade = string.Empty;
				
				SetWeapon(4);
				SwitchWeapon();
			}
		}
		
		if(Input.GetKeyDown("5") || Input.GetKeyDown(KeyCode.Keypad5))
		{
			if(pCurrentWeaponID != 5 && GameData.player.obtainedWeapons.Contains("BFG"))
			{
				BFG = "BFG";
				Grenade = string.Empty;
				
				SetWeapon(5);
				SwitchWeapon();
			}
		}
		
		if(Input.GetKeyDown("6") || Input.GetKeyDown(KeyCode.Keypad6))
		{
			if(pCurrentWeaponID != 6 && GameData.player.obtainedWeapons.Contains("EasterEgg") && GameData.player.ammoList["EasterEgg"] > 0)
			{
				BFG = string.Empty;
				Grenade = "Grenade";
				
				SetWeapon(6);

				SwitchWeapon();
			}
		}
	}
	
	/// <summary>
	/// Starts the switch animation and marks the switch in progress; Update later swaps the weapon
	/// object. The first-person clip name uses only the BFG suffix, and the third-person clip plays
	/// only when no movement key is pressed.
	/// </summary>
	public void SwitchWeapon ()
	{	
		if(pIsChangingWeapon)
			return;
		
		pIsChangingWeapon = true;
		
		pNotSwitchedYet = true;

		if(pCurrentWeaponID  == 6 && GameData.player.ammoList["EasterEgg"] == 0 && GameData.player.obtainedWeapons.Contains("EasterEgg"))
			pCurrentWeaponID = 1;
		
		pAnimFPS["SwitchWeapon" + BFG].speed = 2.5f;
		pAnimFPS["SwitchWeapon" + BFG].time = 0;
		pAnimFPS["SwitchWeapon" + BFG].wrapMode = WrapMode.Once;
		pAnimFPS.Play("SwitchWeapon" + BFG);
		
		// These suffixes come from pCurrentWeapon, the weapon being put away.
		if(pCurrentWeapon == "BFG")
		{
			BFG = "BFG";
			Grenade = string.Empty;
		}
		else if(pCurrentWeapon == "EasterEgg")
		{
			BFG = string.Empty;
			Grenade = "Grenade";
		}
		
		if(GameData.player.keyInput.leftRightKey == 0 && GameData.player.keyInput.updownKey == 0)
		{
			pAnim["SwitchWeapon" + BFG + Grenade].speed = 2.5f;
			pAnim["SwitchWeapon" + BFG + Grenade].time = 0;
			pAnim["SwitchWeapon" + BFG + Grenade].wrapMode = WrapMode.Once;
			pAnim.Play("SwitchWeapon" + BFG + Grenade);
		}
	}
	/// <summary>
	/// Records the new slot without touching objects, ignoring a repeat of the current slot. The
	/// egg slot is never stored as the previous weapon.
	/// </summary>
	public void SetWeapon (int id)
	{
		
		if(id == pCurrentWeaponID)
			return;

		GameData.player.currentWeaponId = id;
		
		if(pCurrentWeaponID != 6)
		pPreviousWeapon = pCurrentWeaponID;
		
		pCurrentWeaponID = id;
	}
	
	/// <summary>
	/// Swaps the weapon immediately with no animation. It destroys existing weapon particles and
	/// activates the new object only if its gun name is owned; otherwise the id still changes.
	/// </summary>
	public void SetWeaponNormal (int id)
	{
		if(id == pCurrentWeaponID)
			return;

		GameData.player.currentWeaponId = id;
		
		pPreviousWeapon = pCurrentWeaponID;
		
		pCurrentWeaponID = id;
			
		foreach(GameObject tWeaponParticles in GameData.player.WeaponParticleSystems)
			Destroy(tWeaponParticles);
	
		bool tContainsGun = false;
		foreach(string tName in GameData.player.obtainedWeapons)
			if(GameData.player.TPSWeapons[id - 1] != null)
			if(GameData.player.TPSWeapons[id - 1].GetComponent<WeaponScript>().pGunName == tName)
			{
				tContainsGun = true;
				break;
			}
		
		if(!tContainsGun)
			return;
		
		Scripts.audioManager.PlaySFX("Misc/changeGun");
		
		DisableAllTPSWeapons();
		
		GameData.player.TPSWeapons[id - 1].SetActive(true);
		
		pCurrentWep = GameData.player.TPSWeapons[id - 1];
	}
	
	/// <summary>
	/// Hides every weapon object so that only the one activated next is visible.
	/// </summary>
	private void DisableAllTPSWeapons ()
	{
		foreach(GameObject tWeapon in GameData.player.TPSWeapons)
			tWeapon.SetActive(false);
	}

	/// <summary>
	/// Ignored when dead, in god mode or invulnerable. It plays a pain sound from 1 to 6 and a hit
	/// clip from 1 to 3 unless meleeing or smashing. Because later calls return early, PlayerDied
	/// runs only on the hit that takes health to zero or below.
	/// </summary>
	public override void Damage (float damage)
	{
		if(health <= 0 || pGodMode || GameData.playerInvulnerable)
			return;
		
		Scripts.audioManager.PlaySFX("Player/playerPain" + Random.Range(1, 7));
		
		if(!pMelee && !pBFGSmash)
			if(!isInFirstPerson)
				pAnim.Play("Hit" + Random.Range(1, 4) + BFG + Grenade);
			else
				pAnimFPS.Play("Hit" + Random.Range(1, 4) + BFG + Grenade);
		
		health -= damage;
		
		Scripts.interfaceScript.Blood();
		
		if(health <= 0)
			Scripts.levelScript.PlayerDied();
	}
	
	/// <summary>
	/// Moves the player and turns the third-person camera, not the player body, to the given yaw.
	/// </summary>
	public override void SetToPositionAndAngle (Vector3 aPosition, float anAngle)
	{
		transform.position = aPosition;
		
		GameObject.Find("TPSCamera").GetComponent<CameraScript>().SetRotation(Quaternion.Euler(0, anAngle, 0));
	}
	
	public override void LockCharacter()
	{
		pController.locked = true;
	}
	
	public override void UnlockCharacter()
	{
		pController.locked = false;
	}
	
	/// <summary>
	/// Applies a pickup by name; names not listed are ignored.
	/// </summary>
	public override void PickUp (string aPickUpName)
	{
		switch (aPickUpName)
		{			
			case "Ammo":
				Scripts.interfaceScript.PickUp("Ammo");
			
				// Ammo refills every weapon except the eggs, both on the weapon script and in the
				// shared list.
				foreach(GameObject tWeapon in GameData.player.TPSWeapons)
					if(tWeapon.GetComponent<WeaponScript>().pGunName != "EasterEgg")
				{
					tWeapon.GetComponent<WeaponScript>().pAmmo = Data.Shared["Weapons"].d[tWeapon.GetComponent<WeaponScript>().pGunName].d["Ammo"].i;
					GameData.player.ammoList[tWeapon.GetComponent<WeaponScript>().pGunName] = Data.Shared["Weapons"].d[tWeapon.GetComponent<WeaponScript>().pGunName].d["Ammo"].i;
				}
				
				break;
			
			case "Shotgun":
				// Weapon pickups add the weapon to obtainedWeapons and start a switch to it; the
				// BFG also sets its suffix first.
				GameData.player.obtainedWeapons.Add("Shotgun");
				SwitchWeapon();
				SetWeapon(2);
				break;
			
			case "SniperRifle":
				GameData.player.obtainedWeapons.Add("Sniper");
				SwitchWeapon();
				SetWeapon(4);
				break;
			
			case "BFG":
				GameData.player.obtainedWeapons.Add("BFG");
				BFG = "BFG";
				Grenade = string.Empty;
				SetWeapon(5);
				SwitchWeapon();
				break;
				
			case "Grenades":
				if(!GameData.player.obtainedWeapons.Contains("EasterEgg"))
					GameData.player.obtainedWeapons.Add("EasterEgg");
				// Eggs refill to the data value, and the player switches to them at once unless
				// already holding them or in a switch. The first pickup also shows a message.
				GameData.player.ammoList["EasterEgg"] = Data.Shared["Weapons"].d["EasterEgg"].d["Ammo"].i;
				
				if(pCurrentWeaponID != 6 && !pIsChangingWeapon)
				{
					SetWeaponNormal(6);
				
					Material tEggMaterial = Loader.LoadMaterial("Shared", "Weapons/EasterEgg_Material");
					tEggMaterial.SetTexture("_MainTex", Loader.LoadTexture("Shared", "Weapons/EasterEgg" + Random.Range(1, 5) + "_Texture"));
				}
				Grenade = "Grenade";
				BFG = string.Empty;
				
				pAnim.Play("Idle" + Health + "Grenade");
				pAnimFPS.Play("IdleGrenade");
				
				if(!GameData.alreadyObtainedEggs)
				{
					GameData.alreadyObtainedEggs = true;
					Scripts.interfaceScript.Message("MessageEasterEggsText");
				}
				break;
				
			case "Health":
				// Restores health to 100.
				health = 100;
				break;
			
			case "CupCake":
				GameData.player.score += 1000;
				break;
			
			case "GodMode":
				pGodMode = !pGodMode;
				break;
			
			case "FlyMode":
				pFlyMode = !pFlyMode;
				
				// Turning fly mode on lifts the player 1 unit.
				if(pFlyMode)
					transform.position += Vector3.up;
				break;
			
			case "Jetpack":
				// Sets both flags; Update attaches the jetpack model on its next frame.
				pHasJetpack = true;
				GameData.jetpack = true;
				break;
		}
	}
	
	public override bool IsDead ()
	{
		if(health <= 0)
			return true;
		return false;
	}
	
	/// <summary>
	/// Health is zeroed and the level notified first. Update's state machine then calls Die, which
	/// sees pIsFallingToDeath set.
	/// </summary>
	public override void FallToDeath ()
	{
		health = 0;
		Scripts.levelScript.PlayerDied();
		pIsFallingToDeath = true;
	}
	
	/// <summary>
	/// Picks the first-person camera child or the scene's TPSCamera according to isInFirstPerson.
	/// </summary>
	public override Camera GetActiveCamera ()
	{
		if(isInFirstPerson)
			return GenericFunctionsScript.FindChild(gameObject, "FPSCamera").camera;
		else
			return GameObject.Find("TPSCamera").camera;
	}
	
	/// <summary>
	/// Casts through the screen centre up to 1000 units against the enemy, default and buildings
	/// layers, and reports whether the first hit is tagged Hittable.
	/// </summary>
	public override bool EnemyUnderCursor ()
	{
		Ray tCameraRayCast = GetActiveCamera().ScreenPointToRay (new Vector3 (Screen.width * 0.5f,Screen.height * 0.5f,0.0f));
        RaycastHit tHit;
		
		if(Physics.Raycast(tCameraRayCast, out tHit, 1000, pRayCastEnemies))
			if(tHit.collider.gameObject.CompareTag("Hittable"))
				return true;

		return false;
	}
	
	/// <summary>
	/// Same ray as EnemyUnderCursor; true when the first hit's name contains "CupCake".
	/// </summary>
	public override bool CupCakeUnderCursor ()
	{
		Ray tCameraRayCast = GetActiveCamera().ScreenPointToRay (new Vector3 (Screen.width * 0.5f,Screen.height * 0.5f,0.0f));
        RaycastHit tHit;
		
		if(Physics.Raycast(tCameraRayCast, out tHit, 1000, pRayCastEnemies))
		{
			if(tHit.collider.gameObject.name.Contains("CupCake"))
				return true;
			else
				return false;
		}
		else
			return false;
	}
	
	public override EnemyScript CheckSniperRifleKillCam ()
	{
		Ray tCameraRayCast = GetActiveCamera().ScreenPointToRay (new Vector3 (Screen.width * 0.5f,Screen.height * 0.5f,0.0f));
        RaycastHit tHit;
		
		// A collider without a parent (a building or the ground at the root) is no enemy.
		if(Physics.Raycast(tCameraRayCast, out tHit, 1000, pRayCastEnemies) && tHit.collider.transform.parent != null)
		{
			// Only head hits return the enemy for the kill cam.
			EnemyScript tEnemyScript = tHit.collider.transform.parent.gameObject.GetComponent<EnemyScript>();
			
			if(tEnemyScript != null)
			{
				if(tHit.collider.name.Contains("Head"))
				{
					return tEnemyScript;
				}
				else return null;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Casts from 1.8 units above the feet straight down for 5 units, skipping the player layer, so
	/// it finds objects up to about 3.2 units below the feet.
	/// </summary>
	public GameObject ObjectUnderPlayer()
	{
		Ray tPlayerCast = new Ray(transform.position + new Vector3(0, 1.8f, 0), new Vector3(0, -1.0f, 0));
		RaycastHit tRayCastHit;
		
		if(Physics.Raycast(tPlayerCast, out tRayCastHit,5, ~(1 << GameData.playerLayer)))
			return tRayCastHit.collider.gameObject;
		
		return null;
	}
	
	void OnTriggerEnter (Collider aCollider)
	{
		// Passes every trigger the player enters to the level script.
		Scripts.levelScript.PlayerEnteredTrigger(aCollider);
	}
	
	/// <summary>
	/// Rebuilds TPSWeapons with six weapons on the model's right hand. Each uses position and
	/// rotation offsets from data and gets a WeaponScript with its gun name. The order added gives
	/// slots 1 to 6: SubMachineGun, Shotgun, RocketLauncher, Sniper, BFG, EasterEgg.
	/// </summary>
	public void SpawnWeapons ()
	{
		GameData.player.TPSWeapons.Clear();
		
		GameObject tSMG = Loader.LoadGameObject("Shared", "Weapons/SubMachineGun_Prefab");
		tSMG.layer = LayerMask.NameToLayer("Weapon");
		tSMG.name = "SubMachineGun";
		tSMG.transform.parent = GenericFunctionsScript.Search(transform.Find("TPSPlayer"), "PlayerBip R Hand");
		tSMG.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["SubMachineGun"].d["PositionOffsetTP"].l);
		tSMG.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["SubMachineGun"].d["RotationOffsetTP"].l));
		
		GameObject tShotgun = Loader.LoadGameObject("Shared", "Weapons/Shotgun_Prefab");
		tShotgun.name = "Shotgun";
		tShotgun.layer = LayerMask.NameToLayer("Weapon");
		tShotgun.transform.parent = GenericFunctionsScript.Search(transform.Find("TPSPlayer"), "PlayerBip R Hand");
		tShotgun.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["Shotgun"].d["PositionOffsetTP"].l);
		tShotgun.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["Shotgun"].d["RotationOffsetTP"].l));
		
		GameObject tRocket = Loader.LoadGameObject("Shared", "Weapons/RocketLauncher_Prefab");
		tRocket.name = "RocketLauncher";
		tRocket.layer = LayerMask.NameToLayer("Weapon");
		tRocket.transform.parent = GenericFunctionsScript.Search(transform.Find("TPSPlayer"), "PlayerBip R Hand");
		tRocket.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["RocketLauncher"].d["PositionOffsetTP"].l);
		tRocket.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["RocketLauncher"].d["RotationOffsetTP"].l));
		
		GameObject tSniper = Loader.LoadGameObject("Shared", "Weapons/Sniper_Prefab");
		tSniper.name = "Sniper";
		tSniper.layer = LayerMask.NameToLayer("Weapon");
		tSniper.transform.parent = GenericFunctionsScript.Search(transform.Find("TPSPlayer"), "PlayerBip R Hand");
		tSniper.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["Sniper"].d["PositionOffsetTP"].l);
		tSniper.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["Sniper"].d["RotationOffsetTP"].l));
		
		GameObject tBFG = Loader.LoadGameObject("Shared", "Weapons/BFG_Prefab");
		tBFG.name = "BFG";
		tBFG.layer = LayerMask.NameToLayer("Weapon");
		tBFG.transform.parent = GenericFunctionsScript.Search(transform.Find("TPSPlayer"), "PlayerBip R Hand");
		tBFG.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["BFG"].d["PositionOffsetTP"].l);
		tBFG.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["BFG"].d["RotationOffsetTP"].l));
		
		// The egg object is named "Grenade", but its gun name, used for ammo and ownership checks,
		// is "EasterEgg".
		GameObject tGrenade = Loader.LoadGameObject("Shared", "Weapons/EasterEgg_Prefab");
		tGrenade.name = "Grenade";
		tGrenade.layer = LayerMask.NameToLayer("Weapon");
		tGrenade.transform.parent = GenericFunctionsScript.Search(transform.Find("TPSPlayer"), "PlayerBip R Hand");
		tGrenade.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["EasterEgg"].d["PositionOffsetTP"].l);
		tGrenade.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["EasterEgg"].d["RotationOffsetTP"].l));
		
		WeaponScript tSMGWeaponScript = tSMG.AddComponent<WeaponScript>();
		tSMGWeaponScript.pGunName = "SubMachineGun";
		
		WeaponScript tShotgunWeaponScript = tShotgun.AddComponent<WeaponScript>();
		tShotgunWeaponScript.pGunName = "Shotgun";
		
		WeaponScript tRocketLauncherWeaponScript = tRocket.AddComponent<WeaponScript>();
		tRocketLauncherWeaponScript.pGunName = "RocketLauncher";
		
		WeaponScript tSniperWeaponScript = tSniper.AddComponent<WeaponScript>();
		tSniperWeaponScript.pGunName = "Sniper";

		WeaponScript tBFGWeaponScript = tBFG.AddComponent<WeaponScript>();
		tBFGWeaponScript.pGunName = "BFG";

		WeaponScript tGrenadeScript = tGrenade.AddComponent<WeaponScript>();
		tGrenadeScript.pGunName = "EasterEgg";

		
		GameData.player.TPSWeapons.Add(tSMG);
		GameData.player.TPSWeapons.Add(tShotgun);
		GameData.player.TPSWeapons.Add(tRocket);
		GameData.player.TPSWeapons.Add(tSniper);
		GameData.player.TPSWeapons.Add(tBFG);
		GameData.player.TPSWeapons.Add(tGrenade);
	}
	
	public override void LevelComplete()
	{

	}
	
	/// <summary>
	/// Starts the level 1 intro: plays the cut-scene clip, silences the jetpack and hides the water
	/// and fudge effects. The jetpack flame is cleared only when a jetpack is owned.
	/// </summary>
	public void Level1ShowIntro ()
	{	
		pAnim.Play("CutSceneLevel1");
		
		Scripts.audioManager.StopSound("PlayerJetPack");
		
		if(!Scripts.audioManager.GetSound("PlayerJetPackStop") && !pJetpackStopped)
		{
			Scripts.audioManager.PlaySFX("Player/PlayerJetPackStop");
			pJetpackStopped = true;
		}
		

		foreach(ParticleSystem tParticle in pFudgeEffect.GetComponentsInChildren<ParticleSystem>())
				tParticle.enableEmission = false;
		
		pFudgeEffect.SetActive(false);
		
		foreach(ParticleSystem tParticle in pWaterEffect.GetComponentsInChildren<ParticleSystem>())
				tParticle.enableEmission = false;
		
		pWaterEffect.SetActive(false);
		
		if(GameData.jetpack)
		foreach(ParticleSystem tParticle in pJetpackEnginePS.GetComponentsInChildren<ParticleSystem>())
				tParticle.enableEmission = false;
				
	}
	
	/// <summary>
	/// Ends the intro: returns to idle and shows the ground effects again with emission off.
	/// </summary>
	public void Level1ExitIntro ()
	{
		pAnim.Play("Idle" + BFG + Grenade);
		
		pWaterEffect.SetActive(true);
		
		foreach(ParticleSystem tParticle in pWaterEffect.GetComponentsInChildren<ParticleSystem>())
				tParticle.enableEmission = false;
		
		pFudgeEffect.SetActive(true);
		
		foreach(ParticleSystem tParticle in pFudgeEffect.GetComponentsInChildren<ParticleSystem>())
				tParticle.enableEmission = false;
	}
	
	/// <summary>
	/// Adds every clip under the Candy folder, naming each by the text after its last "@"; for
	/// example "Candy@Run" becomes "Run".
	/// </summary>
	public void LoadAnimations()
	{
		Object[] anims = Resources.LoadAll("Shared/Characters/Candy", typeof(AnimationClip));
		foreach(AnimationClip anim in anims)
			pAnim.AddClip(anim, anim.name.Contains("@") ? anim.name.Substring(anim.name.LastIndexOf("@")+1) : anim.name);
	}
}
