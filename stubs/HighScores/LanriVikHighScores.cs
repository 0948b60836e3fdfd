// Stand-in for the LanriVik online highscore service (LanriVikHighScores): scores are kept on this machine only.
// The service is not here: each submitted score is appended as a line "gameId score" to highscores.txt under
// Application.persistentDataPath and kept in Submitted for the host and tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class LanriVikHighScores
{
	public struct Entry
	{
		public int gameId;
		public int score;

		public Entry(int aGameId, int aScore)
		{
			gameId = aGameId;
			score = aScore;
		}
	}

	// Every score submitted since the program started, in order.
	public static readonly List<Entry> Submitted = new List<Entry>();

	public static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "highscores.txt"); }
	}

	public static void Submit(int score, int gameId)
	{
		Submitted.Add(new Entry(gameId, score));
		try
		{
			string tPath = FilePath;
			string tDir = Path.GetDirectoryName(tPath);
			if (!string.IsNullOrEmpty(tDir))
				Directory.CreateDirectory(tDir);
			File.AppendAllText(tPath, gameId.ToString(CultureInfo.InvariantCulture) + " "
				+ score.ToString(CultureInfo.InvariantCulture) + "\n");
		}
		catch (Exception e)
		{
			Debug.LogWarning("LanriVikHighScores: could not write the score file: " + e.Message);
		}
	}
}
