using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The level jobs as a player meets them, levels started from the menu through the loading scene
// (LevelHarness, content from tests/content): the build and hand-over, the HUD, the minimap, pause,
// the level events' pop-ups and triggers, checkpoints, game over and level complete.
public class LevelTests
{
	private static Transform Player
	{
		get { return GameData.player.playerScript.transform; }
	}

	// Puts the player on the path (x, z), facing +z, as the level's spawn does; the steps then walk.
	private static void PutPlayer(float aX, float aZ)
	{
		GameData.player.playerScript.SetToPositionAndAngle(new Vector3(aX, 0.25f, aZ), 0f);
		Runtime.Step();
	}

	private static GameObject Icon(string anObject, string anIcon)
	{
		Transform tIcon = GameObject.Find(anObject).transform.Find(anIcon + "(Clone)");
		return tIcon == null ? null : tIcon.gameObject;
	}

	// The newest pickup notice on the HUD: "header | description".
	private static string Notice()
	{
		Transform tPickUps = Scripts.interfaceScript.interfacePanelScript.pickUps.transform;
		if (tPickUps.childCount == 0)
			return null;
		Transform tNotice = tPickUps.GetChild(tPickUps.childCount - 1);
		return tNotice.Find("PickUpHeader").GetComponent<UILabel>().text + " | " + tNotice.Find("PickUpDescription").GetComponent<UILabel>().text;
	}

	private static List<EnemyScript> Enemies()
	{
		List<EnemyScript> tEnemies = new List<EnemyScript>();
		GameObject tGroup = GameObject.Find("Enemies");
		if (tGroup != null)
			foreach (Transform tEnemy in tGroup.transform)
				if (tEnemy.GetComponent<EnemyScript>() != null)
					tEnemies.Add(tEnemy.GetComponent<EnemyScript>());
		return tEnemies;
	}

