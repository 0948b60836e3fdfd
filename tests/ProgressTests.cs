using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Pickups, hidden packages and the jetpack, cupcakes, kill combos and the horde waves, played in levels
// started from the host's menu (tests/content gives the pickup spots, spawners and walk-to points).
public class ProgressTests : IDisposable
{
	// Run state kept in GameData outlives the engine's reset between tests (which sends no OnDestroy, so
	// EnemyManager does not clear the combo): each test starts and ends without a combo or a cut-scene running.
	public ProgressTests()
	{
		Dispose();
	}

	public void Dispose()
	{
		GameData.showKillComboCounter = false;
		GameData.currentKillComboCounter = 0;
		GameData.killComboCounterTimeLeft = -1f;
		GameData.InCutScene = false;
		GameData.playerInvulnerable = false;
	}

	[Fact]
	public void APickupInReachIsCollectedAndIsNotPlacedAgainAfterARetry()
	{
		// Level 4: Health at (3, 0, 16), Ammo at (-3, 0, 40), fudge that hurts at x 4..8, z 17..23.
		LevelHarness.StartLevel(4);
		Steps.Run("key:D:40");
		Steps.Run("key:W:115");   // into the fudge, passing the health pickup 3 units away
		Steps.Run("wait:0.6");
		Assert.True(GameData.player.health < 100f);
		Assert.NotNull(GameObject.Find("PickUp_Health_001"));

		Steps.Run("key:A:20");
		Steps.Run("key:S:12");    // within 2 units of it
		Assert.Equal(100f, GameData.player.health);
		Assert.Null(GameObject.Find("PickUp_Health_001"));
		Assert.Equal("HEALTH | Fully healed", Notice());

		// Dying in the fudge and retrying: the health pickup is not placed again, the ammo still is.
		Steps.Run("key:D:20");
		Steps.Run("key:W:10");
		Steps.Run("wait:8");
		Assert.True(Scripts.interfaceScript.gameOverPanel.activeSelf);
		Steps.Run("RetryButton");
		Steps.Run("wait:4");
		Assert.Null(GameObject.Find("PickUp_Health_001"));
		Assert.NotNull(GameObject.Find("PickUp_Ammo_001"));
	}

	[Fact]
	public void TheLastHiddenPackageUnlocksTheJetpackWhichTheSaveKeepsForTheNextStart()
	{
		// Level 2: a hidden package at (6, 0, 4); all the others were found before.
		LevelHarness.StartLevel(2);
		int tTotal = Data.Shared["Misc"].d["NumHiddenPackages"].i;
		for (int i = 1; i < tTotal; i++)
			GameData.obtainedHiddenPackages.Add(new DicEntry("L9" + i));
		InterfacePanel tHud = Scripts.interfaceScript.interfacePanelScript;
		Steps.Run("key:D:39");
		Assert.False(GameData.jetpack);
		Steps.Run("key:W:25");

		Assert.True(GameData.jetpack);
		Assert.Contains(GameData.obtainedHiddenPackages, e => e.s == "L2001");
		Assert.True(tHud.message.activeSelf);
		Assert.StartsWith("You found all the hidden presents!", tHud.message.transform.Find("MessageLabel").GetComponent<UILabel>().text);
		Steps.Run("MessageCloseButton");
		Assert.True(tHud.jetpack.activeSelf);

		// The level's end saves the progress.
		Data.cheats = true;
		Steps.Run("key:Comma");

		// The next start reads the save: the package is not placed again and the jetpack lifts the player.
		LevelHarness.Boot(Application.persistentDataPath);
		LevelHarness.Play(2);
		Assert.True(GameData.jetpack);
		Assert.Equal(tTotal, GameData.obtainedHiddenPackages.Count);
		Steps.Run("key:D:39");
		Steps.Run("key:W:25");
		Assert.Equal(tTotal, GameData.obtainedHiddenPackages.Count);
		Assert.False(Scripts.interfaceScript.interfacePanelScript.message.activeSelf);
		Assert.True(Scripts.interfaceScript.interfacePanelScript.jetpack.activeSelf);
		Steps.Run("key:Space:40");
		Assert.True(GameData.player.playerScript.transform.position.y > 3f);
	}

