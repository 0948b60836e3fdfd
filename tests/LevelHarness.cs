using System;
using System.IO;
using UnityEngine;
using Xunit;

// Starts a level as the game does: the host's scenes boot to the menu, the menu's StartGame goes through
// the loading scene, and the level is played until it hands control over. Content from tests/content.
public static class LevelHarness
{
	// A fresh start of the game to the menu, with the save in aSaveFolder (a new folder when none is given).
	public static void Boot(string aSaveFolder = null)
	{
		Runtime.Reset();
		Data.Reset();
		Application.persistentDataPath = aSaveFolder ?? Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));
		Runtime.BundlesPath = Path.Combine(AppContext.BaseDirectory, "content");
		Scenes.Register();
		Runtime.LoadScene("Game");
		Runtime.Step();
	}

	public static void StartLevel(int aLevel, string aDifficulty = "Easy")
	{
		Boot();
		Play(aLevel, aDifficulty);
	}

	// From the menu: the level (on the saved difficulty when none is given) until control is handed over.
	public static void Play(int aLevel, string aDifficulty = null)
	{
		Data.level = aLevel;
		if (aDifficulty != null)
			GameData.difficulty = aDifficulty;
		Scripts.menuScript.StartGame();
		for (int i = 0; i < 500 && !(Scripts.levelScript != null && Data.pausingAllowed && !GameData.disableInput); i++)
			Runtime.Step();
	}

	// The game logged no error.
	public static void NoErrors()
	{
		Assert.DoesNotContain(Runtime.Log, l => l.StartsWith("Error:", StringComparison.Ordinal));
	}
}
