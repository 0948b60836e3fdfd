using System;
using System.IO;
using UnityEngine;
using Xunit;

// The menu's jobs from the start, through the host's scenes and steps: the title intro, a new game, credits, options,
// how to play, the score submit from the game-over panel and a button the interface does not know.
public class MenuTests : IDisposable
{
	private readonly string pSave = Path.Combine(Path.GetTempPath(), "MenuTests-" + Guid.NewGuid().ToString("N"));
	private readonly string pBundles = Path.Combine(Path.GetTempPath(), "MenuTests-" + Guid.NewGuid().ToString("N") + "-bundles");

	public void Dispose()
	{
		foreach (string tFolder in new[] { pSave, pBundles })
			if (Directory.Exists(tFolder))
				Directory.Delete(tFolder, true);
	}

	// The game as the host starts it (same save folder every time), "Game" built in Menu mode.
	private void Start(string aBundles = null)
	{
		Runtime.Reset();
		Data.Reset();
		Application.persistentDataPath = pSave;
		Runtime.BundlesPath = aBundles;
		Scenes.Register();
		Runtime.LoadScene("Game");
	}

	// Started and through the title intro: the menu buttons are up.
	private InterfaceScript StartToMenu(string aBundles = null)
	{
		Start(aBundles);
		Steps.Run("wait:8");
		return Scripts.interfaceScript;
	}

	// A click on a button that is on screen, then one frame.
	private static void Press(string aButton)
	{
		Assert.True(GameObject.Find(aButton) != null, aButton + " is not on screen");
		Steps.Run(aButton);
	}

	// A press that opens a window, and the window's tween to its end, which shows the window's content.
	private static void Open(string aButton)
	{
		Press(aButton);
		Steps.Run("wait:0.6");
	}

	private static float MusicVolume
	{
		get { return Data.Shared["Misc"].d["MusicVolume"].f; }
	}

	private static bool Shown(GameObject aPanel, string aChild)
	{
		return aPanel.transform.Find(aChild).gameObject.activeInHierarchy;
	}

	// The panels on screen, by name.
	private static string ShownPanels(InterfaceScript aIS)
	{
		string tShown = "";
		foreach (Transform tPanel in aIS.interfaceAnchor.transform)
			if (tPanel.gameObject.activeSelf)
				tShown += tPanel.name + " ";
		return tShown;
	}