	[Fact]
	public void ACupcakeWarnsTheCrosshairGibsWithoutScoreWhenShotAndScoresWhenCollected()
	{
		// Level 2: cupcakes at (-6, 0, 6) and (-3, 0, 3).
		LevelHarness.StartLevel(2);
		Crosshair tCrosshair = Scripts.interfaceScript.interfacePanelScript.crosshair.GetComponent<Crosshair>();
		Steps.Run("key:A:43");
		Assert.Equal("CrosshairShotgunOff", tCrosshair.crosshairSprite.spriteName);
		Steps.Run("axis:Mouse Y=-1:4");   // looking down at the first one
		Steps.Run("wait:0.1");
		Assert.Equal("CrosshairCannot", tCrosshair.crosshairSprite.spriteName);

		Steps.Run("mouse:0:5");
		Steps.Run("wait:0.2");
		Assert.Null(GameObject.Find("PickUp_CupCake_001"));
		Assert.Contains("PickUp_CupCake_001", GameData.player.obtainedPickUps);
		Assert.Equal(0, GameData.player.score);
		Assert.Equal("CrosshairShotgunOff", tCrosshair.crosshairSprite.spriteName);

		Steps.Run("key:D:24");
		Steps.Run("key:W:12");
		Assert.Null(GameObject.Find("PickUp_CupCake_002"));
		Assert.Equal(1000, GameData.player.score);
		Assert.Equal("CUPCAKE | Cupcake rescued", Notice());
	}

	[Fact]
	public void KillsWithinTheWindowBuildACounterWhoseEndPaysTheTierAndAHeadshotPaysItsBonus()
	{
		LevelHarness.StartLevel(2);
		InterfacePanel tHud = Scripts.interfaceScript.interfacePanelScript;
		for (int i = 0; i < 3; i++)
			Scripts.levelScript.SpawnNewEnemy("Leprechaun", new Vector3(-4 + 4 * i, 0.5f, 14), 180, string.Empty);
		Runtime.Run(5);
		List<Transform> tEnemies = Enemies();
		UILabel tCounter = tHud.killStreak.transform.Find("KillStreakCounter").GetComponent<UILabel>();

		Shoot(tEnemies[0], "BodyProxy", 1000f);
		Assert.Equal(100, GameData.player.score);
		Assert.False(tHud.killStreak.activeSelf);   // a lone kill shows no counter
		Shoot(tEnemies[1], "BodyProxy", 1000f);
		Assert.True(tHud.killStreak.activeSelf);
		Assert.Equal("2X", tCounter.text);
		Shoot(tEnemies[2], "HeadProxy", 50f);
		Assert.Equal("3X", tCounter.text);
		Assert.Equal(400, GameData.player.score);   // 3 kills of 100 and the headshot bonus of 100
		Assert.Equal("HEADSHOT | Bonus points", Notice());

		// The window (2.5 s) runs out: the triple kill tier pays 200 + 75 per kill.
		Steps.Run("wait:2.5");
		Assert.False(tHud.killStreak.activeSelf);
		Assert.Equal(825, GameData.player.score);
		Assert.Equal("TRIPLE KILL | +425", Notice());
		Assert.Equal(0, GameData.currentKillComboCounter);
	}

