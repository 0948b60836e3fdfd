using System;
using UnityEngine;
using Xunit;

// Cut-scenes, the level 1 intro, the level 4 set pieces, the level 5 gumship and boss fight, and the end,
// each from a level started as the game does (LevelHarness) and driven by input, the levels' own events
// and the messages the game's weapons send. Content from tests/content: level 5's route node is moved
// along +z by the tests (the path animation has no curves here).
public class BossTests
{
	[Fact]
	public void CutSceneFromALevelEventRunsItsTimingsWithThePlayerLockedAndSafeThenGivesControlBack()
	{
		LevelHarness.StartLevel(5);
		GameObject tShip = GameObject.Find("PlayerGumship_Prefab");
		Camera tShipCamera = ShipCamera().camera;

		// Trigger_C's event starts CamBossIntro: 1 s held at the start dummy, 6 s to the end dummy, 1 s held.
		RouteNode().position = new Vector3(0f, 15f, 168f);
		Steps.Run("wait:0.5");
		Transform tCamera = GameObject.Find("CutSceneObject").transform;
		Assert.Equal("CamBossIntro", tCamera.GetComponent<CutSceneScript>().cutSceneName);
		Assert.Equal(60f, tCamera.camera.fieldOfView);
		AssertNear(new Vector3(0f, 20f, 200f), tCamera.position);
		Assert.False(tShipCamera.enabled);
		Assert.True(GameData.InCutScene && GameData.disableInput && GameData.playerInvulnerable);

		// Locked and safe: no pause, no damage.
		Steps.Run("key:P");
		Assert.False(Data.pause);
		tShip.BroadcastMessage("Damage", 50f, SendMessageOptions.DontRequireReceiver);
		Assert.Equal(100f, GameData.player.health);

		Steps.Run("wait:3.5");                  // 4 s: half way, on the S-curve's middle
		AssertNear(new Vector3(0f, 30f, 220f), tCamera.position, 0.5f);
		Steps.Run("wait:3.2");                  // 7.2 s: held at the end dummy
		AssertNear(new Vector3(0f, 40f, 240f), tCamera.position);
		Assert.True(GameData.InCutScene);
		Steps.Run("wait:1");                    // 8.2 s: over
		Assert.Null(GameObject.Find("CutSceneObject"));
		Assert.True(tShipCamera.enabled);
		Assert.False(GameData.InCutScene || GameData.disableInput || GameData.playerInvulnerable);
		Steps.Run("key:P");
		Assert.True(Data.pause);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void Level1IntroBringsTheMotherShipWhichHoversDropsLeprechaunsAndLeavesThenTheFourIntroLeprechaunsCome()
	{
		// The player in Trigger_A; its event brings the mothership in on its approach waypoint, and Candy
		// waits at her intro spot.
		ToLevel1Intro();
		Transform tLevel = GameObject.Find("Level1").transform;
		Transform tMotherShip = GameObject.Find("MotherShipIntro_Prefab(Clone)").transform;
		Assert.Same(tLevel.Find("MotherShipIntroApproach"), tMotherShip.parent);
		AssertNear(tLevel.Find("Spawner_CandyIntro").position, GameData.player.playerScript.transform.position, 1f);

		// After the approach length (90 frames, 2.97 s of the level's Level1Intro clip) it hovers.
		Steps.Run("wait:2.5");
		Assert.Same(tLevel.Find("MotherShipIntroHoover"), tMotherShip.parent);
		Steps.Run("wait:4");
		Assert.Equal("CamIntroCandy", CutScene());
		Steps.Run("wait:5");
		Assert.Equal("CamIntroEnemyDrop", CutScene());

		// The drop: the hatches open over a second, then falling leprechauns; the mothership leaves.
		Steps.Run("wait:2");
		Assert.True(Quaternion.Angle(Quaternion.Euler(0f, -270f, 90f), tMotherShip.Find("MotherShipHatchLower002").localRotation) < 0.1f);
		GameObject tFalling = GameObject.Find("Leprechaun_Prefab(Clone)");
		Assert.True(tFalling.animation.IsPlaying("Falling") && tFalling.rigidbody.velocity.y < -3f);
		Assert.Same(tLevel.Find("MotherShipIntroExit"), tMotherShip.parent);

		// The end of the drop: the mothership is gone, the four intro leprechauns are there (two of
		// Trigger_A's, two of Trigger_B's) and the player has control (the pause key works).
		Steps.Run("wait:6");
		Assert.Null(CutScene());
		Assert.True(tMotherShip == null);
		Transform tEnemies = GameObject.Find("Enemies").transform;
		Assert.Equal(4, tEnemies.childCount);
		Assert.Equal("AABB", string.Concat(Array.ConvertAll(tEnemies.GetComponentsInChildren<EnemyScript>(), e => e.associatedTrigger)));
		Assert.False(GameData.InCutScene || GameData.disableInput);
		Steps.Run("key:P");
		Assert.True(Data.pause);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void SpaceSkipsTheLevel1IntroStraightToTheLeprechaunsAndControl()
	{
		ToLevel1Intro();

		Steps.Run("key:Space");
		Assert.Null(CutScene());
		Assert.Null(GameObject.Find("MotherShipIntro_Prefab(Clone)"));
		Assert.Equal(4, GameObject.Find("Enemies").transform.childCount);
		Assert.False(GameData.InCutScene || GameData.disableInput || GameData.playerInvulnerable);
		Steps.Run("key:P");
		Assert.True(Data.pause);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void TheHiddenPauseButtonDoesNothingDuringTheLevel1Intro()
	{
		ToLevel1Intro();

		Steps.Run("PauseButton");
		Assert.False(Data.pause || Scripts.interfaceScript.pausePanel.activeSelf);
		Assert.Equal("CamIntroMotherShipEnter", CutScene());
		Assert.True(GameData.InCutScene && GameData.disableInput);
	}

	[Fact]
	public void Level4HasTheParkedGumshipWithItsCupcakePilotTheTurningBigWheelAndFudgeThatHurts()
	{
		LevelHarness.StartLevel(4);
		Transform tLevel = GameObject.Find("Level4").transform;

		Transform tGumship = GameObject.Find("Gumship").transform;
		Assert.Same(tLevel.Find("PlayerGunShip_Dummy"), tGumship.parent);
		Assert.NotNull(tGumship.Find("GumShipEngine(Clone)"));
		Animation tPilot = tGumship.Find("GumShipCupCake/CupCake_Prefab(Clone)").animation;
		Assert.True(tPilot.IsPlaying("GumshipSitting"));
		Assert.Equal(WrapMode.Loop, tPilot.wrapMode);

		// The wheel turns 20 degrees a second about its own axis, with the grinder's loop on it.
		Transform tWheel = tLevel.Find("Level4BuildingsBigWheel");
		AudioSource tGrinder = Scripts.audioManager.GetSound("Grinder");
		Assert.Same(tWheel.gameObject, tGrinder.gameObject);
		Assert.True(tGrinder.loop);
		Quaternion tBefore = tWheel.rotation;
		Steps.Run("wait:1");
		Assert.True(Quaternion.Angle(tBefore * Quaternion.Euler(0f, 20f, 0f), tWheel.rotation) < 1f);

		// Standing in the fudge costs 10 health every half second; firm ground does not.
		GameData.player.playerScript.SetToPositionAndAngle(new Vector3(6f, 0.1f, 20f), 0f);
		Steps.Run("wait:1.5");
		float tHealth = GameData.player.health;
		Assert.True(tHealth <= 70f && tHealth % 10f == 0f, "health " + tHealth);
		GameData.player.playerScript.SetToPositionAndAngle(new Vector3(0f, 0.1f, 20f), 0f);
		Steps.Run("wait:1");
		Assert.Equal(tHealth, GameData.player.health);
	}

	[Fact]
	public void Level5GumshipRidesItsRouteWhoseTriggersSetThePathSpeedSendEnemiesAndBringTheBoss()
	{
		LevelHarness.StartLevel(5);
		Transform tShip = GameObject.Find("PlayerGumship_Prefab").transform;
		AnimationState tPath = GameObject.Find("Level5").animation["PathAnimation"];
		Assert.Same(RouteNode(), tShip.parent);
		AssertNear(Vector3.forward, -tShip.up, 0.01f);     // the ship's nose (-up) along the route
		float tPathTime = tPath.time;

		// Along +z at 20 units a second: the ship stays on its node, through Trigger_A (two enemy ships) and
		// Trigger_B (path speed 0.8 and three more enemies) up to Trigger_C, which starts the boss intro.
		for (float z = 2f; z <= 170f; z += 2f)
		{
			RouteNode().position = new Vector3(0f, 15f, z);
			Runtime.Run(5);
			AssertNear(RouteNode().position, tShip.position, 0.01f);
			if (z == 60f)
				Assert.Equal(2, GameObject.Find("Enemies").transform.childCount);
			if (z == 120f)
			{
				Assert.Equal(0.8f, tPath.speed);
				Assert.Equal(5, GameObject.Find("Enemies").transform.childCount);
			}
		}
		Assert.True(tPath.time > tPathTime);
		Assert.Equal(1f, tPath.speed);
		Assert.Equal("CamBossIntro", CutScene());
		Assert.Equal(0, GameObject.Find("Enemies").transform.childCount);
		Assert.NotNull(Scripts.levelScript.GetBossScript());
		Assert.False(GameData.player.playerScript.IsDead());
		LevelHarness.NoErrors();
	}

	[Fact]
	public void Level5MouseAimsTheTurretWhoseMinigunAndRocketsFireAlongTheAimAndOverheat()
	{
		LevelHarness.StartLevel(5);
		Transform tCamera = ShipCamera();

		// The camera looks along the route, 10 degrees down; Mouse X turns the turret (3 degrees a unit, a
		// frame), Mouse Y lifts it.
		Vector3 tAim = tCamera.forward;
		AssertNear(Quaternion.Euler(10f, 0f, 0f) * Vector3.forward, tAim, 0.02f);
		Steps.Run("axis:Mouse X=1:10");
		Assert.InRange(Vector3.Angle(Flat(tAim), Flat(tCamera.forward)), 29f, 31f);
		Assert.True(tCamera.forward.x > 0f);
		tAim = tCamera.forward;
		Steps.Run("axis:Mouse Y=1:5");
		Assert.InRange(Vector3.Angle(tAim, tCamera.forward), 14f, 16f);
		Assert.True(tCamera.forward.y > tAim.y);

		// The held left button fires the minigun along the camera's aim until its heat reaches 1 (12.5 shots
		// a second at 0.04 each, cooling 0.3 a second: about 5 s); the lock-out lasts 3 s.
		System.Collections.Generic.List<GameObject> tFlashes = GameData.player.WeaponParticleSystems;
		Transform tMinigun = GameObject.Find("GumShipMinigun").transform;
		Quaternion tRest = tMinigun.localRotation;
		Input.SetMouseButton(0, true);
		Runtime.Run(3);
		Assert.True(Quaternion.Angle(tRest, tMinigun.localRotation) < 0.5f);   // the gun stays in its mount
		Assert.NotNull(Scripts.audioManager.GetSound("MiniGun"));
		Transform tBullet = GameObject.Find("SubMachinegunTrail(Clone)").transform;
		Vector3 tFrom = tBullet.position;
		Runtime.Step();
		Assert.True(Vector3.Angle(tCamera.forward, tBullet.position - tFrom) < 2f);
		float tTime = 0f;
		for (; !GameData.player.overheated && tTime < 8f; tTime += Runtime.FrameTime)
			Runtime.Step();
		Assert.InRange(tTime, 4.5f, 5.5f);
		int tShots = tFlashes.Count;
		Runtime.RunSeconds(2.8f);
		Assert.Equal(tShots, tFlashes.Count);
		Assert.Null(Scripts.audioManager.GetSound("MiniGun"));
		Runtime.RunSeconds(0.5f);
		Assert.True(tFlashes.Count > tShots);
		Input.SetMouseButton(0, false);

		// Rockets, a pair from the two pods every 0.8 s while the right button is held: from cold (3 s idle)
		// the third pair overheats them (0.5 heat a pair, cooling 0.25 a second) for 3 s.
		Runtime.RunSeconds(3f);
		tShots = tFlashes.Count;
		Input.SetMouseButton(1, true);
		Runtime.RunSeconds(2f);
		Assert.Equal(tShots + 6, tFlashes.Count);
		Assert.NotNull(GameObject.Find("Projectile_PlayerRocket_Prefab(Clone)").GetComponent<RocketScript>());
		Assert.False(GameData.player.rocketsReady);
		Runtime.RunSeconds(2.4f);
		Assert.Equal(tShots + 6, tFlashes.Count);
		Runtime.RunSeconds(0.6f);
		Assert.Equal(tShots + 8, tFlashes.Count);
		Input.SetMouseButton(1, false);
		Runtime.Step();

		// The minigun let go after a shot and pressed again at once, before its next shot is due: its loop
		// sounds when it fires.
		tShots = tFlashes.Count;
		Input.SetMouseButton(0, true);
		RunUntil(() => tFlashes.Count > tShots, 1f);
		Input.SetMouseButton(0, false);
		Runtime.Step();
		Input.SetMouseButton(0, true);
		Runtime.Run(5);
		Assert.NotNull(Scripts.audioManager.GetSound("MiniGun"));
		Input.SetMouseButton(0, false);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void Level5ShiftSwitchesTheGumshipBetweenThirdAndFirstPersonView()
	{
		LevelHarness.StartLevel(5);
		PlayerGumshipScript tShip = (PlayerGumshipScript)GameData.player.playerScript;
		Transform tCamera = ShipCamera();
		Renderer tCandy = tShip.pCandy.transform.GetChild(0).renderer;
		Renderer tFirstPersonModel = tShip.pGumShipFPS.transform.Find("FPGumShipTurret").renderer;
		Assert.Equal(GumshipCameraScript.pStateMachine.STATE_THIRDPERSON, tCamera.GetComponent<GumshipCameraScript>().pState);
		AssertNear(new Vector3(0f, -10f, 3f), tCamera.localPosition);         // behind and above the turret

		// First person: from the turret's Camera001, the ship hidden and its first-person model shown.
		Steps.Run("key:LeftShift");
		Assert.Equal("FPS", GameData.LastView);
		AssertNear(tShip.pGumShipTurret.transform.Find("Camera001").localPosition + new Vector3(0f, 0f, 0.5f), tCamera.localPosition);
		Assert.False(tCandy.enabled);
		Assert.True(tFirstPersonModel.enabled);

		Steps.Run("key:LeftShift");
		Assert.Equal("TPS", GameData.LastView);
		AssertNear(new Vector3(0f, -10f, 3f), tCamera.localPosition);
		Assert.True(tCandy.enabled);
		Assert.False(tFirstPersonModel.enabled);
	}

	[Fact]
	public void Level5GumshipTakesDamageSmokesBelowItsSmokeHealthAndExplodesIntoGameOver()
	{
		LevelHarness.StartLevel(5);
		GameObject tShip = GameObject.Find("PlayerGumship_Prefab");
		PlayerGumshipScript tShipScript = tShip.GetComponent<PlayerGumshipScript>();
		ParticleSystem tSmoke = tShip.transform.Find("GumShipSmoke(Clone)").particleSystem;
		Transform tCamera = ShipCamera();

		// Shots send "Damage" to the ship; the smoke starts at 40 health (Misc.GumShipSmokeAtHealth) and
		// stops once a health pickup lifts it again.
		tShip.BroadcastMessage("Damage", 30f, SendMessageOptions.DontRequireReceiver);
		Steps.Run("wait:0.1");
		Assert.Equal(70f, tShipScript.health);
		Assert.False(tSmoke.enableEmission);
		tShip.BroadcastMessage("Damage", 30f, SendMessageOptions.DontRequireReceiver);
		Steps.Run("wait:0.1");
		Assert.True(tSmoke.enableEmission);
		tShipScript.PickUp("Health");
		Steps.Run("wait:0.1");
		Assert.False(tSmoke.enableEmission);

		// Death: the ship goes, the camera stays where it was and looks on, the route stops, game over
		// offers Retry and Quit.
		tShip.BroadcastMessage("Damage", 150f, SendMessageOptions.DontRequireReceiver);
		Assert.Equal(0f, tShipScript.health);
		Assert.True(tShipScript.IsDead());
		Assert.False(tShip.activeSelf);
		Assert.Null(tCamera.parent);
		Assert.Equal(0f, GameObject.Find("Level5").animation["PathAnimation"].speed);
		Steps.Run("wait:2.5");
		InterfaceScript tIS = Scripts.interfaceScript;
		Assert.True(tIS.gameOverPanel.activeSelf);
		Assert.True(tIS.gameOverButtons.transform.Find("RetryButton").gameObject.activeSelf);
		Assert.False(tIS.gameOverButtons.transform.Find("MainMenuButton").gameObject.activeSelf);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void BossIntroThenPhase1GunsFireTheBodyHoldsUntilAllSixteenGunsAreDownAndItsDeathLeadsToPhase2()
	{
		// First person before the intro: each cut-scene gives that view back.
		LevelHarness.StartLevel(5);
		Steps.Run("key:LeftShift");
		BossScript tBoss = ToBossIntro();
		Assert.Equal(BossScript.State.INTRO, tBoss.state);
		AssertNear(GameObject.Find("Level5").transform.Find("MotherShip_Node").position, tBoss.transform.position);
		Assert.True(Model(tBoss).animation.IsPlaying("Phase1Intro"));
		Assert.NotNull(Scripts.audioManager.GetSound("Boss"));
		Assert.Equal(1500f * 0.75f, GameData.bossHealth);      // Phase1 health at Easy's multiplier

		// The intro's end moves the ship to its phase 1 node and starts the fight; the guns wake 1.5 s later
		// and fire cream shots and homing flame rockets.
		RunUntil(() => tBoss.state == BossScript.State.PHASE1START, 9f);
		AssertNear(GameObject.Find("Level5").transform.Find("GumShipBossPhase1_Node").position, GameObject.Find("PlayerGumship_Prefab").transform.position);
		Assert.Equal(GumshipCameraScript.pStateMachine.STATE_FIRSTPERSON, ShipCamera().GetComponent<GumshipCameraScript>().pState);
		RunUntil(() => GameObject.Find("MotherShipCreamShot_Prefab(Clone)") != null, 3f);
		RunUntil(() => GameObject.Find("MotherShipFlameRocket_Prefab(Clone)") != null, 10f);

		// The ship spins up, holds, slows to a stop and opens its bays for 2 s, closes them and spins up again.
		MotherShipDockingBayScript tBay = tBoss.GetComponentInChildren<MotherShipDockingBayScript>();
		RunUntil(() => tBay.IsBayOpen(), 15f);
		float tYaw = tBoss.transform.eulerAngles.y;
		Runtime.RunSeconds(1.5f);
		Assert.Equal(tYaw, tBoss.transform.eulerAngles.y);
		RunUntil(() => tBay.IsBayClosed(), 6f);
		Runtime.RunSeconds(1f);
		Assert.NotEqual(tYaw, tBoss.transform.eulerAngles.y);

		// The minigun, lifted 45 degrees, hits the body; while any gun stands, that does nothing.
		Steps.Run("axis:Mouse Y=1:15");
		Steps.Run("mouse:0:25");
		Assert.Equal(1125f, GameData.bossHealth);
		for (int i = 1; i <= 8; i++)
		{
			Shoot("CherryGun" + i + "Proxy", 1000f);
			Shoot("FlameGunTurret" + i + "Proxy", 1000f);
		}
		Assert.Equal(8 * 500 + 8 * 750, GameData.player.score);
		Runtime.RunSeconds(3f);                 // the heat of the first burst cools
		Steps.Run("mouse:0:25");
		Assert.True(GameData.bossHealth < 1125f, "boss health " + GameData.bossHealth);

		// The body's death: the explode, crash and phase 2 start cut-scenes, then phase 2 in first person.
		Shoot("BodyProxy", 2000f);
		Assert.Equal(BossScript.State.PHASE1END, tBoss.state);
		Assert.Equal("CamBossPhase1Explode", CutScene());
		RunUntil(() => CutScene() == "CamBossPhase1Crash", 5f);
		RunUntil(() => CutScene() == "CamBossPhase2Start", 6f);
		RunUntil(() => CutScene() == null, 6f);
		Assert.Equal(BossScript.State.PHASE2, tBoss.state);
		Assert.Equal(2000f * 0.75f, GameData.bossHealth);
		Assert.Equal(GumshipCameraScript.pStateMachine.STATE_FIRSTPERSON, ShipCamera().GetComponent<GumshipCameraScript>().pState);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void BossPhase2WhacksWithTheDoughRollerThrowsCherryBombsBothShootableAndItsDeathLeadsToPhase3()
	{
		BossScript tBoss = ToPhase2();
		PlayerGumshipScript tShip = (PlayerGumshipScript)GameData.player.playerScript;
		Animation tModel = Model(tBoss).animation;
		Renderer tRoller = tModel.transform.Find("MotherShipRoot/MotherShip PelvisBone01/MotherShip Pelvis/MotherShip Spine1/MotherShip Spine2/MotherShip Spine4/MotherShip R Clavicle/MotherShip R UpperArm/MotherShip R Forearm/MotherShip R Hand/MotherShipGrannyRoller").renderer;

		// The whack lands HitFrame (20) frames into the 1.6 s clip, for 25 damage at Easy's 0.5.
		RunUntil(() => tModel.IsPlaying("Phase2WhackRoller"), 30f);
		float tHealth = tShip.health;
		float tTime = 0f;
		for (; tShip.health == tHealth && tTime < 2f; tTime += Runtime.FrameTime)
			Runtime.Step();
		Assert.InRange(tTime, 0.62f, 0.72f);
		Assert.Equal(tHealth - 12.5f, tShip.health);

		// A cherry bomb, grabbed into the left hand and thrown at the ship, can be shot down.
		GameObject tBomb = null;
		RunUntil(() => (tBomb = GameObject.Find("MotherShipCherryBomb_Prefab(Clone)")) != null, 20f);
		Assert.Equal("MotherShip L Hand", tBomb.transform.parent.name);
		RunUntil(() => tBomb.transform.parent == null, 3f);
		float tDistance = Vector3.Distance(tBomb.transform.position, tShip.transform.position);
		Runtime.Run(50);
		Assert.True(Vector3.Distance(tBomb.transform.position, tShip.transform.position) < tDistance - 5f);
		tBomb.SendMessageUpwards("Damage", new DamageInfo(tBomb.name, 8f, "SubMachineGun", Vector3.forward, tBomb.transform.position), SendMessageOptions.DontRequireReceiver);
		Runtime.Step();
		Assert.True(tBomb == null);

		// The roller, shot while raised, breaks: no whack this time.
		tHealth = tShip.health;
		RunUntil(() => tModel.IsPlaying("Phase2AnticipateRoller"), 20f);
		Shoot("GrannyRollerProxy", 1000f);
		Assert.False(tRoller.enabled);
		Assert.True(tModel.IsPlaying("Phase2Hit"));

		Runtime.RunSeconds(1f);
		Assert.Equal(tHealth, tShip.health);

		// The next bomb is let through: 20 damage at 0.5. The roller is grabbed anew meanwhile.
		RunUntil(() => (tBomb = GameObject.Find("MotherShipCherryBomb_Prefab(Clone)")) != null, 20f);
		for (float t = 0f; tBomb != null && t < 10f; t += Runtime.FrameTime)
		{
			tHealth = tShip.health;
			Runtime.Step();
		}
		Assert.Equal(tHealth - 10f, tShip.health);
		RunUntil(() => tRoller.enabled, 20f);

		// The body's death: its cut-scene and explosions, then phase 3 once the boss has turned back.
		Shoot("BodyProxy", 2000f);
		Assert.Equal(BossScript.State.PHASE2END, tBoss.state);
		Assert.Equal("CamBossPhase2Death", CutScene());
		RunUntil(() => tBoss.state == BossScript.State.PHASE3, 20f);
		Assert.Equal(2500f * 0.75f, GameData.bossHealth);
		Assert.Null(tBoss.transform.Find("BodyProxy"));
		LevelHarness.NoErrors();
	}

	[Fact]
	public void BossPhase3FiresGlassesLasersAndMouthProjectilesIsHurtOnlyThroughTheUvulaAndItsDeathFadesToTheEnd()
	{
		BossScript tBoss = ToPhase3();
		PlayerGumshipScript tShip = (PlayerGumshipScript)GameData.player.playerScript;
		float tBossHealth = GameData.bossHealth;

		// Lasers from both lenses, the beams stretching out over the 1 s start-up; a lens can be shot off.
		GameObject tLeftLens = null;
		RunUntil(() => (tLeftLens = GameObject.Find("MotherShipGrannyGlassesLeft_Prefab(Clone)")) != null
			&& tLeftLens.GetComponentInChildren<LaserScript>() != null, 5f);
		Transform tRightLaser = GameObject.Find("MotherShipGrannyGlassesRight_Prefab(Clone)").GetComponentInChildren<LaserScript>().transform;
		// While they start up the beams turn about themselves at a steady 360 degrees a second.
		for (int i = 0; i < 3; i++)
		{
			Quaternion tRoll = tRightLaser.localRotation;
			Runtime.Step();
			Assert.Equal(360f * Runtime.FrameTime, Quaternion.Angle(tRoll, tRightLaser.localRotation), 1);
		}
		Runtime.RunSeconds(1.2f);
		Assert.Equal(30f, tRightLaser.localScale.z);
		Shoot("LeftGlassProxy", 1000f);
		Runtime.Step();
		Assert.True(tLeftLens == null);
		Assert.NotNull(GameObject.Find("MotherShipGrannyGlassesLeftBroken_Prefab(Clone)"));
		Assert.NotNull(GameObject.Find("MotherShipGrannyGlassesRight_Prefab(Clone)").GetComponentInChildren<LaserScript>());

		// The head does not take hits; the open mouth fires its projectiles, which hurt the ship, and shows
		// the uvula, through which the boss is hurt.
		Shoot("HeadProxy", 1000f);
		Assert.Equal(tBossHealth, GameData.bossHealth);
		Transform tUvula = tBoss.transform.Find("UvulaProxy");
		RunUntil(() => tUvula.gameObject.activeSelf, 10f);
		float tHealth = tShip.health;
		Shoot("UvulaProxy", 100f);
		Assert.Equal(tBossHealth - 100f, GameData.bossHealth);
		RunUntil(() => GameObject.Find("MotherShipBarf_Prefab(Clone)") != null, 1f);
		RunUntil(() => tShip.health < tHealth, 6f);
		Assert.Equal(tHealth - 7.5f, tShip.health);      // 15 at Easy's 0.5

		// Death: a held cut-scene, the head blown apart, then the fade to the end.
		RunUntil(() => tUvula.gameObject.activeSelf, 15f);
		Shoot("UvulaProxy", 5000f);
		Assert.Equal(BossScript.State.PHASE3END, tBoss.state);
		Assert.Equal("CamBossPhase3Death", CutScene());
		Runtime.Step();
		Assert.Null(GameObject.Find("MotherShipGrannyGlassesRight_Prefab(Clone)"));
		RunUntil(() => GameObject.Find("MotherShipHeadGibs_Prefab(Clone)") != null, 3f);
		RunUntil(() => GameObject.Find("Fade(Clone)") != null, 6f);
		Assert.Equal("CamBossPhase3Death", CutScene());
		LevelHarness.NoErrors();
	}

	[Fact]
	public void TheEndPlaysTheOutroShowsTheEndPanelThenGameOverWithOnlyMainMenuBackToTheMenu()
	{
		BossScript tBoss = ToPhase3();
		RunUntil(() => tBoss.transform.Find("UvulaProxy").gameObject.activeSelf, 15f);
		Shoot("UvulaProxy", 5000f);
		InterfaceScript tIS = Scripts.interfaceScript;
		PlayerGumshipScript tShip = (PlayerGumshipScript)GameData.player.playerScript;
		Transform tLevel = GameObject.Find("Level5").transform;

		// FadeToEnd's end: the HUD goes, the credits music plays, fireworks and dancing cupcakes.
		RunUntil(() => CutScene() == "CamOutro1", 10f);
		Assert.True(GameData.FinishedGame);
		Assert.False(tIS.interfacePanel.activeSelf);
		Assert.NotNull(Scripts.audioManager.GetSound("EndCredits"));
		Assert.NotNull(GameObject.Find("AmbientFireWorks(Clone)"));
		AssertNear(new Vector3(-6f, 0.05f, 270f), GameObject.Find("EnemyShadow_Prefab(Clone)").transform.position);
		Assert.Same(tLevel.Find("Outro1Gumship_Dummy"), tShip.transform.parent);

		// Candy waves from the ship, which then flies off with its engine quiet.
		RunUntil(() => CutScene() == "CamOutro2", 7f);
		Assert.True(tShip.pCandy.animation.IsPlaying("SitGumShipWave"));
		RunUntil(() => CutScene() == "CamOutro3", 6f);
		Assert.Same(tLevel.Find("Outro3Gumship_Dummy"), tShip.transform.parent);
		Assert.Null(Scripts.audioManager.GetSound("GumShip"));

		// Held at its end, the last outro shows the end panel for 16 s, then game over with Main Menu only.
		RunUntil(() => tIS.theEndPanel.activeSelf, 10f);
		Runtime.RunSeconds(15.5f);
		Assert.True(tIS.theEndPanel.activeSelf);
		RunUntil(() => tIS.gameOverPanel.activeSelf, 3f);
		Assert.False(tIS.theEndPanel.activeSelf);
		Assert.True(tIS.gameOverButtons.transform.Find("MainMenuButton").gameObject.activeSelf);
		Assert.False(tIS.gameOverButtons.transform.Find("RetryButton").gameObject.activeSelf);
		Assert.False(tIS.gameOverButtons.transform.Find("QuitButton").gameObject.activeSelf);

		Steps.Run("MainMenuButton");
		Steps.Run("wait:2");
		Assert.Equal("Menu", Data.scene);
		Assert.Null(Scripts.levelScript);
		Assert.Same(Scripts.interfaceScript.menuPanel, Scripts.interfaceScript.currentPanel);
		LevelHarness.NoErrors();
	}

	// ---------------------------------------------------------------- helpers

	// Level 5 played up to phase 3.
	private static BossScript ToPhase3()
	{
		BossScript tBoss = ToPhase2();
		Shoot("BodyProxy", 2000f);
		RunUntil(() => tBoss.state == BossScript.State.PHASE3 && CutScene() == null, 20f);
		return tBoss;
	}

	// Level 5 played up to phase 2: the guns and the body shot down, the cut-scenes over.
	private static BossScript ToPhase2()
	{
		LevelHarness.StartLevel(5);
		BossScript tBoss = ToBossIntro();
		RunUntil(() => tBoss.state == BossScript.State.PHASE1, 12f);
		Runtime.Step();                         // the guns, woken, start
		for (int i = 1; i <= 8; i++)
		{
			Shoot("CherryGun" + i + "Proxy", 1000f);
			Shoot("FlameGunTurret" + i + "Proxy", 1000f);
		}
		Shoot("BodyProxy", 2000f);
		RunUntil(() => tBoss.state == BossScript.State.PHASE2 && CutScene() == null, 20f);
		return tBoss;
	}

	// The ship moved up its route into Trigger_C of a started level 5: the boss intro is on.
	private static BossScript ToBossIntro()
	{
		RouteNode().position = new Vector3(0f, 15f, 168f);
		Runtime.Step();
		Assert.Equal("CamBossIntro", CutScene());
		return Scripts.levelScript.GetBossScript();
	}

	// What a bullet does to the boss collider it hits.
	private static void Shoot(string aProxy, float aDamage)
	{
		Transform tProxy = GameObject.Find("EnemyMotherShip").transform.Find(aProxy);
		tProxy.gameObject.SendMessageUpwards("Damage", new DamageInfo(aProxy, aDamage, "SubMachineGun", Vector3.forward, tProxy.position), SendMessageOptions.DontRequireReceiver);
	}

	// The boss's animated model.
	private static GameObject Model(BossScript aBoss)
	{
		return aBoss.transform.Find("MotherShip_Prefab(Clone)").gameObject;
	}

	private static void RunUntil(Func<bool> aDone, float aSeconds)
	{
		for (float t = 0f; !aDone() && t < aSeconds; t += Runtime.FrameTime)
			Runtime.Step();
		Assert.True(aDone(), "not within " + aSeconds + " s");
	}

	private static Vector3 Flat(Vector3 aVector)
	{
		return new Vector3(aVector.x, 0f, aVector.z);
	}

	// The name of the cut-scene running, or null.
	// Level 1 with the player set in Trigger_A (walking there is the on-foot job's): the intro has begun.
	private static void ToLevel1Intro()
	{
		LevelHarness.StartLevel(1);
		GameData.player.playerScript.SetToPositionAndAngle(new Vector3(0f, 0.1f, 6f), 0f);
		Steps.Run("wait:1");
		Assert.Equal("CamIntroMotherShipEnter", CutScene());
	}

	private static string CutScene()
	{
		GameObject tCutScene = GameObject.Find("CutSceneObject");
		return tCutScene == null ? null : tCutScene.GetComponent<CutSceneScript>().cutSceneName;
	}

	private static Transform RouteNode()
	{
		return GameObject.Find("Level5").transform.Find("GumShipRoutePhase_Node");
	}

	private static Transform ShipCamera()
	{
		return GameObject.Find("PlayerGumship_Prefab").transform.Find("Gumship/TurretDummy/GumShipTurret/Camera");
	}

	private static void AssertNear(Vector3 aExpected, Vector3 aActual, float aTolerance = 0.05f)
	{
		Assert.True((aExpected - aActual).magnitude <= aTolerance, "expected " + aExpected + ", got " + aActual);
	}
}
