using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start as a player meets it, through the host's scenes and steps: the title intro, a new game on
// level 1, the level start, pause, resume and quitting back to the menu.
public class StartTests
{
	[Fact]
	public void NewGameOnLevel1StartsPausesResumesAndQuitsToTheMenu()
	{
		Runtime.Reset();
		Data.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "StartTests-" + Guid.NewGuid().ToString("N"));
		Runtime.BundlesPath = Path.Combine(AppContext.BaseDirectory, "example-bundles");
		Scenes.Register();
		Runtime.LoadScene("Game");

		// The intro ends with the menu buttons, options and branding shown.
		Steps.Run("wait:8");
		InterfaceScript tIS = Scripts.interfaceScript;
		Assert.Same(tIS.menuPanel, tIS.currentPanel);
		Assert.True(tIS.menuPanel.transform.Find("MenuButtons").gameObject.activeInHierarchy);
		Assert.True(tIS.optionsPanel.activeSelf && tIS.brandingPanel.activeSelf);

		// The costume window's tween ends in TweenDone, which shows its content.
		Steps.Run("StartGameButton");
		Steps.Run("wait:1");
		Assert.Same(tIS.selectYourCostumePanel, tIS.currentPanel);
		Assert.NotNull(GameObject.Find("SelectYourCostumePanelContent"));
		Steps.Run("SelectCandy1Outfit2Button");
		Steps.Run("SelectCandy1Button");
		Assert.Equal("CandyCosplay", GameData.playerModel);
		Assert.Equal(2, GameData.playerTexture);
		Steps.Run("wait:1");
		Steps.Run("SelectLevel1Button");
		Steps.Run("wait:1");
		Steps.Run("DifficultyEasyButton");
		Assert.Equal("Easy", GameData.difficulty);

		// The start fade, the loading scene (which sets the horde flag from the level's events), the level
		// build and the interface fade that hands control over in StartLevel.
		GameData.hordeLevel = true;
		Steps.Run("wait:3");
		Assert.Equal("Level", Data.scene);
		Assert.Equal(1, Data.level);
		Assert.False(GameData.hordeLevel);
		Assert.NotNull(Scripts.levelScript);
		Assert.True(Data.pausingAllowed);
		Assert.False(GameData.disableInput);
		Assert.Equal(2, GameData.player.currentWeaponId);   // the Cosplay costume starts with the shotgun
		tIS = Scripts.interfaceScript;

		Steps.Run("key:P");
		Assert.True(Data.pause);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(tIS.pausePanel.activeSelf);

		Steps.Run("ResumeButton");
		Assert.False(Data.pause);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(tIS.pausePanel.activeSelf);

		Steps.Run("key:P");
		Steps.Run("QuitButton");
		Assert.True(tIS.confirmationPanel.activeSelf);
		Steps.Run("YesButton");
		Steps.Run("wait:2");
		Assert.Equal("Menu", Data.scene);
		Assert.Null(Scripts.levelScript);
		Assert.False(Data.pause);
		Assert.Same(Scripts.interfaceScript.menuPanel, Scripts.interfaceScript.currentPanel);
		LevelHarness.NoErrors();
	}
}
