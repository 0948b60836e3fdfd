/*
 * The start: does Unity's part for the game's scripts. It sets up the engine stand-in, registers the
 * scenes, loads "Game" as the menu and runs frames while it plays the steps given on the command line
 * (see Steps). The game's log goes to the console; after each step one line tells where the game is.
 *   dotnet run --project host -- [--bundles DIR] [--save DIR] STEPS...
 * Exit code 1 when the game logged an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] aArgs)
	{
		string tBundles = null;
		string tSave = Path.Combine(Path.GetTempPath(), "game-host-save");
		List<string> tSteps = new List<string>();
		for (int i = 0; i < aArgs.Length; i++)
		{
			if (aArgs[i] == "--bundles" && i + 1 < aArgs.Length)
				tBundles = aArgs[++i];
			else if (aArgs[i] == "--save" && i + 1 < aArgs.Length)
				tSave = aArgs[++i];
			else
				tSteps.Add(aArgs[i]);
		}

		Runtime.Reset();
		Data.Reset();
		Runtime.BundlesPath = tBundles == null ? null : Path.GetFullPath(tBundles);
		Application.persistentDataPath = tSave;
		Scenes.Register();
		Data.scene = "Menu";
		Runtime.LoadScene("Game");
		Runtime.Step();

		foreach (string tStep in tSteps)
		{
			Steps.Run(tStep);
			Console.WriteLine("> " + tStep + ": " + State());
		}

		int tErrors = Runtime.Log.FindAll(l => l.StartsWith("Error:", StringComparison.Ordinal)).Count;
		Console.WriteLine("> done: " + tSteps.Count + " steps, " + tErrors + " errors");
		return tErrors == 0 ? 0 : 1;
	}

	// Scene and level, the panels on screen, the chosen costume, outfit and difficulty, the pause flags and,
	// in a level, the weapon in hand.
	private static string State()
	{
		string tPanels = "";
		if (Scripts.interfaceScript != null)
			foreach (Transform tPanel in Scripts.interfaceScript.interfaceAnchor.transform)
				if (tPanel.gameObject.activeSelf)
					tPanels += (tPanels.Length > 0 ? "+" : "") + tPanel.name;
		string tState = "scene " + Data.scene + ", level " + Data.level + ", shown " + tPanels + ", costume "
			+ GameData.playerModel + " outfit " + GameData.playerTexture + ", " + GameData.difficulty + ", pause " + Data.pause;
		if (Scripts.levelScript != null)
			tState += ", pausing allowed " + Data.pausingAllowed + ", weapon " + GameData.player.currentWeapon;
		return tState;
	}
}
