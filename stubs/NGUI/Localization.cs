// Stand-in for NGUI 2.x (Localization): gives the text for a key in the current language.
// The table is the text asset Resources "Localization/<currentLanguage>": `Key = Value` lines (value = rest of the line,
// trimmed), '#' comment lines and blank lines skipped. A missing key (or table) gives the key.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	public string currentLanguage = "English";

	private Dictionary<string, string> pTable;
	private string pLoadedLanguage;

	public string Get(string aKey)
	{
		if (aKey == null)
			return null;

		if (pTable == null || pLoadedLanguage != currentLanguage)
			LoadTable();

		string tValue;
		if (pTable.TryGetValue(aKey, out tValue))
			return tValue;
		return aKey;
	}

	private void LoadTable()
	{
		pTable = new Dictionary<string, string>();
		pLoadedLanguage = currentLanguage;

		TextAsset tAsset = Resources.Load("Localization/" + currentLanguage) as TextAsset;
		if (tAsset == null)
		{
			Debug.LogWarning("Localization: no language table for " + currentLanguage);
			return;
		}

		string[] tLines = tAsset.text.Split('\n');
		foreach (string tRaw in tLines)
		{
			string tLine = tRaw.Trim();
			if (tLine.Length == 0 || tLine.StartsWith("#", StringComparison.Ordinal))
				continue;

			int tEq = tLine.IndexOf('=');
			if (tEq <= 0)
				continue;

			string tKey = tLine.Substring(0, tEq).Trim();
			if (tKey.Length > 0)
				pTable[tKey] = tLine.Substring(tEq + 1).Trim();
		}
	}
}
