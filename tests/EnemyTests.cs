using System;
using UnityEngine;
using Xunit;

// Enemies as the game spawns them (LevelScript.SpawnNewEnemy, with the enemy's settings scaled by the
// difficulty), each in a level started from the menu: it sees the player, closes in or keeps its range and
// hurts the player; it takes the player's shots (fired with the mouse, aimed with the mouse axes) on head
// and body, and dies with its score, kill count, combo step and map icon. Then the enemy projectiles.
public class EnemyTests
{
	static Transform Player { get { return GameData.player.playerScript.transform; } }
	static float Health { get { return GameData.player.health; } }

	// Starts the level, switches to the SMG (key 1; or picks up the sniper rifle and takes it, key 4) and to
	// first person (Shift), lets the player land and spawns one enemy at anOffset from the player, facing
	// back along -z (or at anAngle, with a walk-to point).
	static EnemyScript Spawn(string anEnemy, Vector3 anOffset, string aDifficulty, bool aSniper = false)
	{
		return Spawn(anEnemy, anOffset, aDifficulty, 180f, Vector3.zero, aSniper);
	}

	static EnemyScript Spawn(string anEnemy, Vector3 anOffset, string aDifficulty, float anAngle, Vector3 aWalkTo, bool aSniper = false, int aLevel = 1)
	{
		LevelHarness.StartLevel(aLevel, aDifficulty);
		if (aSniper)
			GameData.player.playerScript.PickUp("SniperRifle");
		Steps.Run(aSniper ? "key:4" : "key:1");
		Steps.Run("key:LeftShift");
		Steps.Run("wait:1");
		Scripts.levelScript.SpawnNewEnemy(anEnemy, Player.position + anOffset, anAngle, "A1", aWalkTo);
		Runtime.Step();
		return GameObject.Find("Enemies").transform.GetChild(0).GetComponent<EnemyScript>();
	}

	// Frames until aDone holds (false when it never did within aSeconds).
	static bool RunUntil(Func<bool> aDone, float aSeconds)
	{
		for (int i = 0; i < aSeconds / Runtime.FrameTime; i++)
		{
			if (aDone())
				return true;
			Runtime.Step();
		}
		return aDone();
	}

	// What a player does: turns the camera (the gumship's on level 5) onto the named collider with the mouse
	// axes and, while the crosshair is on it, holds the mouse button, until aDone holds.
	static bool ShootAt(Component anEnemy, string aPart, Func<bool> aDone, float aSeconds = 4f, int aButton = 0)
	{
		return ShootAt(anEnemy.transform.Find(aPart).collider, aDone, aSeconds, aButton);
	}

