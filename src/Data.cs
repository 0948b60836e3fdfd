/*
 * Global state shared by every scene: the settings read from Resources/Shared.txt, the saved globals
 * (the save file, or Resources/Globals.txt on the first run), the current scene and level, the
 * pause and option flags and the bundles the loading scene still has to load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Data
{
	// "Menu" or "Level"; both run in the "Game" scene.
	public static string scene;
	public static int level;
	
	public static bool pause;
	public static bool pausingAllowed;
	public static bool cheats;
	public static bool debug;
	public static bool retried;
	// Set by the menu's StartGame: the level then gives the new run's player its costume's weapon.
	public static bool newRun;
	public static bool skipToChallenges;
	public static bool raceInProgress;
	
	// Options, saved with the globals.
	public static bool music;
	public static bool sfx;
	public static bool highDetails;
	public static bool muteAllSound;
	
	// Loaded and emptied by the loading scene.
	public static List<BundleEntry> requiredBundles;
	// Every PlayerBaseData adds itself; InputManager updates their keys.
	public static List<PlayerBaseData> playerBaseList;
	
	private static Dictionary<string, DicEntry> pShared;
	private static Dictionary<string, DicEntry> pGlobals;
	
	static Data()
	{
		Reset();
	}
	
	/// <summary>
	/// The game settings, read from the "Shared" text resource on first use.
	/// </summary>
	public static Dictionary<string, DicEntry> Shared
	{
		get
		{
			if(pShared == null)
				pShared = LoadResource("Shared");
			return pShared;
		}
	}
	
	/// <summary>
	/// The saved globals, read once: the first-run values from the "Globals" resource, overwritten
	/// by what the save file holds. The save's options set music, sfx and highDetails. Later calls
	/// return the same dictionary, which GameData changes in place and UserData.Save writes out.
	/// </summary>
	public static Dictionary<string, DicEntry> GetGlobals()
	{
		if(pGlobals == null)
		{
			pGlobals = LoadResource("Globals");
			
			string lPath = UserData.SavePath;
			if(File.Exists(lPath))
			{
				Dictionary<string, DicEntry> lSave = new Dictionary<string, DicEntry>();
				TextLoader.LoadText(File.ReadAllText(lPath), lSave);
				
				// Keys the save lacks (a save from before they existed) keep their first-run value.
				if(lSave.ContainsKey("Globals") && lSave["Globals"].d != null)
				{
					foreach(KeyValuePair<string, DicEntry> lPair in lSave["Globals"].d)
					{
						pGlobals[lPair.Key] = lPair.Value;
					}
				}
				if(lSave.ContainsKey("Options") && lSave["Options"].d != null)
				{
					Dictionary<string, DicEntry> lOptions = lSave["Options"].d;
					if(lOptions.ContainsKey("Music")) music = lOptions["Music"].b;
					if(lOptions.ContainsKey("SFX")) sfx = lOptions["SFX"].b;
					if(lOptions.ContainsKey("HighDetails")) highDetails = lOptions["HighDetails"].b;
				}
			}
		}
		return pGlobals;
	}
	
	/// <summary>
	/// Back to the state of a fresh start: Shared and the globals are read again on the next use,
	/// the flags get their first-run values, the lists are emptied and the loaded bundles are
	/// forgotten. For tests and for the host.
	/// </summary>
	public static void Reset()
	{
		pShared = null;
		pGlobals = null;
		
		scene = "Menu";
		level = 1;
		
		pause = false;
		pausingAllowed = false;
		cheats = false;
		debug = false;
		retried = false;
		newRun = false;
		skipToChallenges = false;
		raceInProgress = false;
		
		music = true;
		sfx = true;
		highDetails = true;
		muteAllSound = false;
		
		requiredBundles = new List<BundleEntry>();
		playerBaseList = new List<PlayerBaseData>();
		
		Loader.UnloadAll();
	}
	
	private static Dictionary<string, DicEntry> LoadResource(string aName)
	{
		Dictionary<string, DicEntry> lData = new Dictionary<string, DicEntry>();
		TextAsset lAsset = Resources.Load(aName) as TextAsset;
		if(lAsset == null)
		{
			Debug.LogError("Text resource " + aName + " not found!");
			return lData;
		}
		TextLoader.LoadText(lAsset.text, lData);
		return lData;
	}
}
