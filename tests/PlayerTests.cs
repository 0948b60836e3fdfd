using System;
using System.IO;
using UnityEngine;
using Xunit;

// The player's jobs on foot, in level 2 as the game builds it (tests/content): keys, axes and the mouse go in
// through Input and the host's steps, targets are spawned as the level's events spawn them
// (LevelScript.SpawnNewEnemy; a Leprechaun has 45 health on Easy), and what comes back is read from the
// player, the HUD and the save.
public class PlayerTests : IDisposable
{
	private readonly string pSaveFolder = Path.Combine(Path.GetTempPath(), "PlayerTests-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		if (Directory.Exists(pSaveFolder))
			Directory.Delete(pSaveFolder, true);
	}

	// Boots to the menu with the save in pSaveFolder, lets aSave change what the save holds, starts level 2
	// from the menu and waits out the landing after the start drop.
	private PlayerScript StartLevel2(Action aSave = null)
	{
		LevelHarness.Boot(pSaveFolder);
		if (aSave != null)
			aSave();
		LevelHarness.Play(2, "Easy");
		Steps.Run("wait:1.5");
		return (PlayerScript)GameData.player.playerScript;
	}

	private static void Own(params string[] aWeapons)
	{
		GameData.player.obtainedWeapons.AddRange(aWeapons);
	}

	// A Leprechaun aDistance along the view, standing on the ground, or with its head on the line of sight.
	private static EnemyScript SpawnInSight(PlayerScript aPlayer, float aDistance, float aSide = 0f, bool aHeadInSight = false)
	{
		Transform tView = aPlayer.GetActiveCamera().transform;
		Vector3 tAt = tView.position + tView.forward * aDistance + tView.right * aSide;
		Scripts.levelScript.SpawnNewEnemy("Leprechaun", new Vector3(tAt.x, aHeadInSight ? tAt.y - 1.75f : 0.5f, tAt.z), 180, "A");
		Transform tEnemies = GameObject.Find("Enemies").transform;
		return tEnemies.GetChild(tEnemies.childCount - 1).GetComponent<EnemyScript>();
	}

	private static bool Overlay(string aName)
	{
		return Scripts.interfaceScript.overlayPanel.transform.Find(aName).gameObject.activeSelf;
	}