	static bool ShootAt(Collider aTarget, Func<bool> aDone, float aSeconds = 4f, int aButton = 0)
	{
		bool tDone = false;
		for (int i = 0; i < aSeconds / Runtime.FrameTime && !(tDone = aDone()); i++)
		{
			Camera tCam = Data.level == 5 ? GameData.player.playerScript.GetComponentInChildren<GumshipWeaponScript>().cam : GameData.player.playerScript.GetActiveCamera();
			Vector3 tLocal = tCam.transform.InverseTransformDirection(aTarget.bounds.center - tCam.transform.position);
			Ray tAim = tCam.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f));
			RaycastHit tHit;
			bool tOnTarget = Physics.Raycast(tAim, out tHit, 1000f, ~(1 << GameData.playerLayer | 1 << LayerMask.NameToLayer("Trigger") | 1 << LayerMask.NameToLayer("InvisibleWall"))) && tHit.collider == aTarget;
			Input.ClearAll();
			Input.SetAxis("Mouse X", (float)Math.Atan2(tLocal.x, tLocal.z) * Mathf.Rad2Deg / GameData.sensitivity);
			Input.SetAxis("Mouse Y", (float)Math.Atan2(tLocal.y, new Vector2(tLocal.x, tLocal.z).magnitude) * Mathf.Rad2Deg / GameData.sensitivity);
			Input.SetMouseButton(aButton, tOnTarget);
			Runtime.Step();
		}
		Input.ClearAll();
		Runtime.Step();
		return tDone;
	}

	static int ActiveEnemies { get { return GameObject.Find("EnemyManager").GetComponent<EnemyManager>().GetActiveEnemies(); } }

	static bool HasMapIcon(Component anEnemy) { return anEnemy.transform.Find("MapIconOpponent(Clone)") != null; }

	// A kill as the level counts it: the score (with any headshot bonus), one active enemy less, the combo
	// counter one up, the map icon gone.
	static void AssertKilled(Component anEnemy, int aScore)
	{
		Assert.Equal(aScore, GameData.player.score);
		Assert.Equal(0, ActiveEnemies);
		Assert.Equal(1, GameData.currentKillComboCounter);
		Assert.True(anEnemy == null || !HasMapIcon(anEnemy));
	}

	[Fact]
	public void LeprechaunThrowsCookiesWalksInToMeleeAndDiesByTheGun()
	{
		LeprechaunScript tLep = (LeprechaunScript)Spawn("Leprechaun", new Vector3(0, 0, 10), "Difficult");
		Assert.Equal(60f * 1.5f, tLep.GetHealth());
		Assert.True(HasMapIcon(tLep));
		Assert.Equal(1, ActiveEnemies);

		// In throwing range it walks in and throws: the cookie takes RangedDamage x DamageMultiplier.
		Assert.True(RunUntil(() => GameObject.Find("Projectile_Cookie_Prefab(Clone)") != null, 3f));
		Assert.Equal(LeprechaunScript.STATE.WALKANDTHROW, tLep.pState);
		Assert.True(RunUntil(() => Health < 100f, 2f));
		Assert.Equal(100f - 8f * 1.5f, Health);

		// Close in, it runs to melee and strikes for MeleeDamage x DamageMultiplier.
		Assert.True(RunUntil(() => tLep.pState == LeprechaunScript.STATE.MELEEATTACK, 5f));
		float tBefore = Health;
		Assert.True(RunUntil(() => Health < tBefore, 3f));
		Assert.Equal(tBefore - 10f * 1.5f, Health);

		// The player's shots: a body hit reacts, and the kill at close range gibs it for its score.
		Assert.True(ShootAt(tLep, "BodyProxy", () => tLep.GetHealth() < 90f));
		Assert.Equal(LeprechaunScript.STATE.HIT, tLep.pState);
		Assert.True(ShootAt(tLep, "BodyProxy", () => tLep.GetHealth() <= 0f));
		Assert.Equal(LeprechaunScript.STATE.DYING, tLep.pState);
		AssertKilled(tLep, 100);
	}

	[Fact]
	public void TorbbitChargesInToMelee()
	{
		TorbbitScript tTorbbit = (TorbbitScript)Spawn("Torbbit", new Vector3(0, 0, 10), "Heroic");
		Assert.Equal(40f * 2f, tTorbbit.GetHealth());

		// It charges at once and covers the 10 units at its run speed, then strikes for MeleeDamage x 2.
		Assert.Equal(TorbbitScript.STATE.RUNTOPLAYER, tTorbbit.pState);
		Assert.True(RunUntil(() => tTorbbit.pState == TorbbitScript.STATE.MELEEATTACK, 2f));
		Assert.True(RunUntil(() => Health < 100f, 3f));
		Assert.Equal(100f - 15f * 2f, Health);

		Assert.True(ShootAt(tTorbbit, "BodyProxy", () => tTorbbit.GetHealth() <= 0f));
		AssertKilled(tTorbbit, 80);
	}

	[Fact]
	public void CupCakeGirlStandsToFireRocketsThenWalksInToMelee()
	{
		CupCakeGirlScript tGirl = (CupCakeGirlScript)Spawn("CupCakeGirl", new Vector3(0, 0, 12), "Easy");
		Vector3 tStart = tGirl.transform.position;

		// In range with her gun ready she stands and fires a rocket: RangedDamage x 0.5.
		Assert.Equal(CupCakeGirlScript.STATE.IDLEANDFIRE, tGirl.pState);
		Assert.True(RunUntil(() => GameObject.Find("Projectile_CupCakeGirlRocket_Prefab(Clone)") != null, 2f));
		Assert.True(Vector3.Distance(tStart, tGirl.transform.position) < 0.5f);
		Assert.True(RunUntil(() => Health < 100f, 3f));
		Assert.Equal(100f - 20f * 0.5f, Health);

		// While the gun cools down she walks in and strikes: MeleeDamage x 0.5.
		Assert.True(RunUntil(() => tGirl.pState == CupCakeGirlScript.STATE.MELEEATTACK, 6f));
		Assert.True(RunUntil(() => Health < 90f, 3f));
		Assert.Equal(90f - 12f * 0.5f, Health);

		Assert.True(ShootAt(tGirl, "BodyProxy", () => tGirl.GetHealth() <= 0f));
		AssertKilled(tGirl, 200);
	}

	[Fact]
	public void CherubFliesKeepsItsRangeShootsArrowsAndLosesItsHead()
	{
		// Spawned 36 away, beyond its firing range (30): it flies in, then stays in range, out of melee,
		// and fires an arrow.
		CherubScript tCherub = (CherubScript)Spawn("Cherub", new Vector3(0, 0, 36), "Average", true);
		Runtime.Step();
		Assert.Equal(CherubScript.STATE.FLYTOPLAYER, tCherub.pState);
		Assert.True(RunUntil(() => GameObject.Find("Projectile_Arrow_Prefab(Clone)") != null, 8f));
		Assert.Equal(CherubScript.STATE.IDLEANDFIRE, tCherub.pState);
		// Firing, it faces the player, who stands lower than it floats.
		Vector3 tToPlayer = Player.position - tCherub.transform.position;
		Assert.True(tToPlayer.y < -0.5f, "height " + tToPlayer.y);
		Assert.True(Vector3.Angle(new Vector3(tToPlayer.x, 0f, tToPlayer.z), tCherub.transform.forward) < 0.5f);
		float tDistance = Vector3.Distance(Player.position, tCherub.transform.position);
		Assert.True(tDistance < 30f && tDistance > 8f);
		Assert.True(RunUntil(() => Health < 100f, 3f));
		Assert.Equal(100f - 10f, Health);
		Assert.True(tCherub.transform.position.y > 0.8f);

		// One sniper round in the head: a head shot, with its bonus.
		Assert.True(ShootAt(tCherub, "HeadProxy", () => tCherub.GetHealth() <= 0f));
		Assert.Equal(14, GameData.player.ammoList["Sniper"]);
		AssertKilled(tCherub, 150 + Data.Shared["Misc"].d["HeadShotBonusScore"].i);
	}

	[Fact]
	public void CandyAppleCripFiresUziBurstsWalkingAndStrikesInMelee()
	{
		CandyAppleCripScript tCrip = (CandyAppleCripScript)Spawn("CandyAppleCrip", new Vector3(0, 0, 12), "Easy");

		// Walking in, it fires four-shot bursts from both hands: each hit is RangedDamage x 0.5.
		Assert.Equal(CandyAppleCripScript.STATE.WALKANDFIRE, tCrip.pState);
		int tBullets = 0;
		RunUntil(() => { for (GameObject b; (b = GameObject.Find("Projectile_UziBullet_Prefab(Clone)")) != null; tBullets++) b.name = "Counted"; return false; }, 1.5f);
		Assert.Equal(4, tBullets);

		// Close in, it strikes: MeleeDamage x 0.5, after the bursts on the way in.
		Assert.True(RunUntil(() => tCrip.pState == CandyAppleCripScript.STATE.MELEEATTACK, 6f));
		float tBefore = Health;
		Assert.True(tBefore < 100f);
		Assert.Equal(0f, (100f - tBefore) % (3f * 0.5f));
		Assert.True(RunUntil(() => Health <= tBefore - 15f * 0.5f, 3f));

		Assert.True(ShootAt(tCrip, "BodyProxy", () => tCrip.GetHealth() <= 0f));
		AssertKilled(tCrip, 250);
	}

	[Fact]
	public void HuggyBearThrowsBerriesAndStrikesInMelee()
	{
		HuggyBearScript tBear = (HuggyBearScript)Spawn("HuggyBear", new Vector3(0, 0, 12), "Easy");

		Assert.True(RunUntil(() => GameObject.Find("Projectile_Berry_Prefab(Clone)") != null, 2f));
		Assert.True(RunUntil(() => Health < 100f, 3f));
		Assert.Equal(100f - 12f * 0.5f, Health);

		Assert.True(RunUntil(() => tBear.pState == HuggyBearScript.STATE.MELEEATTACK, 8f));
		float tBefore = Health;
		Assert.True(RunUntil(() => Health <= tBefore - 20f * 0.5f, 3f));

		Assert.True(ShootAt(tBear, "BodyProxy", () => tBear.GetHealth() <= 0f, 6f));
		AssertKilled(tBear, 300);
	}

	[Fact]
	public void CreampuffJumpRollsAtThePlayerAndExplodes()
	{
		CreampuffScript tPuff = (CreampuffScript)Spawn("Creampuff", new Vector3(0, 0, 10), "Easy");

		// A body hit makes it stagger; then it jump-rolls in and blows up beside the player, which
		// counts as a kill without score.
		Assert.True(ShootAt(tPuff, "BodyProxy", () => tPuff.GetHealth() < 150f * 0.75f));
		Assert.True(RunUntil(() => tPuff.pState == CreampuffScript.STATE.JUMPROLL, 1f));
		Assert.True(RunUntil(() => tPuff.pState == CreampuffScript.STATE.ROLL, 2f));
		Assert.True(RunUntil(() => tPuff == null, 3f));
		Assert.Equal(100f - 25f * 0.5f, Health);
		Assert.Equal(0, GameData.player.score);
		Assert.Equal(0, ActiveEnemies);
	}

	[Fact]
	public void GunnerBearTurnsItsTurretFiresRocketsAndIsHitApartFromTheTurret()
	{
		GunnerBearScript tGunner = (GunnerBearScript)Spawn("GunnerBear", new Vector3(3, 0, 15), "Easy");
		Transform tTurret = tGunner.transform.Find("GunTurretProxy");

		// The turret turns until its barrel (-up) points at the player, winds up and fires two rockets:
		// RangedDamage x 0.5 each.
		Assert.True(RunUntil(() => tGunner.pState == GunnerBearScript.STATE.RECUPERATE, 10f));
		Vector3 tBarrel = -tTurret.up, tToPlayer = Player.position - tTurret.position;
		Assert.True(Vector3.Angle(new Vector3(tBarrel.x, 0, tBarrel.z), new Vector3(tToPlayer.x, 0, tToPlayer.z)) < 1f);
		Assert.True(RunUntil(() => Health <= 100f - 2 * 25f * 0.5f, 2f));

		// A hit on the turret is the turret's, not the bear's; the bear dies on its own for the score and
		// the turret goes on taking hits until it blows up, without a second kill.
		float tTurretHealth = tGunner.GetHealth();
		Assert.True(ShootAt(tGunner, "GunTurretProxy", () => tGunner.GetHealth() < tTurretHealth));
		Assert.NotEqual(GunnerBearScript.STATE.DEAD, tGunner.pState);
		Assert.True(ShootAt(tGunner, "BearProxy", () => tGunner.pState == GunnerBearScript.STATE.DEAD));
		Assert.True(tGunner.GetHealth() > 0f);
		AssertKilled(tGunner, 400);
		Assert.True(ShootAt(tGunner, "GunTurretProxy", () => tGunner.GetHealth() <= 0f, 6f));
		Assert.Null(tTurret.collider);
		Assert.Equal(400, GameData.player.score);
		Assert.Equal(0, ActiveEnemies);
	}

	// Just off the line behind its turret, the player's yaw (-179.6) and the turret's (180) lie on either side
	// of the seam at 180 degrees: it still fires.
	[Fact]
	public void GunnerBearFiresAtAPlayerRightBehindItsTurret()
	{
		GunnerBearScript tGunner = (GunnerBearScript)Spawn("GunnerBear", new Vector3(0.1f, 0, 15), "Easy");
		Assert.True(RunUntil(() => tGunner.pState == GunnerBearScript.STATE.RECUPERATE, 10f));
	}

	[Fact]
	public void EnemyGumShipFliesToItsPointTurnsToThePlayerAndFiresSalvos()
	{
		Vector3 tPoint = new Vector3(0, 4, 20);
		EnemyGumShipScript tShip = (EnemyGumShipScript)Spawn("EnemyGumShip", new Vector3(10, 4, 28), "Easy", 0f, tPoint);

		Assert.Equal(EnemyGumShipScript.STATE.INITMOVE, tShip.pState);
		Assert.True(RunUntil(() => tShip.pState == EnemyGumShipScript.STATE.IDLE, 10f));
		Assert.True((tShip.transform.position - tPoint).sqrMagnitude <= 2f);

		// Facing away at first, it turns to the player and fires a salvo: RangedDamage x 0.5 a bullet.
		Assert.True(RunUntil(() => tShip.pState == EnemyGumShipScript.STATE.FIRE, 10f));
		Vector3 tToPlayer = Player.position - tShip.transform.position;
		Assert.True(Vector2.Angle(new Vector2(tShip.transform.forward.x, tShip.transform.forward.z), new Vector2(tToPlayer.x, tToPlayer.z)) < 0.5f);
		Assert.True(RunUntil(() => tShip.pState == EnemyGumShipScript.STATE.AIMING, 3f));
		Assert.True(Health < 100f);
		Assert.Equal(0f, (100f - Health) % (4f * 0.5f));

		Assert.True(ShootAt(tShip, "BodyProxy", () => tShip.GetHealth() <= 0f, 6f));
		Assert.Equal(EnemyGumShipScript.STATE.DEAD, tShip.pState);
		AssertKilled(tShip, 300);
		Assert.True(RunUntil(() => tShip == null, 3.1f));
	}

	[Fact]
	public void GiantCherubFliesInOnLevel5AndShootsBigArrowsAtTheGumship()
	{
		LevelHarness.StartLevel(5, "Easy");
		Vector3 tShip = Player.position, tPoint = tShip + new Vector3(0, 0, 35);
		Scripts.levelScript.SpawnNewEnemy("CherubGiantLevel5", tShip + new Vector3(10, 0, 45), 0, "B", tPoint);
		Runtime.Step();
		GiantCherubScript tGiant = GameObject.Find("Enemies").transform.GetChild(0).GetComponent<GiantCherubScript>();
		Assert.Equal(600f * 0.75f, tGiant.GetHealth());
		Assert.Equal(4f, tGiant.transform.localScale.x);

		// It flies to its point at its move speed, turns to the ship and fires a big arrow into it.
		Assert.Equal(GiantCherubScript.STATE.INITMOVE, tGiant.pState);
		Assert.True(RunUntil(() => tGiant.pState != GiantCherubScript.STATE.INITMOVE, 10f));
		Assert.True(RunUntil(() => GameObject.Find("Projectile_ArrowBig_Prefab(Clone)") != null, 5f));
		Assert.Equal(GiantCherubScript.STATE.IDLEANDFIRE, tGiant.pState);
		Assert.True(RunUntil(() => Health < 100f, 2f));
		Assert.Equal(100f - 15f * 0.5f, Health);

		// The gumship's rockets (right mouse) bring it down for its score.
		Assert.True(ShootAt(tGiant, "BodyProxy", () => tGiant.GetHealth() <= 0f, 8f, 1));
		AssertKilled(tGiant, 1000);
	}

	[Fact]
	public void ALeprechaunBlockedByFudgeEvadesInsteadOfWadingIn()
	{
		// Level 4's fudge (x 4..8, z 17..23) lies between it and the player, who is out of its throwing range.
		LeprechaunScript tLep = (LeprechaunScript)Spawn("Leprechaun", new Vector3(6, 0, 24.5f), "Easy", 180f, Vector3.zero, false, 4);
		Assert.True(RunUntil(() => tLep.pState == LeprechaunScript.STATE.EVADE, 1f));
		Assert.False(RunUntil(() => { Vector3 p = tLep.transform.position; return p.x > 4f && p.x < 8f && p.z > 17f && p.z < 23f; }, 3f));
	}

	[Fact]
	public void AnArrowFliesAtItsScaledSpeedAndCanBeShotDown()
	{
		Spawn("Cherub", new Vector3(0, 0, 28), "Heroic", true);

		// The arrow flies Speed x ProjectileSpeedMultiplier a frame; one sniper round takes it out of the air
		// before it reaches the player.
		GameObject tArrow = null;
		Assert.True(RunUntil(() => (tArrow = GameObject.Find("Projectile_Arrow_Prefab(Clone)")) != null, 3f));
		Vector3 tFrom = tArrow.transform.position;
		Runtime.Step();
		Assert.Equal(0.8f * 1.4f, Vector3.Distance(tFrom, tArrow.transform.position), 3);
		Assert.True(ShootAt(tArrow.collider, () => tArrow == null, 1f));
		Assert.Equal(14, GameData.player.ammoList["Sniper"]);
		Assert.Equal(100f, Health);
	}
}