	// Frames until the level has handed control over again (after a retry or the next level's load).
	private static void RunToHandOver()
	{
		for (int i = 0; i < 500 && !(Scripts.levelScript != null && Data.pausingAllowed && !GameData.disableInput); i++)
			Runtime.Step();
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	[InlineData(4)]
	[InlineData(5)]
	[InlineData(6)]
	public void EachLevelBuildsFadesInAndHandsControlOver(int aLevel)
	{
		LevelHarness.StartLevel(aLevel);

		// The level, the player (the gumship with its camera on level 5) and its cameras.
		GameObject tLevel = GameObject.Find("Level" + aLevel);
		Assert.NotNull(tLevel);
		if (aLevel == 5)
		{
			GameObject tShip = GameObject.Find("PlayerGumship_Prefab");
			Assert.Same(tShip.GetComponent<PlayerGumshipScript>(), GameData.player.playerScript);
			Assert.NotNull(tLevel.GetComponent<BossLevelScript>());
			Assert.NotNull(GenericFunctionsScript.Search(tShip.transform, "Camera").camera);
			Assert.Null(GameObject.Find("TPSCamera"));
		}
		else
		{
			Assert.Same(GameObject.Find("Player_Prefab").GetComponent<PlayerScript>(), GameData.player.playerScript);
			Assert.NotNull(GameObject.Find("TPSCamera").GetComponent<CameraScript>());
			Assert.NotNull(tLevel.GetComponent<CameraModeSwitch>());
			Assert.True(GameData.player.playerScript.GetActiveCamera().gameObject.activeInHierarchy);
			Assert.InRange(Player.position.z, -0.1f, 0.1f);   // on Spawner_Candy
		}

		// The managers: waves on the horde level, triggers on the others.
		PickUpManager tPickUps = GameObject.Find("PickUpManager").GetComponent<PickUpManager>();
		Assert.NotNull(GameObject.Find("EnemyManager").GetComponent<EnemyManager>());
		Assert.Equal(aLevel == 6, GameObject.Find("WaveManager") != null);
		Assert.Equal(aLevel != 6, GameObject.Find("TriggerManager") != null);

		// The level's own ambient light and fog.
		Dictionary<string, DicEntry> tStyle = Data.Shared["AmbientStyle"].d["Level" + aLevel].d;
		Assert.Equal(GenericFunctionsScript.ColorFromList(tStyle["AL"].l), RenderSettings.ambientLight);
		Assert.True(RenderSettings.fog);
		Assert.Equal(GenericFunctionsScript.ColorFromList(tStyle["FC"].l), RenderSettings.fogColor);

		// The fade has ended and handed control over: pausing allowed, pickups active, input on.
		Assert.Null(GameObject.Find("Fade(Clone)"));
		Assert.True(Data.pausingAllowed && tPickUps.pickUpsActive);
		Assert.False(GameData.disableInput);
		if (aLevel != 5)
		{
			Steps.Run("key:W:10");
			Assert.True(Player.position.z > 1f);
		}
		Steps.Run("key:P");
		Assert.True(Data.pause);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void TheHudShowsHealthScoreWeaponAmmoCrosshairJetpackNoticesAndLowHealth()
	{
		// Level 3: a BFG at (3, 0, 16), the first checkpoint at z 30.
		LevelHarness.StartLevel(3);
		InterfaceScript tIS = Scripts.interfaceScript;
		InterfacePanel tHud = tIS.interfacePanelScript;
		Crosshair tCrosshair = tHud.crosshair.GetComponent<Crosshair>();
		Steps.Run("wait:1.1");   // the reveal a second after the fade
		Assert.True(tHud.ammo.activeSelf && tHud.crosshair.activeSelf && tHud.health.activeSelf && tHud.score.activeSelf && tHud.pickUps.activeSelf);
		Assert.Equal(1f, tHud.healthBar.fillAmount);
		Assert.Equal("0", tHud.scoreValue.text);
		Assert.Equal("SHOTGUN", tHud.weaponValue.text);
		Assert.Equal(new string('7', GameData.player.currentAmmo), tHud.ammoValue.text);
		Assert.Equal("CrosshairShotgunOff", tCrosshair.crosshairSprite.spriteName);
		Assert.False(tHud.jetpack.activeSelf);   // not owned

		// A shot takes a round off; a pickup and a checkpoint's bonus show their notices and the score.
		int tAmmo = GameData.player.currentAmmo;
		Steps.Run("mouse:0:30");
		Assert.Equal(new string('7', tAmmo - 1), tHud.ammoValue.text);
		Steps.Run("key:D:19");
		Steps.Run("key:W:100");
		Assert.Equal("BFG | Smash them to pieces", Notice());
		Steps.Run("wait:2");   // the switch to the picked-up BFG
		Assert.Equal("BFG", tHud.weaponValue.text);
		Assert.Equal(new string('9', GameData.player.currentAmmo), tHud.ammoValue.text);
		Steps.Run("key:A:19");
		Steps.Run("key:W:100");
		Assert.Equal("CHECKPOINT | Progress saved +1000", Notice());
		Assert.Equal("1000", tHud.scoreValue.text);

		// The jetpack gauge once owned, with its fuel.
		GameData.jetpack = true;
		Runtime.Step();
		Assert.True(tHud.jetpack.activeSelf);
		Assert.Equal(GameData.jetpackFuel, tHud.jetpack.GetComponent<Jetpack>().jetpackBar.fillAmount);

		// The hit that takes health to 20 or less shows the low-health overlay and its heartbeat.
		Assert.False(tIS.overlayPanel.transform.Find("OverlayLowHealth").gameObject.activeSelf);
		GameData.player.playerScript.SendMessage("Damage", GameData.player.health - 15f);
		Runtime.Step();
		Assert.Equal(0.15f, tHud.healthBar.fillAmount, 3);
		Assert.True(tIS.overlayPanel.transform.Find("OverlayLowHealth").gameObject.activeSelf);
		Assert.NotNull(Scripts.audioManager.GetSound("Heart"));

		// A pause hides it; resuming at low health brings it back.
		Steps.Run("key:P");
		Assert.False(tIS.overlayPanel.transform.Find("OverlayLowHealth").gameObject.activeSelf);
		Steps.Run("ResumeButton");
		Assert.True(tIS.overlayPanel.transform.Find("OverlayLowHealth").gameObject.activeSelf);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void OnLevel5TheHudShowsTheGumshipLayoutAndTheMapFollowsTheShip()
	{
		LevelHarness.StartLevel(5);
		InterfaceScript tIS = Scripts.interfaceScript;
		InterfacePanel tHud = tIS.interfacePanelScript;
		Steps.Run("wait:2.5");

		Assert.Equal("GUMSHIP", tHud.weaponValue.text);
		Assert.Equal("READY", tHud.ammo.GetComponent<Ammo>().ammoLabel.text);
		Assert.True(tHud.ammo.GetComponent<Ammo>().heatBar.activeSelf);
		Assert.Equal("CrosshairMiniGunOff", tHud.crosshair.GetComponent<Crosshair>().crosshairSprite.spriteName);
		Assert.Same(GameObject.Find("PlayerGumship_Prefab"), tIS.minimap.mapSystem.itsDataModuleMinimap.itsGlobalSettings.itsTarget);
		Assert.NotNull(Icon("PlayerGumship_Prefab", "MapIconPlayer"));

		GameData.player.playerScript.SendMessage("Damage", 85f);
		Runtime.Step();
		Assert.True(tIS.overlayPanel.transform.Find("OverlayLowHealth").gameObject.activeSelf);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void TheMinimapShowsThePlayerAndAddsAndRemovesEnemyPickupAndCheckpointIcons()
	{
		// Level 2: Grenades at (3, 0, 16), a cupcake and a hidden package; Trigger_A z 10; checkpoints z 30/56.
		LevelHarness.StartLevel(2);
		Minimap tMinimap = Scripts.interfaceScript.minimap;
		Steps.Run("wait:2.1");
		Assert.True(tMinimap.mapSystemObject.activeSelf);
		Assert.Same(GameObject.Find("Player_Prefab"), tMinimap.mapSystem.itsDataModuleMinimap.itsGlobalSettings.itsTarget);
		Assert.NotNull(Icon("Player_Prefab", "MapIconPlayer"));
		Assert.NotNull(Icon("PickUp_Grenades_001", "MapIconPickUpWeapon"));
		Assert.NotNull(Icon("PickUp_CupCake_001", "MapIconCupcake"));
		Assert.NotNull(Icon("PickUp_HiddenPackage_001", "MapIconHiddenPackage"));
		Assert.NotNull(Icon("Level2Checkpoint1", "MapIconCheckpoint"));
		Assert.Null(Icon("Level2Checkpoint2", "MapIconCheckpoint"));

		// Trigger_A's enemies get icons, which go when they die.
		Steps.Run("key:W:70");
		List<EnemyScript> tEnemies = Enemies();
		Assert.Equal(2, tEnemies.Count);
		foreach (EnemyScript tEnemy in tEnemies)
			Assert.NotNull(tEnemy.transform.Find("MapIconOpponent(Clone)"));
		Data.cheats = true;
		Steps.Run("key:Slash");
		foreach (EnemyScript tEnemy in tEnemies)
			Assert.True(tEnemy == null || tEnemy.transform.Find("MapIconOpponent(Clone)") == null);

		// A collected pickup goes from the map with its icon; a reached checkpoint hands its icon on.
		Steps.Run("key:D:19");
		Steps.Run("key:W:40");
		Assert.Null(GameObject.Find("PickUp_Grenades_001"));
		Steps.Run("MessageCloseButton");   // the first eggs' pop-up
		Steps.Run("key:A:19");
		Steps.Run("key:W:90");
		Assert.Null(Icon("Level2Checkpoint1", "MapIconCheckpoint"));
		Assert.NotNull(Icon("Level2Checkpoint2", "MapIconCheckpoint"));
		Assert.NotNull(Icon("Player_Prefab", "MapIconPlayer"));
		LevelHarness.NoErrors();
	}

	[Fact]
	public void PEscapeAndThePauseButtonStopTimeAndMuteTheSoundsUntilResumed()
	{
		// Level 4: the big wheel's grinder plays on a loop.
		LevelHarness.StartLevel(4);
		InterfaceScript tIS = Scripts.interfaceScript;
		AudioSource tGrinder = Scripts.audioManager.GetSound("Grinder");
		Steps.Run("wait:2.1");
		// P then Resume, Escape twice, the pause button then Resume (the paused HUD hides the pause button).
		foreach (string[] tWay in new[] { new[] { "key:P", "ResumeButton" }, new[] { "key:Escape", "key:Escape" }, new[] { "PauseButton", "ResumeButton" } })
		{
			Steps.Run(tWay[0]);
			Assert.True(Data.pause);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(tIS.pausePanel.activeSelf && tIS.optionsPanel.activeSelf);
			Assert.False(tIS.interfacePanel.activeSelf || tIS.minimap.mapSystemObject.activeSelf);
			Assert.True(tGrinder.mute);
			Assert.False(Scripts.audioManager.GetSound("Pause").mute);   // the pause's own sound is heard
			float tZ = Player.position.z;
			Steps.Run("key:W:20");
			Assert.Equal(tZ, Player.position.z);

			Steps.Run(tWay[1]);
			Assert.False(Data.pause);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(tIS.pausePanel.activeSelf);
			Assert.True(tIS.interfacePanel.activeSelf && tIS.minimap.mapSystemObject.activeSelf);
			Assert.False(tGrinder.mute);
			Steps.Run("key:W:20");
			Assert.True(Player.position.z > tZ + 1f);
		}
		LevelHarness.NoErrors();
	}

	[Fact]
	public void ALevelEventsPopUpPausesShowsItsTextAndTheCloseButtonResumes()
	{
		// Level 1: Trigger_A1 (z 16) shows the welcome pop-up; the player starts past the intro's Trigger_A.
		LevelHarness.StartLevel(1);
		InterfacePanel tHud = Scripts.interfaceScript.interfacePanelScript;
		Steps.Run("wait:1.1");
		PutPlayer(0f, 12f);
		Steps.Run("key:W:25");

		Assert.True(tHud.message.activeSelf);
		Assert.Equal("Welcome! The cuties are invading. Move, aim with the mouse and shoot with the left mouse button.",
			tHud.message.transform.Find("MessageLabel").GetComponent<UILabel>().text);
		Assert.True(Data.pause);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(tHud.ammo.activeSelf || tHud.crosshair.activeSelf);
		Steps.Run("key:P");   // no pause menu over the pop-up
		Assert.False(Scripts.interfaceScript.pausePanel.activeSelf);

		Steps.Run("MessageCloseButton");
		Assert.False(tHud.message.activeSelf);
		Assert.False(Data.pause);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(tHud.ammo.activeSelf && tHud.crosshair.activeSelf);
		Assert.True(Data.pausingAllowed);
		float tZ = Player.position.z;
		Steps.Run("key:W:10");
		Assert.True(Player.position.z > tZ + 0.5f);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void EnteringATriggerRunsItsEventsOnce()
	{
		// Level 1: Trigger_A z 6 (intro cut-scene), A1 z 16 (pop-up, Spawner_A3), C z 52 (removes the enemies
		// before B, spawns three), E z 100 (finish).
		LevelHarness.StartLevel(1);
		Steps.Run("wait:1.1");
		Steps.Run("key:W:40");
		Assert.True(GameData.InCutScene);
		Steps.Run("key:Space");   // skips the intro to its end, which drops four enemies (A and B)
		Steps.Run("wait:0.5");
		Assert.False(GameData.InCutScene);
		Assert.Equal(4, Enemies().Count);

		Steps.Run("key:W:50");
		Assert.True(Scripts.interfaceScript.interfacePanelScript.message.activeSelf);
		Steps.Run("MessageCloseButton");
		Assert.Equal(5, Enemies().Count);
		Assert.Equal("A1", Enemies()[4].associatedTrigger);

		// Back out and through A1 again: nothing more.
		Steps.Run("key:S:30");
		Steps.Run("key:W:30");
		Assert.False(Scripts.interfaceScript.interfacePanelScript.message.activeSelf);
		Assert.Equal(5, Enemies().Count);

		PutPlayer(0f, 49f);
		Steps.Run("key:W:25");
		List<string> tTriggers = Enemies().ConvertAll(e => e.associatedTrigger);
		tTriggers.Sort(string.CompareOrdinal);
		Assert.Equal(new[] { "B", "B", "C", "C", "C" }, tTriggers);

		PutPlayer(0f, 97f);
		Steps.Run("key:W:25");
		Assert.False(Data.pausingAllowed);
		Assert.NotNull(GameObject.Find("Fade(Clone)"));   // the level-complete fade
		LevelHarness.NoErrors();
	}

	[Fact]
	public void CheckpointsPayByDifficultyPointTheMapOnAndARetryStartsAtTheLastOne()
	{
		// Level 2, Difficult (5000 a checkpoint): checkpoints at z 30/56/82, respawns 2 before each.
		LevelHarness.StartLevel(2, "Difficult");
		Steps.Run("wait:2.1");
		PutPlayer(0f, 26f);
		Steps.Run("key:W:25");
		Assert.Equal(5000, GameData.player.score);
		Assert.Equal("Level2Checkpoint1Respawn", GameData.lastCheckpoint);
		Assert.NotNull(Icon("Level2Checkpoint2", "MapIconCheckpoint"));

		// Back through the first one: nothing more. On past the second to the third: the second counts as
		// passed without a bonus, and no checkpoint is left to point at.
		Steps.Run("key:S:25");
		Steps.Run("key:W:25");
		Assert.Equal(5000, GameData.player.score);
		PutPlayer(0f, 78f);
		Steps.Run("key:W:25");
		Assert.Equal(10000, GameData.player.score);
		Assert.Equal("D", GameData.player.LastTrigger);
		Assert.Null(Icon("Level2Checkpoint2", "MapIconCheckpoint"));
		Assert.Null(Icon("Level2Checkpoint3", "MapIconCheckpoint"));

		// Killed after more points: Retry starts at the last checkpoint with its score.
		GameData.player.score += 300;
		GameData.player.playerScript.SendMessage("Damage", 200f);
		Steps.Run("wait:2.1");
		Steps.Run("RetryButton");
		Steps.Run("wait:1.1");
		RunToHandOver();
		Assert.Equal(10000, GameData.player.score);
		Assert.Equal(100f, GameData.player.health);
		Assert.Equal(0f, Player.position.x, 1);
		Assert.Equal(80f, Player.position.z, 1);   // Level2Checkpoint3Respawn
		Assert.Null(GameObject.Find("Trigger_C"));   // passed: not run again
		Assert.NotNull(GameObject.Find("Trigger_D"));
		LevelHarness.NoErrors();
	}

	[Fact]
	public void DeathShowsGameOverWithTheScoreAndItsButtonsRetryContinueQuitAndMainMenu()
	{
		// Level 3: Trigger_Dead1 (a fall) at (-8, 0, 40).
		LevelHarness.StartLevel(3);
		InterfaceScript tIS = Scripts.interfaceScript;
		Steps.Run("wait:1.1");
		GameData.player.score = 1234;
		PutPlayer(-8f, 37f);
		Steps.Run("key:W:15");
		Assert.True(GameData.player.playerScript.IsDead());
		Assert.False(Data.pausingAllowed);
		Steps.Run("wait:2.1");
		Assert.True(tIS.gameOverPanel.activeSelf);
		Assert.Equal("1234", tIS.gameOverPanel.transform.Find("GameOverScoreValue").GetComponent<UILabel>().text);
		Transform tButtons = tIS.gameOverButtons.transform;
		Assert.True(tButtons.Find("RetryButton").gameObject.activeSelf && tButtons.Find("QuitButton").gameObject.activeSelf);
		Assert.False(tButtons.Find("MainMenuButton").gameObject.activeSelf);

		// Quit asks first; No goes back.
		Steps.Run("QuitButton");
		Assert.True(tIS.confirmationPanel.activeSelf);
		Assert.False(tIS.gameOverPanel.activeSelf);
		Steps.Run("NoButton");
		Assert.False(tIS.confirmationPanel.activeSelf);
		Assert.True(tIS.gameOverPanel.activeSelf);

		// Retry and Continue play the level again from its start, with the score the level began with.
		foreach (string tButton in new[] { "RetryButton", "ContinueButton" })
		{
			Steps.Run(tButton);
			Steps.Run("wait:1.1");
			RunToHandOver();
			Assert.Equal(3, Data.level);
			Assert.Equal(0, GameData.player.score);
			Assert.False(GameData.player.playerScript.IsDead());
			Assert.InRange(Player.position.z, -0.1f, 0.1f);
			GameData.player.playerScript.SendMessage("Damage", 200f);
			Steps.Run("wait:2.1");
			Assert.True(Scripts.interfaceScript.gameOverPanel.activeSelf);
		}

		// Quit, Yes: the menu.
		Steps.Run("QuitButton");
		Steps.Run("YesButton");
		Steps.Run("wait:1.1");
		Assert.Equal("Menu", Data.scene);
		Assert.Null(Scripts.levelScript);

		// The game over at the end of the game (the ending sets endOfGame) offers only Main Menu, which
		// goes to the menu too.
		Scripts.menuScript.StartGame();
		RunToHandOver();
		Scripts.interfaceScript.endOfGame = true;
		GameData.player.playerScript.SendMessage("Damage", 200f);
		Steps.Run("wait:2.1");
		tButtons = Scripts.interfaceScript.gameOverButtons.transform;
		Assert.True(tButtons.Find("MainMenuButton").gameObject.activeSelf);
		Assert.False(tButtons.Find("RetryButton").gameObject.activeSelf || tButtons.Find("QuitButton").gameObject.activeSelf);
		Steps.Run("MainMenuButton");
		Steps.Run("wait:1.1");
		Assert.Equal("Menu", Data.scene);
		Assert.Same(Scripts.interfaceScript.menuPanel, Scripts.interfaceScript.currentPanel);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void LevelCompleteSavesTheUnlocksAndLoadsTheNextLevelThroughLoading()
	{
		// Level 2: Trigger_D (z 88) finishes it and unlocks level 3.
		LevelHarness.StartLevel(2);
		Steps.Run("wait:1.1");
		GameData.player.score = 4321;
		PutPlayer(0f, 85f);
		Steps.Run("key:W:25");

		Assert.Contains(GameData.unlockedLevels, e => e.i == 3);
		Dictionary<string, DicEntry> tSave = new Dictionary<string, DicEntry>();
		TextLoader.LoadText(File.ReadAllText(UserData.SavePath), tSave);
		Assert.Contains(tSave["Globals"].d["UnlockedLevels"].l, e => e.i == 3);
		Assert.False(Scripts.interfaceScript.interfacePanel.activeSelf);

		bool tLoading = false;
		for (int i = 0; i < 500 && !(Data.level == 3 && Scripts.levelScript != null && Data.pausingAllowed && !GameData.disableInput); i++)
		{
			Runtime.Step();
			tLoading |= GameObject.Find("Loading") != null;
		}
		Assert.True(tLoading);
		Assert.Equal(3, Data.level);
		Assert.NotNull(GameObject.Find("Level3"));
		Assert.Equal(4321, GameData.player.score);
		Assert.InRange(Player.position.z, -0.1f, 0.1f);
		LevelHarness.NoErrors();
	}
}