	[Fact]
	public void KeysRunAndStrafeThePlayerSpaceJumpsAndAFallOutOfTheLevelKills()
	{
		PlayerScript tPlayer = StartLevel2();
		Vector3 tStart = tPlayer.transform.position;

		// Half a second of a key is about 4 units at the run speed of 8.
		Steps.Run("key:S:25");
		Assert.InRange(tPlayer.transform.position.z - tStart.z, -4.1f, -3.5f);
		Steps.Run("key:W:13");
		Assert.InRange(tPlayer.transform.position.z - tStart.z, -2.2f, -1.7f);
		Steps.Run("key:D:25");
		Assert.InRange(tPlayer.transform.position.x - tStart.x, 3.5f, 4.1f);

		// A jump rises by the jump height of 2 and comes down again.
		float tGround = tPlayer.transform.position.y, tTop = tGround;
		Steps.Run("key:Space");
		for (int i = 0; i < 50; i++)
		{
			Runtime.Step();
			tTop = Mathf.Max(tTop, tPlayer.transform.position.y);
		}
		Assert.InRange(tTop - tGround, 1.8f, 2.1f);
		Assert.Equal(tGround, tPlayer.transform.position.y, 2);

		// Off the side of the ground (x 20) and down past y -50.
		Steps.Run("key:D:150");
		Assert.False(tPlayer.IsDead());
		Steps.Run("wait:4");
		Assert.True(tPlayer.transform.position.y < -50f);
		Assert.True(tPlayer.IsDead());
		Assert.False(Data.pausingAllowed);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void AnOwnedJetpackLiftsWhileSpaceIsHeldBurnsOutAndRefuels()
	{
		PlayerScript tPlayer = StartLevel2(() => GameData.jetpack = true);
		Assert.True(Scripts.interfaceScript.interfacePanelScript.jetpack.activeSelf);

		// Space jumps, and held on it starts the thrust; a full tank lasts 4 s.
		Input.SetKey(KeyCode.Space, true);
		Runtime.RunSeconds(2f);
		Assert.True(GameData.jetpackInUse);
		Assert.True(tPlayer.transform.position.y > 8f);
		Assert.InRange(GameData.jetpackFuel, 0.4f, 0.7f);
		for (int i = 0; i < 200 && !GameData.jetpackBurnout; i++)
			Runtime.Step();
		Assert.True(GameData.jetpackBurnout);
		Assert.True(GameData.jetpackFuel < 0.05f);

		// Burnt out it drops though Space is still held.
		float tTop = tPlayer.transform.position.y;
		Runtime.RunSeconds(0.5f);
		Assert.False(GameData.jetpackInUse);
		Assert.True(tPlayer.transform.position.y < tTop - 1f);

		// Two seconds after the burnout the tank fills again.
		Input.ClearAll();
		Steps.Run("wait:3");
		Assert.False(GameData.jetpackBurnout);
		Assert.True(GameData.jetpackFuel > 0.1f);
		Assert.True(tPlayer.pController.grounded);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void ShiftSwitchesTheViewTheWeaponsFollowAndTheNextStartKeepsIt()
	{
		PlayerScript tPlayer = StartLevel2();
		Assert.False(PlayerScript.isInFirstPerson);

		Steps.Run("key:LeftShift");
		Assert.True(PlayerScript.isInFirstPerson);
		Assert.Equal("FPSCamera", tPlayer.GetActiveCamera().name);
		Assert.True(tPlayer.GetActiveCamera().gameObject.activeInHierarchy);
		Assert.False(tPlayer.transform.Find("TPSPlayer").gameObject.activeSelf);
		foreach (GameObject tWeapon in GameData.player.TPSWeapons)
			Assert.Equal("CandyArms R Hand", tWeapon.transform.parent.name);
		Assert.Contains("LastViewMode = \"FPS\"", File.ReadAllText(UserData.SavePath));

		// The next start of the game reads the view from the save.
		tPlayer = StartLevel2();
		Assert.True(PlayerScript.isInFirstPerson);
		Assert.Equal("FPSCamera", tPlayer.GetActiveCamera().name);

		Steps.Run("key:RightShift");
		Assert.False(PlayerScript.isInFirstPerson);
		Assert.Equal("TPSCamera", tPlayer.GetActiveCamera().name);
		Assert.True(tPlayer.transform.Find("TPSPlayer").gameObject.activeSelf);
		foreach (GameObject tWeapon in GameData.player.TPSWeapons)
			Assert.Equal("PlayerBip R Hand", tWeapon.transform.parent.name);
		Assert.Contains("LastViewMode = \"TPS\"", File.ReadAllText(UserData.SavePath));
		LevelHarness.NoErrors();
	}

	[Fact]
	public void EachGunFiresItsOwnShotAndSpendsItsAmmo()
	{
		PlayerScript tPlayer = StartLevel2(() => Own("Sniper", "BFG"));

		// Submachine gun: one bullet of 10.
		Steps.Run("key:1");
		Steps.Run("wait:1");
		EnemyScript tTarget = SpawnInSight(tPlayer, 10f);
		Steps.Run("mouse:0");
		Runtime.Run(10);
		Assert.Equal(199, GameData.player.ammoList["SubMachineGun"]);
		Assert.Equal(35f, tTarget.GetHealth());
		UnityEngine.Object.Destroy(tTarget.gameObject);

		// Shotgun: one shell of pellets of 8 kills it.
		Steps.Run("key:2");
		Steps.Run("wait:1");
		tTarget = SpawnInSight(tPlayer, 10f);
		Steps.Run("mouse:0");
		Runtime.Run(10);
		Assert.Equal(29, GameData.player.ammoList["Shotgun"]);
		Assert.True(tTarget.GetHealth() <= 0f);

		// Rocket: its splash kills one beside the one it hits.
		Steps.Run("key:3");
		Steps.Run("wait:1");
		tTarget = SpawnInSight(tPlayer, 10f);
		EnemyScript tBeside = SpawnInSight(tPlayer, 10f, 3f);
		Steps.Run("mouse:0");
		Runtime.Run(15);
		Assert.Equal(19, GameData.player.ammoList["RocketLauncher"]);
		Assert.True(tTarget.GetHealth() <= 0f);
		Assert.True(tBeside.GetHealth() <= 0f);

		// Sniper: one bullet of 100.
		Steps.Run("key:4");
		Steps.Run("wait:1");
		tTarget = SpawnInSight(tPlayer, 10f);
		Steps.Run("mouse:0");
		Runtime.Run(5);
		Assert.Equal(14, GameData.player.ammoList["Sniper"]);
		Assert.True(tTarget.GetHealth() <= 0f);
		Assert.False(GameData.killCamMode);

		// BFG: no shot, a smash on the ground that reaches it.
		Steps.Run("key:5");
		Steps.Run("wait:1");
		tTarget = SpawnInSight(tPlayer, 10f);
		Steps.Run("mouse:0");
		Assert.Equal(9, GameData.player.ammoList["BFG"]);
		Assert.Equal(45f, tTarget.GetHealth());
		Steps.Run("wait:1");
		Assert.True(tTarget.GetHealth() <= 0f);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void NumberKeysAndTheWheelSwitchWeaponsSkippingOnesNotOwnedOrEmpty()
	{
		PlayerScript tPlayer = StartLevel2(() =>
		{
			Own("Sniper", "EasterEgg");
			GameData.player.ammoList["EasterEgg"] = 0;
		});
		Assert.Equal("Shotgun", GameData.player.currentWeapon);   // the Cosplay costume's gun

		foreach (string tStep in new[] { "key:5", "key:6" })
		{
			Steps.Run(tStep);
			Steps.Run("wait:1");
			Assert.Equal("Shotgun", GameData.player.currentWeapon);
		}
		string[,] tSwitches = {
			{ "key:4", "Sniper" },
			{ "axis:Mouse ScrollWheel=1", "SubMachineGun" },   // past the BFG not owned and the empty eggs
			{ "axis:CycleUp=1", "Shotgun" },
			{ "axis:Mouse ScrollWheel=-1", "SubMachineGun" },
			{ "key:3", "RocketLauncher" },
		};
		for (int i = 0; i < tSwitches.GetLength(0); i++)
		{
			Steps.Run(tSwitches[i, 0]);
			Steps.Run("wait:1");
			Assert.Equal(tSwitches[i, 1], GameData.player.currentWeapon);
			foreach (GameObject tWeapon in GameData.player.TPSWeapons)
				Assert.Equal(tWeapon.GetComponent<WeaponScript>().pGunName == tSwitches[i, 1], tWeapon.activeSelf);
		}
		LevelHarness.NoErrors();
	}

	[Fact]
	public void AnEasterEggIsThrownAndExplodesHurtingWhatIsNear()
	{
		PlayerScript tPlayer = StartLevel2(() => Own("EasterEgg"));
		Steps.Run("key:6");
		Steps.Run("wait:1");
		Assert.Equal("EasterEgg", GameData.player.currentWeapon);
		EnemyScript tNear = SpawnInSight(tPlayer, 8f);
		EnemyScript tFar = SpawnInSight(tPlayer, 50f);

		Steps.Run("mouse:0");
		Assert.Equal(4, GameData.player.ammoList["EasterEgg"]);
		Steps.Run("wait:2");
		Assert.True(tNear.GetHealth() < 45f);
		Assert.Equal(45f, tFar.GetHealth());
		LevelHarness.NoErrors();
	}

	public class DamageRecorder : MonoBehaviour
	{
		public float damage;
		void Damage(DamageInfo aInfo) { damage = aInfo.damage; }
	}

	[Fact]
	public void AnEggsBlastHurtsEachColliderFromTheEggsOwnDamage()
	{
		StartLevel2();
		Vector3 tBlast = new Vector3(0, 50, -200);
		DamageRecorder[] tHit = new DamageRecorder[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject tWall = new GameObject("Wall" + i);
			tWall.layer = LayerMask.NameToLayer("Buildings");
			tWall.transform.position = tBlast + new Vector3(2 + 2 * i, 0, 0);
			tWall.AddComponent<BoxCollider>();
			tHit[i] = tWall.AddComponent<DamageRecorder>();
		}
		GameObject tEgg = new GameObject("Egg");
		tEgg.transform.position = tBlast;
		tEgg.AddComponent<Rigidbody>().useGravity = false;
		tEgg.AddComponent<GrenadeScript>().Explode(Vector3.up, "Wall0");

		// The damage grows with the distance (0.1 of the egg's damage per unit), from the egg's own damage each time.
		float tEggDamage = Data.Shared["Weapons"].d["EasterEgg"].d["Damage"].f;
		Assert.Equal(2 * 0.1f * tEggDamage, tHit[0].damage, 3);
		Assert.Equal(4 * 0.1f * tEggDamage, tHit[1].damage, 3);
	}

	[Fact]
	public void MeleeHitsWhatIsInReachButNotDuringABFGSmash()
	{
		PlayerScript tPlayer = StartLevel2(() => Own("BFG"));
		Scripts.levelScript.SpawnNewEnemy("Leprechaun", tPlayer.transform.position + tPlayer.transform.forward * 1.5f + Vector3.up * 0.5f, 180, "A");
		Scripts.levelScript.SpawnNewEnemy("Leprechaun", tPlayer.transform.position + tPlayer.transform.forward * 4f + Vector3.up * 0.5f, 180, "A");
		Transform tEnemies = GameObject.Find("Enemies").transform;
		EnemyScript tInReach = tEnemies.GetChild(0).GetComponent<EnemyScript>();
		EnemyScript tOutOfReach = tEnemies.GetChild(1).GetComponent<EnemyScript>();

		Steps.Run("axis:Melee=1");
		Assert.Equal(10f, tInReach.GetHealth());   // 45 - 35
		Assert.Equal(45f, tOutOfReach.GetHealth());

		// A melee pressed while the BFG smashes does not cut the smash off: it lands, and then the player
		// walks and smashes again.
		Steps.Run("key:5");
		Steps.Run("wait:1");
		Steps.Run("mouse:0");
		Steps.Run("axis:Melee=1");
		Steps.Run("wait:1.5");
		Assert.True(tOutOfReach.GetHealth() <= 0f);
		Vector3 tStart = tPlayer.transform.position;
		Steps.Run("key:W:25");
		Assert.True((tPlayer.transform.position - tStart).magnitude > 3f);
		Steps.Run("wait:1");
		Steps.Run("mouse:0");
		Assert.Equal(8, GameData.player.ammoList["BFG"]);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void TheSniperScopeShowsAndALethalLongShotRunsTheKillCamUntilItEndsOrSpaceIsPressed()
	{
		PlayerScript tPlayer = StartLevel2(() => Own("Sniper"));
		Steps.Run("key:4");
		Steps.Run("wait:1");

		Input.SetMouseButton(1, true);
		Runtime.Run(2);
		Assert.True(GameData.sniperZoomActive);
		Assert.True(Overlay("OverlayScope"));
		Assert.False(Scripts.interfaceScript.interfacePanelScript.crosshair.activeSelf);
		Assert.True(PlayerScript.isInFirstPerson);
		Assert.Equal(10f, tPlayer.GetActiveCamera().fov);

		// A head shot that kills from 30 units: slow motion on the bullet, the player out of harm's way.
		EnemyScript tTarget = SpawnInSight(tPlayer, 30f, 0f, true);
		Steps.Run("mouse:0");
		Assert.True(GameData.killCamMode);
		Assert.Equal(0.2f, Time.timeScale);
		Assert.True(GameData.disableInput);
		tPlayer.SendMessage("Damage", 50f);
		Assert.Equal(100f, tPlayer.health);
		for (int i = 0; i < 300 && GameData.killCamMode; i++)
			Runtime.Step();
		Assert.False(GameData.killCamMode);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GameData.disableInput);
		Assert.True(tTarget.GetHealth() <= 0f);
		// The scope is dropped with the kill cam, and the view is the third person it was scoped from.
		Assert.False(Overlay("OverlayScope"));
		Assert.False(PlayerScript.isInFirstPerson);

		// Scoped again, the next one is cut short with Space near the end of its kill shot (back at full speed,
		// a few frames before it would end), which does not jump.
		Input.ClearAll();
		Steps.Run("wait:1.5");
		Input.SetMouseButton(1, true);
		Runtime.Run(2);
		tTarget = SpawnInSight(tPlayer, 30f, 0f, true);
		Steps.Run("mouse:0");
		Assert.True(GameData.killCamMode);
		Transform tKillCam = GameObject.Find("KillCamera_Prefab(Clone)").transform;
		for (int i = 0; i < 300 && (tKillCam.parent != null || Time.timeScale < 1f); i++)
			Runtime.Step();
		Runtime.Run(8);
		Assert.True(GameData.killCamMode);
		float tGround = tPlayer.transform.position.y;
		Input.SetKey(KeyCode.Space, true);
		Runtime.Step();
		Assert.False(GameData.killCamMode);
		Assert.Equal(1f, Time.timeScale);
		Runtime.Run(10);
		Assert.Equal(tGround, tPlayer.transform.position.y, 2);
		Input.ClearAll();
		Runtime.Run(2);
		Assert.False(Overlay("OverlayScope"));
		Assert.True(Scripts.interfaceScript.interfacePanelScript.crosshair.activeSelf);

		// The kill cam after that one holds its slow motion until its own kill shot.
		Steps.Run("wait:1.5");
		Input.SetMouseButton(1, true);
		Runtime.Run(2);
		SpawnInSight(tPlayer, 30f, 0f, true);
		Steps.Run("mouse:0");
		tKillCam = GameObject.Find("KillCamera_Prefab(Clone)").transform;
		for (int i = 0; i < 300 && GameData.killCamMode && tKillCam.parent != null; i++)
		{
			Assert.Equal(0.2f, Time.timeScale);
			Runtime.Step();
		}
		Assert.True(GameData.killCamMode);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void TheKillCamNeedsALethalHeadShotFromAfarThroughTheScopeAndTheOptionOn()
	{
		PlayerScript tPlayer = StartLevel2(() => Own("Sniper"));
		Steps.Run("key:4");
		Steps.Run("wait:1");
		Input.SetMouseButton(1, true);

		// Close by (under 20 units), at the body, at a wall that stands at the root of the scene, or with kill
		// cams skipped in the options: only the shot.
		Action[] tSetUps = {
			() => SpawnInSight(tPlayer, 12f, 0f, true),
			() => SpawnInSight(tPlayer, 30f),
			() => {
				Transform tView = tPlayer.GetActiveCamera().transform;
				new GameObject("Wall").AddComponent<BoxCollider>().transform.position = tView.position + tView.forward * 30f;
			},
			() => { GameData.skipKillCam = true; SpawnInSight(tPlayer, 30f, 0f, true); },
		};
		foreach (Action tSetUp in tSetUps)
		{
			Runtime.Run(60);
			Assert.True(GameData.sniperZoomActive);
			tSetUp();
			int tAmmo = GameData.player.ammoList["Sniper"];
			Input.SetMouseButton(0, true);
			Runtime.Step();
			Input.SetMouseButton(0, false);
			Assert.Equal(tAmmo - 1, GameData.player.ammoList["Sniper"]);
			Assert.False(GameData.killCamMode);
			Assert.Equal(1f, Time.timeScale);
		}
		LevelHarness.NoErrors();
	}

	[Fact]
	public void DamageLowersHealthShowsTheLowHealthOverlayUnder20AndAtZeroTheGameIsOver()
	{
		PlayerScript tPlayer = StartLevel2();

		// Enemy shots and blows send the player "Damage" with an amount.
		tPlayer.SendMessage("Damage", 50f);
		Assert.Equal(50f, GameData.player.health);
		Assert.True(Overlay("OverlayBlood"));
		Runtime.Step();
		Assert.False(Overlay("OverlayLowHealth"));

		tPlayer.SendMessage("Damage", 35f);
		Runtime.Step();
		Assert.Equal(15f, GameData.player.health);
		Assert.True(Overlay("OverlayLowHealth"));

		tPlayer.SendMessage("Damage", 20f);
		Assert.True(tPlayer.IsDead());
		Assert.False(Data.pausingAllowed);
		Steps.Run("wait:2.5");
		Assert.True(Scripts.interfaceScript.gameOverPanel.activeSelf);
		Assert.False(Scripts.interfaceScript.interfacePanel.activeSelf);
		Assert.False(Overlay("OverlayLowHealth"));
		LevelHarness.NoErrors();
	}

	[Fact]
	public void AFirstPersonDeathIsSeenFromOutsideAndHappensOnce()
	{
		PlayerScript tPlayer = StartLevel2();
		Steps.Run("key:LeftShift");
		Steps.Run("wait:1");
		tPlayer.SendMessage("Damage", 100f);
		Runtime.Step();
		Assert.True(tPlayer.IsDead());
		Assert.False(PlayerScript.isInFirstPerson);
		int tDecals = 0;
		foreach (Transform tEffect in LevelScript.effectGroup.transform)
			if (tEffect.name.StartsWith("BloodDecal", StringComparison.Ordinal))
				tDecals++;
		Assert.Equal(1, tDecals);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void APitchCarriedIntoFirstPersonKeepsItsSign()
	{
		PlayerScript tPlayer = StartLevel2();
		Steps.Run("axis:Mouse Y=-1:10");   // the third-person camera looks down
		Assert.True(tPlayer.GetActiveCamera().transform.forward.y < -0.1f);

		// The switch frame itself and the frames after it: the first-person camera looks down, steadily.
		Input.SetKey(KeyCode.LeftShift, true);
		Runtime.Step();
		Input.ClearAll();
		Transform tView = tPlayer.GetActiveCamera().transform;
		Assert.Equal("FPSCamera", tView.name);
		float tPitch = tView.forward.y;
		Assert.True(tPitch < -0.1f);
		Runtime.Run(5);
		Assert.Equal(tPitch, tView.forward.y, 3);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void TheIdleClipsTimeIsCarriedAcrossAViewSwitch()
	{
		PlayerScript tPlayer = StartLevel2();
		Animation tTPS = tPlayer.transform.Find("TPSPlayer").animation;
		for (int i = 0; i < 100 && (!tTPS.IsPlaying("Idle") || tTPS["Idle"].time < 0.5f || tTPS["Idle"].time > 0.6f); i++)
			Runtime.Step();
		float tTime = tTPS["Idle"].time;
		Steps.Run("key:LeftShift");
		Animation tFPS = tPlayer.GetActiveCamera().transform.Find("CandyArms_Prefab").animation;
		for (int i = 0; i < 100 && (!tFPS.IsPlaying("Idle") || tFPS["Idle"].time < 0.25f || tFPS["Idle"].time > 0.35f); i++)
			Runtime.Step();
		float tTimeFPS = tFPS["Idle"].time;

		// Back in each view, its idle goes on from where it was left, not from 0.
		Steps.Run("key:RightShift");
		Assert.True(tTPS.IsPlaying("Idle"));
		Assert.InRange(tTPS["Idle"].time, tTime, tTime + 0.1f);
		Steps.Run("key:LeftShift");
		Assert.True(tFPS.IsPlaying("Idle"));
		Assert.InRange(tFPS["Idle"].time, tTimeFPS, tTimeFPS + 0.1f);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void AFirstPersonWeaponSwitchLocksOnlyWhileItsClipPlays()
	{
		PlayerScript tPlayer = StartLevel2();
		Steps.Run("key:LeftShift");
		Steps.Run("wait:1");
		Steps.Run("key:1");

		// The switch clip plays at 2.5: once it is over (length / 2.5) the next key is taken.
		Runtime.RunSeconds(tPlayer.GetActiveCamera().transform.Find("CandyArms_Prefab").animation["SwitchWeapon"].length / 2.5f + 0.05f);
		Steps.Run("key:3");
		Steps.Run("wait:1");
		Assert.Equal("RocketLauncher", GameData.player.currentWeapon);
		foreach (GameObject tWeapon in GameData.player.TPSWeapons)
			Assert.Equal(tWeapon.GetComponent<WeaponScript>().pGunName == "RocketLauncher", tWeapon.activeSelf);
		LevelHarness.NoErrors();
	}
}
