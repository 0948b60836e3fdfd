/*
 * Writes the player's progress and options to the save file right away, so they are kept even if
 * the game closes straight after. Data.GetGlobals reads the file back on the next start.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class UserData
{
	public const string SAVEFILE = "Save.txt";
	
	public static string SavePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVEFILE); }
	}
	
	/// <summary>
	/// Copies GameData into the globals, then writes them with the music, sound and quality
	/// options: "Globals { ... }" and "Options { ... }" in the data text format.
	/// </summary>
	public static void Save()
	{
		GameData.CopyFromGameDataToGlobals();
		
		Dictionary<string, DicEntry> lOptions = new Dictionary<string, DicEntry>();
		lOptions["Music"] = new DicEntry(Data.music);
		lOptions["SFX"] = new DicEntry(Data.sfx);
		lOptions["HighDetails"] = new DicEntry(Data.highDetails);
		
		Dictionary<string, DicEntry> lSave = new Dictionary<string, DicEntry>();
		lSave["Globals"] = new DicEntry(Data.GetGlobals());
		lSave["Options"] = new DicEntry(lOptions);
		
		File.WriteAllText(SavePath, TextLoader.SaveText(lSave));
	}
}