	[Fact]
	public void TitleIntroPlaysLogoMusicSwipeLogoPiecesOneSecondApartThenTheMenu()
	{
		Start();
		Steps.Run("wait:0.1");
		InterfaceScript tIS = Scripts.interfaceScript;
		MenuPanel tMenu = tIS.menuPanel.GetComponent<MenuPanel>();
		Assert.Same(tIS.menuPanel, tIS.currentPanel);
		Assert.Equal(MusicVolume, Scripts.audioManager.GetSound("Logo").volume);
		Assert.False(tIS.brandingPanel.activeSelf || tIS.optionsPanel.activeSelf || tMenu.menuButtons.activeSelf);

		Steps.Run("wait:4");   // 4.1 s: the swipe, nothing of the logo yet
		Assert.True(tMenu.swipe.IsPlaying(tMenu.swipe.clip.name));
		Assert.False(tMenu.logo.activeSelf || tMenu.massacre.activeSelf);

		Steps.Run("wait:1");   // 5.1 s: the logo and "Massacre" with its sound
		Assert.True(tMenu.logo.activeSelf && tMenu.massacre.activeSelf);
		Assert.True(tMenu.massacre.GetComponent<TweenScale>().enabled);
		Assert.NotNull(Scripts.audioManager.GetSound("LogoMassacre"));
		Assert.False(tMenu.three.activeSelf);

		Steps.Run("wait:1");   // 6.1 s: "Three" with its sound
		Assert.True(tMenu.three.activeSelf && tMenu.three.GetComponent<TweenScale>().enabled);
		Assert.NotNull(Scripts.audioManager.GetSound("LogoChopThree"));
		Assert.False(tMenu.menuButtons.activeSelf);

		Steps.Run("wait:1");   // 7.1 s: buttons, options, branding and the looping menu music
		Assert.True(tMenu.menuButtons.activeSelf && tIS.optionsPanel.activeSelf && tIS.brandingPanel.activeSelf);
		AudioSource tMusic = Scripts.audioManager.GetSound("Menu");
		Assert.True(tMusic.loop);
		Assert.Equal(MusicVolume, tMusic.volume);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void NewGameGoesThroughCostumeLevelAndDifficultyAndTheStartFadeToTheLevelWithThatPlayer()
	{
		InterfaceScript tIS = StartToMenu(Path.Combine(AppContext.BaseDirectory, "example-bundles"));
		Open("StartGameButton");
		Assert.True(Shown(tIS.selectYourCostumePanel, "SelectYourCostumePanelContent"));
		Press("SelectCandy2Outfit3Button");
		Open("SelectCandy2Button");
		Assert.True(Shown(tIS.selectLevelPanel, "SelectLevelPanelContent"));
		Open("SelectLevel1Button");
		Assert.True(Shown(tIS.selectDifficultyPanel, "SelectDifficultyPanelContent"));
		Press("DifficultyHeroicButton");

		// Story and controls are skipped: the start fade runs and the menu music fades with it.
		Assert.False(tIS.storyPanel.activeSelf || tIS.controlsPanel.activeSelf || tIS.selectDifficultyPanel.activeSelf);
		Assert.NotNull(GameObject.Find("Fade(Clone)").GetComponent<FadeScript>());
		Steps.Run("wait:0.5");
		Assert.Equal("Menu", Data.scene);
		// An even fade: a tenth of the way after half a second.
		Assert.InRange(Scripts.audioManager.GetSound("Menu").volume, MusicVolume * 0.85f, MusicVolume * 0.95f);

		// The fade's end starts the run: the loading scene, then "Game" as the level.
		bool tLoadingRan = false;
		for (int i = 0; i < 100 && Scripts.levelScript == null; i++)
		{
			Runtime.Step();
			tLoadingRan |= GameObject.Find("Loading") != null;
		}
		Assert.True(tLoadingRan);
		Steps.Run("wait:2");
		Assert.Equal("Level", Data.scene);
		Assert.Equal(1, Data.level);
		Assert.Equal("Heroic", GameData.difficulty);
		Assert.Empty(Data.requiredBundles);
		Assert.NotNull(Scripts.levelScript);
		Assert.True(Data.pausingAllowed);

		// The player is built from the Agent costume with its third outfit.
		Transform tCandy = GameData.player.playerScript.transform.Find("TPSPlayer");
		Assert.Equal("CandyAgentSkin3_Texture", tCandy.GetChild(0).renderer.materials[0].mainTexture.name);
		bool tModel = false;
		foreach (Transform tPart in tCandy)
			tModel |= tPart.name == "CandyAgent";
		Assert.True(tModel);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void EachCostumeTakesEachOfItsOutfits()
	{
		InterfaceScript tIS = StartToMenu();
		string[] tModels = { "CandyCosplay", "CandyAgent", "CandyExterminator" };
		UISprite[] tPreviews = { tIS.candy1Sprite, tIS.candy2Sprite, tIS.candy3Sprite };
		for (int tCandy = 1; tCandy <= 3; tCandy++)
		{
			for (int tOutfit = 1; tOutfit <= 3; tOutfit++)
			{
				Open("StartGameButton");
				Press("SelectCandy" + tCandy + "Outfit" + tOutfit + "Button");
				Assert.Equal("Candy" + tCandy + "Skin" + tOutfit, tPreviews[tCandy - 1].spriteName);
				Press("SelectCandy" + tCandy + "Button");
				Assert.Equal(tModels[tCandy - 1], GameData.playerModel);
				Assert.Equal(tOutfit, GameData.playerTexture);
				Assert.Same(tIS.selectLevelPanel, tIS.currentPanel);
				Steps.Run("wait:0.6");
				Press("ToStartButton");
				Assert.Same(tIS.menuPanel, tIS.currentPanel);
				Assert.False(tIS.selectLevelPanel.activeSelf);
			}
		}
		LevelHarness.NoErrors();
	}

	// With the pre-game controls screen on (as a scene's inspector may set it), each level and difficulty choice stops
	// there and ToStart goes back; level 6 skips difficulty and controls, goes straight to Easy and starts.
	[Fact]
	public void EachLevelAndDifficultyIsTakenAndLevel6StartsStraightOnEasy()
	{
		InterfaceScript tIS = StartToMenu();
		tIS.skipControls = false;
		string[] tButtons = { "DifficultyEasyButton", "DifficultyAverageButton", "DifficultyHardButton", "DifficultyHeroicButton", "DifficultyAverageButton" };
		string[] tDifficulties = { "Easy", "Average", "Difficult", "Heroic", "Average" };
		for (int tLevel = 1; tLevel <= 5; tLevel++)
		{
			Open("StartGameButton");
			Open("SelectCandy1Button");
			Open("SelectLevel" + tLevel + "Button");
			Assert.Equal(tLevel, Data.level);
			Assert.Same(tIS.selectDifficultyPanel, tIS.currentPanel);
			Open(tButtons[tLevel - 1]);
			Assert.Equal(tDifficulties[tLevel - 1], GameData.difficulty);
			Assert.Same(tIS.controlsPanel, tIS.currentPanel);
			Press("ToStartButton");
			Assert.Same(tIS.menuPanel, tIS.currentPanel);
		}

		Open("StartGameButton");
		Open("SelectCandy1Button");
		Press("SelectLevel6Button");
		Assert.Equal("Easy", GameData.difficulty);
		Assert.False(tIS.selectDifficultyPanel.activeSelf || tIS.controlsPanel.activeSelf || tIS.optionsPanel.activeSelf);
		Steps.Run("wait:3");
		Assert.Equal("Level", Data.scene);
		Assert.Equal(6, Data.level);
		Assert.NotNull(Scripts.levelScript);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void CreditsOpenAndGoBackWithBackAndWithToStart()
	{
		InterfaceScript tIS = StartToMenu();
		foreach (string tReturn in new[] { "BackButton", "ToStartButton" })
		{
			Open("CreditsButton");
			Assert.Same(tIS.creditsPanel, tIS.currentPanel);
			Assert.True(Shown(tIS.creditsPanel, "CreditsPanelContent"));
			Assert.False(tIS.menuPanel.activeSelf || tIS.brandingPanel.activeSelf);

			Press(tReturn);
			Assert.False(tIS.creditsPanel.activeSelf);
			Assert.False(tIS.creditsPanel.transform.Find("CreditsPanelContent").gameObject.activeSelf);
			Assert.True(tIS.menuPanel.activeSelf && tIS.brandingPanel.activeSelf);
			Assert.True(tIS.menuPanel.GetComponent<MenuPanel>().menuButtons.activeInHierarchy);
		}
		LevelHarness.NoErrors();
	}

	[Fact]
	public void OptionsChangeWhatTheyNameAndTheSavedOnesComeBackOnTheNextStart()
	{
		InterfaceScript tIS = StartToMenu();
		Press("InvertMouseToggleButton");
		Assert.True(GameData.invertMouse);
		Assert.Equal("BtnCheck", tIS.invertMouseToggleButtonSprite.spriteName);
		Press("KillCamToggleButton");
		Assert.True(GameData.skipKillCam);
		Assert.Equal("BtnCheck", tIS.killCamToggleButtonSprite.spriteName);
		Press("MusicToggleButton");
		Assert.False(Data.music);
		Assert.True(Scripts.audioManager.GetSound("Menu").mute);
		Press("SFXToggleButton");
		Assert.False(Data.sfx);
		Press("QualityToggleButton");
		Assert.False(Data.highDetails);
		Assert.Equal(Options.LOWDETAILSFARCLIP, Camera.main.farClipPlane);
		Assert.True(Scripts.audioManager.GetSound("shellBeep1").mute);   // the quality click's beep, with SFX off
		Press("FullScreenButton");
		Assert.True(Screen.fullScreen);
		Press("FullScreenButton");
		Assert.False(Screen.fullScreen);

		Start();
		Steps.Run("wait:0.1");
		Assert.True(GameData.invertMouse && GameData.skipKillCam);
		Assert.False(Data.music || Data.sfx || Data.highDetails);
		Assert.True(Scripts.audioManager.GetSound("Logo").mute);
		Assert.Equal(Options.LOWDETAILSFARCLIP, Camera.main.farClipPlane);
		Assert.Equal("BtnCheck", Scripts.interfaceScript.invertMouseToggleButtonSprite.spriteName);
		Steps.Run("wait:5");   // the intro's first sound effect
		Assert.True(Scripts.audioManager.GetSound("LogoMassacre").mute);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void HowToPlayFromTheMenuClosesBackToTheMenu()
	{
		InterfaceScript tIS = StartToMenu();
		Open("HowToPlayButton");
		Assert.Same(tIS.controlsPanel, tIS.currentPanel);
		Assert.True(Shown(tIS.controlsPanel, "ControlsPanelContent"));
		Assert.True(Shown(tIS.controlsButtons, "ControlsCloseButton"));
		Assert.False(Shown(tIS.controlsButtons, "ControlsNextButton"));
		Assert.False(tIS.menuPanel.activeSelf || tIS.brandingPanel.activeSelf);

		Press("ControlsCloseButton");
		Assert.False(tIS.controlsPanel.activeSelf);
		Assert.True(tIS.menuPanel.activeSelf && tIS.brandingPanel.activeSelf);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void HowToPlayInThePreGameFlowStartsTheGameWithNext()
	{
		InterfaceScript tIS = StartToMenu(Path.Combine(AppContext.BaseDirectory, "example-bundles"));
		tIS.skipControls = false;
		Open("StartGameButton");
		Open("SelectCandy3Button");
		Open("SelectLevel1Button");
		Open("DifficultyAverageButton");
		Assert.Same(tIS.controlsPanel, tIS.currentPanel);
		Assert.True(Shown(tIS.controlsPanel, "ControlsPanelContent"));
		Assert.True(Shown(tIS.controlsButtons, "ControlsNextButton"));
		Assert.False(Shown(tIS.controlsButtons, "ControlsCloseButton"));
		Press("HowToPlayButton");   // already on the controls: nothing changes
		Assert.True(Shown(tIS.controlsButtons, "ControlsNextButton"));
		Assert.Equal("Menu", Data.scene);

		Press("ControlsNextButton");
		Assert.False(tIS.controlsPanel.activeSelf || tIS.optionsPanel.activeSelf);
		Steps.Run("wait:3");
		Assert.Equal("Level", Data.scene);
		Assert.Equal("Average", GameData.difficulty);
		Assert.NotNull(Scripts.levelScript);
		LevelHarness.NoErrors();
	}

	// Level 1 with no ground: the player falls past the first checkpoint at the start (its score) and out of the level.
	[Fact]
	public void SubmitScoreOnTheGameOverPanelSendsThePlayersScore()
	{
		Directory.CreateDirectory(pBundles);
		File.WriteAllText(Path.Combine(pBundles, "Level1.json"), @"{ ""objects"": { ""Level1_Prefab"": {
			""animations"": { ""Level1Intro"": 1 },
			""children"": [
				{ ""name"": ""Spawner_Candy"", ""position"": [0, 1, 0] },
				{ ""name"": ""Level1Checkpoint1"", ""position"": [0, 0, 0] },
				{ ""name"": ""Level1Checkpoint2"", ""position"": [0, 0, 60] } ] } } }");
		StartToMenu(pBundles);
		Open("StartGameButton");
		Open("SelectCandy1Button");
		Open("SelectLevel1Button");
		Press("DifficultyAverageButton");
		Steps.Run("wait:8");
		InterfaceScript tIS = Scripts.interfaceScript;
		Assert.True(tIS.gameOverPanel.activeSelf);
		Assert.Equal(2500, GameData.player.score);
		Assert.Equal("2500", tIS.gameOverPanel.transform.Find("GameOverScoreValue").GetComponent<UILabel>().text);

		int tBefore = LanriVikHighScores.Submitted.Count;
		Press("SubmitScoreButton");
		Assert.Equal(tBefore + 1, LanriVikHighScores.Submitted.Count);
		Assert.Equal(2500, LanriVikHighScores.Submitted[tBefore].score);
		Assert.Equal(5517, LanriVikHighScores.Submitted[tBefore].gameId);
		Assert.True(tIS.gameOverPanel.activeSelf);
		LevelHarness.NoErrors();
	}

	[Fact]
	public void AButtonTheInterfaceDoesNotKnowLogsAWarningAndChangesNothing()
	{
		InterfaceScript tIS = StartToMenu();
		string tShown = ShownPanels(tIS);
		int tLog = Runtime.Log.Count;
		Steps.Run("StartGameButon");
		Assert.Contains(Runtime.Log.GetRange(tLog, Runtime.Log.Count - tLog), l => l.StartsWith("Warning:", StringComparison.Ordinal) && l.Contains("StartGameButon"));
		Assert.Equal(tShown, ShownPanels(tIS));
		Assert.Same(tIS.menuPanel, tIS.currentPanel);
		Assert.Equal("Menu", Data.scene);
		LevelHarness.NoErrors();
	}
}