	[Fact]
	public void HordeWavesSpawnTheirSetsAndPickupsEndWhenClearedAndGoOnToRandomWaves()
	{
		// Level 6: Wave1 = [1000, HordeLeprechauns:A, 2000, HordeTorbbits:B:B], the leprechauns 500 ms apart and the
		// torbbits 300 ms apart; Spawner_A (-10, 1, 20), Spawner_B (10, 1, 20) walking to WalkTo_B (10, 0, 8).
		LevelHarness.StartLevel(6);
		Assert.True(GameData.hordeLevel);
		Data.cheats = true;   // the slash key kills every enemy
		Assert.Equal(0, GameData.currentWave);
		int tWaveFrame = -1;
		List<int> tSpawnFrames = new List<int>();
		float tClosestToWalkTo = float.MaxValue;
		for (int tFrame = 0; tFrame < 400; tFrame++)
		{
			Runtime.Step();
			if (tWaveFrame < 0 && GameData.currentWave == 1)
			{
				tWaveFrame = tFrame;
				Assert.Equal("WAVE 1 | Here they come", Notice());
			}
			List<Transform> tEnemies = Enemies();
			if (tEnemies.Count > tSpawnFrames.Count)
				tSpawnFrames.Add(tFrame);
			foreach (Transform tEnemy in tEnemies)
				if (tEnemy.GetComponent<TorbbitScript>() != null)
					tClosestToWalkTo = Mathf.Min(tClosestToWalkTo, Vector3.Distance(tEnemy.position, new Vector3(10, 0.4f, 8)));
		}
		Assert.Equal(1, GameData.currentWave);
		Assert.Equal(6, tSpawnFrames.Count);
		Assert.InRange(tSpawnFrames[0] - tWaveFrame, 49, 52);
		Assert.InRange(tSpawnFrames[1] - tSpawnFrames[0], 24, 27);
		Assert.InRange(tSpawnFrames[2] - tSpawnFrames[1], 24, 27);
		Assert.InRange(tSpawnFrames[3] - tSpawnFrames[0], 99, 102);
		Assert.InRange(tSpawnFrames[4] - tSpawnFrames[3], 15, 17);
		Assert.True(tClosestToWalkTo < 1f);

		// A wave ends when its enemies are dead; the next starts 3 s later with its notice.
		Steps.Run("key:Slash");
		Steps.Run("wait:0.1");
		Assert.Contains("WAVE 1 CLEARED", Notice());
		Steps.Run("wait:3");
		Assert.Equal(2, GameData.currentWave);
		Assert.Equal("WAVE 2 | Here they come", Notice());

		// Wave 3 puts an ammo pickup on spot A; wave 4 is drawn from the random waves.
		for (int i = 0; i < 40 && GameData.currentWave < 4; i++)
		{
			Steps.Run("wait:1");
			Steps.Run("key:Slash");
			if (GameData.currentWave == 3)
				Assert.Equal("PickUp_Ammo_001", GameObject.Find("Level6").transform.Find("PickUp_A").GetChild(0).name);
		}
		Match tStart = Regex.Match(Runtime.Log.FindLast(l => l.StartsWith("Starting next wave: 4")), "Actual wave: (\\d+)");
		Assert.InRange(int.Parse(tStart.Groups[1].Value), 4, 6);
	}

	// What a bullet does to the collider it hits.
	private static void Shoot(Transform anEnemy, string aCollider, float aDamage)
	{
		Transform tCollider = anEnemy.Find(aCollider);
		tCollider.gameObject.SendMessageUpwards("Damage", new DamageInfo(aCollider, aDamage, "Shotgun", Vector3.forward, tCollider.position));
		Runtime.Run(3);
	}

	private static List<Transform> Enemies()
	{
		List<Transform> tEnemies = new List<Transform>();
		foreach (Transform tEnemy in GameObject.Find("Enemies").transform)
			if (tEnemy.GetComponent<EnemyScript>() != null && tEnemy.GetComponent<EnemyScript>().GetHealth() > 0f)
				tEnemies.Add(tEnemy);
		return tEnemies;
	}

	// The HUD notice on screen: "HEADER | DESCRIPTION".
	private static string Notice()
	{
		Transform tPickUps = Scripts.interfaceScript.interfacePanelScript.pickUps.transform;
		Transform tNotice = tPickUps.GetChild(tPickUps.childCount - 1);
		return tNotice.Find("PickUpHeader").GetComponent<UILabel>().text + " | " + tNotice.Find("PickUpDescription").GetComponent<UILabel>().text;
	}
}
