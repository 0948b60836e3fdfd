/*
 * Runs the game's small components through the engine's frame loop, setting Input or shared static
 * values before a step and checking objects, flags and transforms after it. Each test starts with
 * Runtime.Reset and Data.Reset so nothing left over from another test changes the result. Timing
 * checks bracket a deadline with one run just short of it and one just past it. The key-input
 * tests build their KeyInput through StartKeys, whose pump makes the input manager update once a
 * frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The small components' jobs, run through the engine's frame loop (Runtime.Step: one frame of 0.02 s),
// with Input set frame by frame.
public class EngineJobsTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own folder name; "N" formats
	/// the Guid as 32 hex digits with no hyphens.
	/// </summary>
	private readonly string pSaveFolder = Path.Combine(Path.GetTempPath(), "EngineJobsTests-" + Guid.NewGuid().ToString("N"));

	/// <summary>
	/// Runs after each test and removes the folder with everything in it; the existence check
	/// covers tests that never created it.
	/// </summary>
	public void Dispose()
	{
		if (Directory.Exists(pSaveFolder))
			Directory.Delete(pSaveFolder, true);
	}

	// A player that reports what is under the cursor as told.
	public class AimingPlayer : PlayerBaseScript
	{
		/// <summary>
		/// The crosshair test sets these two flags between steps to choose what the overrides below
		/// report.
		/// </summary>
		public bool enemy;
		public bool cupcake;
		public override bool EnemyUnderCursor() { return enemy; }
		public override bool CupCakeUnderCursor() { return cupcake; }
	}
	// Does what LevelScript.Update does with the input manager each frame.
	public class InputPump : MonoBehaviour
	{
		/// <summary>
		/// UpdateKeys runs once per Update, so the KeyInput flags change once per Runtime.Step,
		/// which is what the one-frame edge checks rely on.
		/// </summary>
		void Update() { Scripts.inputManager.UpdateKeys(); }
	}

	/// <summary>
	/// Builds a KeyInput from a new PlayerBaseData, replaces the global input manager with a fresh
	/// one, and adds the pump on an object named "Level" so keys update on every step; the caller
	/// reads the returned object after each step.
	/// </summary>
	private static KeyInput StartKeys()
	{
		KeyInput lKeys = new PlayerBaseData("Player1").keyInput;
		Scripts.inputManager = new InputManager();
		new GameObject("Level").AddComponent<InputPump>();
		return lKeys;
	}

	[Fact]
	public void KeyInputGivesPressAndReleaseEdgesForOneFrame()
	{
		Runtime.Reset();
		Data.Reset();
		KeyInput keys = StartKeys();

		// As asserted, Fire1 drives the action key and Melee the shift key; both down flags clear
		// on the second step even though the axes are still held.
		Input.SetAxis("Fire1", 1f);
		Input.SetAxis("Melee", 1f);
		Runtime.Step();
		Assert.True(keys.actionKeyDown && keys.shiftKeyDown);
		Runtime.Step();
		Assert.False(keys.actionKeyDown || keys.shiftKeyDown || keys.actionKeyUp);

		Input.SetAxis("Fire1", 0f);
		// LeftShift drives the switch key here, not the shift key; Melee is still held at 1, so
		// shiftKeyUp stays false.
		Input.SetKey(KeyCode.LeftShift, true);
		Runtime.Step();
		Assert.True(keys.actionKeyUp && keys.switchKeyDown);
		Assert.False(keys.shiftKeyUp);

		Input.SetKey(KeyCode.LeftShift, false);
		Runtime.Step();
		Assert.False(keys.actionKeyUp || keys.switchKeyDown);
		Assert.True(keys.switchKeyUp);
	}

	[Fact]
	public void KeyInputCountsAQuickReleaseAsATapButNotAHold()
	{
		Runtime.Reset();
		Data.Reset();
		KeyInput keys = StartKeys();

		Input.SetAxis("Vertical", 1f);
		// Five frames are 0.1 s, well inside the 0.3 s window, so the release counts as a tap for
		// exactly one step.
		Runtime.Run(5);
		Input.SetAxis("Vertical", 0f);
		Runtime.Step();
		Assert.True(keys.tappedUpKey);
		Runtime.Step();
		Assert.False(keys.tappedUpKey);

		// Held past the 0.3 s window: no tap.
		Input.SetAxis("Vertical", 1f);
		// 0.4 s is past the 0.3 s window, so this release is not a tap.
		Runtime.RunSeconds(0.4f);
		Input.SetAxis("Vertical", 0f);
		Runtime.Step();
		Assert.False(keys.tappedUpKey);

		// Down: the hold time grows one frame late, and a quick release is a tap too.
		Input.SetAxis("Vertical", -1f);
		Runtime.Run(11);
		// Eleven steps are 0.22 s, yet the hold time reads 0.20, ten frames' worth.
		Assert.Equal(0.2f, keys.downKeyDownTime, 3);
		Input.SetAxis("Vertical", 0f);
		Runtime.Step();
		Assert.True(keys.tappedDownKey);
		Assert.False(keys.tappedUpKey);
		Runtime.Step();
		// One step after the release the hold time is back at zero.
		Assert.Equal(0f, keys.downKeyDownTime);
	}

	[Fact]
	public void AutoDestructRemovesItsObjectTwoSecondsAfterStart()
	{
		Runtime.Reset();
		Data.Reset();
		GameObject gibs = new GameObject("Gibs");
		gibs.AddComponent<AutoDestruct>();

		// 1.9 s leaves the object, 2.1 s removes it, which brackets the two seconds; a destroyed
		// Unity object compares equal to null, which is what the asserts test.
		Runtime.RunSeconds(1.9f);
		Assert.True(gibs != null);
		Runtime.RunSeconds(0.2f);
		Assert.True(gibs == null);
	}

	[Fact]
	public void AutoHideHidesAfterItsTimeAndAfterTwoSecondsWhenNoneIsSet()
	{
		Runtime.Reset();
		Data.Reset();
		GameObject set = new GameObject("Notice");
		// The set component hides by 0.6 s; the unset one is still shown at 1.9 s and hidden at
		// 2.1 s, which brackets its two-second default.
		set.AddComponent<AutoHide>().time = 0.5f;
		GameObject unset = new GameObject("Notice2");
		unset.AddComponent<AutoHide>();

		Runtime.RunSeconds(0.6f);
		Assert.False(set.activeSelf);
		Runtime.RunSeconds(1.3f);
		Assert.True(unset.activeSelf);
		Runtime.RunSeconds(0.2f);
		Assert.False(unset.activeSelf);
	}

	[Fact]
	public void DeleteAfterTimeRemovesItsObjectAfterItsTimeOrWhenDisabled()
	{
		Runtime.Reset();
		Data.Reset();
		GameObject timed = new GameObject("Decal");
		timed.AddComponent<DeleteAfterTime>().endTime = 0.5f;
		GameObject disabled = new GameObject("Decal2");
		DeleteAfterTime disabledScript = disabled.AddComponent<DeleteAfterTime>();
		disabledScript.endTime = 10f;

		Runtime.RunSeconds(0.4f);
		Assert.True(timed != null);
		// Disabling the component removes its object on the next step, long before its 10 s time.
		disabledScript.enabled = false;
		Runtime.Step();
		Assert.True(disabled == null);
		Runtime.RunSeconds(0.2f);
		Assert.True(timed == null);
	}

	[Fact]
	public void DestroyMessagesRemoveTheObjectNowOrFiveSecondsLater()
	{
		Runtime.Reset();
		Data.Reset();
		GameObject now = new GameObject("Now");
		now.AddComponent<Destroy>();
		GameObject later = new GameObject("Later");
		later.AddComponent<Destroy>();

		// Step plus 4.9 s is 4.92 s, so "later" is still there; another 0.2 s makes 5.12 s and it
		// is gone.
		now.SendMessage("DestroyMe");
		later.SendMessage("DestroyMeDelayed");
		Runtime.Step();
		Assert.True(now == null);
		Runtime.RunSeconds(4.9f);
		Assert.True(later != null);
		Runtime.RunSeconds(0.2f);
		Assert.True(later == null);
	}

	[Fact]
	public void HideMessageDeactivatesTheObject()
	{
		Runtime.Reset();
		Data.Reset();
		GameObject panel = new GameObject("Panel");
		panel.AddComponent<Hide>();

		// No step is needed: the object is inactive as soon as the message is handled.
		panel.SendMessage("HideMe");
		Assert.False(panel.activeSelf);
	}

	[Fact]
	public void DontDestroyMeKeepsItsObjectAcrossALevelLoad()
	{
		Runtime.Reset();
		Data.Reset();
		// The scene is registered with no content; the load finishes on the next step and removes
		// every object not marked to be kept.
		Runtime.RegisterScene("Game", null);
		GameObject kept = new GameObject("Kept");
		kept.AddComponent<DontDestroyMe>();
		GameObject other = new GameObject("Other");

		Application.LoadLevel("Game");
		Runtime.Step();
		Assert.True(kept != null);
		Assert.True(other == null);
	}

	[Fact]
	public void FloatingPickUpBobsAtItsStartHeightAndTurnsAtItsSpeed()
	{
		Runtime.Reset();
		Data.Reset();
		GameObject pickUp = new GameObject("PickUp_Ammo_001");
		pickUp.transform.position = new Vector3(3f, 2f, 0f);
		pickUp.AddComponent<FloatingPickUpScript>();
		// The offset is static and set after AddComponent but before the first step; the finally
		// block puts it back to 0 so no other test sees 0.25.
		FloatingPickUpScript.floatOffSet = 0.25f;
		try
		{
			Runtime.Step();
			Quaternion first = pickUp.transform.rotation;
			Runtime.RunSeconds(0.5f);
			Assert.Equal(2.25f, pickUp.transform.position.y, 4);
			// Sixty degrees in 0.5 s is a turn rate of 120 degrees a second.
			Assert.Equal(60f, Quaternion.Angle(first, pickUp.transform.rotation), 1);
		}
		finally
		{
			FloatingPickUpScript.floatOffSet = 0f;
		}
	}

	[Fact]
	public void BigWheelTurnsAboutItsOwnAxisAndStopsWhilePaused()
	{
		Runtime.Reset();
		Data.Reset();
		GameObject wheel = new GameObject("BigWheel");
		Quaternion tilt = Quaternion.Euler(30f, 0f, 0f);
		wheel.transform.rotation = tilt;
		wheel.AddComponent<Level4TurnBigWheelScript>();

		Runtime.RunSeconds(1f);
		// The expected rotation multiplies the tilt by 20 degrees about y on the right, so the
		// turn is about the wheel's own tilted axis: 20 degrees a second.
		Assert.True(Quaternion.Angle(tilt * Quaternion.Euler(0f, 20f, 0f), wheel.transform.rotation) < 0.1f);

		Data.pause = true;
		Quaternion held = wheel.transform.rotation;
		Runtime.Run(10);
		Assert.Equal(held, wheel.transform.rotation);
	}

	[Fact]
	public void FPSCameraShakesAroundItsRestPositionAndReturnsToIt()
	{
		Runtime.Reset();
		Data.Reset();
		Vector3 rest = new Vector3(0f, 1.6f, 0f);
		GameObject cam = new GameObject("FPSCamera");
		cam.transform.localPosition = rest;
		cam.AddComponent<FPSCameraScript>();

		GameData.camShakeIntensity = 0.3f;
		Runtime.Step();
		// The offset from rest is exactly the intensity, 0.3, and setting intensity to zero
		// returns the camera to rest on the next step.
		Assert.Equal(0.3f, (cam.transform.localPosition - rest).magnitude, 3);
		GameData.camShakeIntensity = 0f;
		Runtime.Step();
		Assert.Equal(rest, cam.transform.localPosition);
	}

	[Fact]
	public void JetpackBarShowsTheFuelAndTheWarningOnlyInUse()
	{
		Runtime.Reset();
		Data.Reset();
		Jetpack hud = new GameObject("Jetpack").AddComponent<Jetpack>();
		hud.jetpackBar = new GameObject("Bar").AddComponent<UIFilledSprite>();
		hud.jetpackWarning = new GameObject("Warning").AddComponent<UIFilledSprite>();
		GameData.jetpackFuel = 0.4f;
		GameData.jetpackInUse = false;

		Runtime.Step();
		// The warning sprite's fill follows the fuel too; only its enabled flag depends on the
		// jetpack being in use.
		Assert.Equal(0.4f, hud.jetpackBar.fillAmount);
		Assert.Equal(0.4f, hud.jetpackWarning.fillAmount);
		Assert.False(hud.jetpackWarning.enabled);
		GameData.jetpackInUse = true;
		Runtime.Step();
		Assert.True(hud.jetpackWarning.enabled);

		// Puts the static fuel back to full and the jetpack flag back to off when the test ends.
		GameData.jetpackFuel = 1f;
		GameData.jetpackInUse = false;
	}

	[Fact]
	public void EnvironmentSoundPlaysInRangeOfTheListenerAndGoesOutOfIt()
	{
		Runtime.Reset();
		Data.Reset();
		GameObject listener = new GameObject("AudioManager");
		listener.AddComponent<AudioManager>();
		EnvAudioManager env = new GameObject("AudioEnvironment").AddComponent<EnvAudioManager>();
		GameObject wind = new GameObject("Wind_001");
		// A scale of (10, 10, 10) has length sqrt(3) * 10, about 17.32, so the listener positions
		// below at 15 and 20 units fall on either side of it.
		wind.transform.localScale = new Vector3(10f, 10f, 10f);
		wind.transform.position = new Vector3(100f, 0f, 0f);
		env.AddEnvironmentSound(wind);

		Runtime.Step();
		Assert.True(wind.audio == null);
		listener.transform.position = new Vector3(85f, 0f, 0f);   // 15 units: inside sqrt(3) * 10
		Runtime.Step();
		Assert.True(wind.audio != null && wind.audio.isPlaying && wind.audio.loop);
		Assert.Equal(2.5f, wind.audio.minDistance);
		Assert.True(Scripts.audioManager.GetSound("Wind") != null);
		listener.transform.position = new Vector3(80f, 0f, 0f);   // 20 units: outside
		Runtime.Step();
		Assert.True(wind.audio == null);
	}

	[Fact]
	public void CrosshairShowsTheWeaponAndWhatIsUnderTheCursor()
	{
		Runtime.Reset();
		Data.Reset();
		// The save path is redirected before GameData.Init, so anything written during the test
		// lands in the per-test folder that Dispose deletes.
		Application.persistentDataPath = pSaveFolder;
		GameData.Init();
		new GameObject("AudioManager").AddComponent<AudioManager>();
		AimingPlayer aim = new GameObject("Player_Prefab").AddComponent<AimingPlayer>();
		GameData.player.playerScript = aim;
		Crosshair crosshair = new GameObject("Crosshair").AddComponent<Crosshair>();
		UISprite sprite = crosshair.crosshairSprite = new GameObject("CrosshairSprite").AddComponent<UISprite>();

		Runtime.Step();
		Assert.Equal("CrosshairSubMachineGunOff", sprite.spriteName);   // no weapon yet: the starting gun
		aim.enemy = true;
		GameData.player.currentWeapon = "Shotgun";
		Runtime.Step();
		Assert.Equal("CrosshairShotgunOn", sprite.spriteName);
		Assert.Equal(new Color(1f, 0.1f, 0.2f, 1f), sprite.color);

		aim.cupcake = true;
		Runtime.Step();
		Assert.Equal("CrosshairCannot", sprite.spriteName);
		Assert.False(crosshair.crossHairCannotSound);   // the cupcake's reticle line played, once

		aim.cupcake = aim.enemy = false;
		Data.level = 5;
		Runtime.Step();
		Assert.Equal("CrosshairMiniGunOff", sprite.spriteName);
		Assert.True(crosshair.crossHairCannotSound);
	}

	[Fact]
	public void ViewportFitsTheCameraBetweenItsMarkers()
	{
		Runtime.Reset();
		Data.Reset();
		Camera source = new GameObject("InterfaceCamera").AddComponent<Camera>();
		source.orthographic = true;
		source.orthographicSize = 1f;
		// With orthographicSize 1, the source camera spans plus and minus the aspect ratio across
		// and plus and minus 1 up and down, so markers at ±0.5 × aspect and ±0.2 cover the middle
		// half of the width (0.25 to 0.75) and 0.4 to 0.6 of the height.
		float halfWidth = (float)Screen.width / Screen.height;
		UIViewport viewport = new GameObject("MapCamera").AddComponent<UIViewport>();
		viewport.sourceCamera = source;
		viewport.fullSize = 2f;
		viewport.topLeft = new GameObject("TopLeft").transform;
		viewport.topLeft.position = new Vector3(-0.5f * halfWidth, 0.2f, 1f);
		viewport.bottomRight = new GameObject("BottomRight").transform;
		viewport.bottomRight.position = new Vector3(0.5f * halfWidth, -0.2f, 1f);

		Runtime.Step();
		Rect rect = viewport.camera.rect;
		Assert.Equal(0.25f, rect.x, 4);
		Assert.Equal(0.4f, rect.y, 4);
		Assert.Equal(0.5f, rect.width, 4);
		Assert.Equal(0.2f, rect.height, 4);
		// The expected size, 0.4, is fullSize 2 times the rect height 0.2.
		Assert.Equal(0.4f, viewport.camera.orthographicSize, 4);
	}

}
