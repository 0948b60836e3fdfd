/*
 * Reads the game's data text into DicEntry trees, and writes trees back in the same form (the
 * save). One entry per line:
 *
 *   # comment                      (a # at the start of a line, or after a space, ends the line)
 *   Key = 5                        INT (f = 5 as well)
 *   Key = -1.5                     FLOAT (i = -1)
 *   Key = true                     BOOL
 *   Key = Some text                STRING, the rest of the line, trimmed
 *   Key = "5"                      STRING when quoted (\" \\ and \n inside the quotes)
 *   Key = [1, 2.5, Set1:A, "x"]    LIST on one line
 *   Key {                          DICTIONARY up to the matching }
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class TextLoader
{
	/// <summary>
	/// Adds the entries of aText to aTarget; a key met twice keeps the last value. Throws a
	/// FormatException naming the line when the text does not follow the format.
	/// </summary>
	public static void LoadText(string aText, Dictionary<string, DicEntry> aTarget)
	{
		string[] lLines = aText.Split('\n');
		int lLine = 0;
		ReadDictionary(lLines, ref lLine, aTarget, false);
	}
	
	/// <summary>
	/// The text LoadText reads back into the same tree. Strings are always quoted, so they stay
	/// strings; floats always have a decimal point, so they stay floats.
	/// </summary>
	public static string SaveText(Dictionary<string, DicEntry> aSource)
	{
		StringBuilder lText = new StringBuilder();
		WriteDictionary(lText, aSource, 0);
		return lText.ToString();
	}
	
	//Reading
	
	// Key lines up to the closing } of a nested dictionary, or to the end of the text at the top.
	private static void ReadDictionary(string[] aLines, ref int aLine, Dictionary<string, DicEntry> aTarget, bool aNested)
	{
		while(aLine < aLines.Length)
		{
			int lNumber = aLine + 1;
			string lText = CleanLine(aLines[aLine++]);
			if(lText.Length == 0)
				continue;
			
			if(lText == "}")
			{
				if(aNested)
					return;
				throw Error(lNumber, "} without a matching {");
			}
			
			int lKeyEnd = 0;
			while(lKeyEnd < lText.Length && IsKeyChar(lText[lKeyEnd]))
				lKeyEnd++;
			if(lKeyEnd == 0)
				throw Error(lNumber, "a key is expected, found '" + lText + "'");
			
			string lKey = lText.Substring(0, lKeyEnd);
			string lRest = lText.Substring(lKeyEnd).Trim();
			bool lAssigned = lRest.StartsWith("=");
			if(lAssigned)
				lRest = lRest.Substring(1).Trim();
			else if(lRest != "{")
				throw Error(lNumber, "= or { is expected after " + lKey);
			
			aTarget[lKey] = ReadEntry(aLines, ref aLine, lRest, lNumber);
		}
		
		if(aNested)
			throw Error(aLines.Length, "a } is missing at the end");
	}
	
	// aText is what follows the key: a block opener, a one line list or a single value.
	private static DicEntry ReadEntry(string[] aLines, ref int aLine, string aText, int aNumber)
	{
		if(aText == "{")
		{
			Dictionary<string, DicEntry> lDictionary = new Dictionary<string, DicEntry>();
			ReadDictionary(aLines, ref aLine, lDictionary, true);
			return new DicEntry(lDictionary);
		}
		
		if(aText.StartsWith("["))
		{
			if(!aText.EndsWith("]"))
				throw Error(aNumber, "the list is not closed with ]");
			
			List<DicEntry> lList = new List<DicEntry>();
			foreach(string lItem in SplitItems(aText.Substring(1, aText.Length - 2)))
			{
				lList.Add(ReadScalar(lItem, aNumber));
			}
			return new DicEntry(lList);
		}
		
		return ReadScalar(aText, aNumber);
	}
	
	private static DicEntry ReadScalar(string aText, int aNumber)
	{
		DicEntry lEntry;
		int lInt;
		float lFloat;
		
		if(aText.StartsWith("\""))
		{
			if(aText.Length < 2 || !aText.EndsWith("\"") || ClosingQuote(aText) != aText.Length - 1)
				throw Error(aNumber, "the quoted text is not closed: " + aText);
			return new DicEntry(Unescape(aText.Substring(1, aText.Length - 2)));
		}
		
		if(string.Equals(aText, "true", StringComparison.OrdinalIgnoreCase))
			lEntry = new DicEntry(true);
		else if(string.Equals(aText, "false", StringComparison.OrdinalIgnoreCase))
			lEntry = new DicEntry(false);
		else if(int.TryParse(aText, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out lInt))
			lEntry = new DicEntry(lInt);
		else if(float.TryParse(aText, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out lFloat))
			lEntry = new DicEntry(lFloat);
		else
			return new DicEntry(aText);
		
		// The text as written, e.g. "2.50".
		lEntry.s = aText;
		return lEntry;
	}
	
	// Trimmed line without its comment. A # inside quotes is kept.
	private static string CleanLine(string aLine)
	{
		bool lQuoted = false;
		for(int i = 0; i < aLine.Length; i++)
		{
			char lChar = aLine[i];
			if(lQuoted)
			{
				if(lChar == '\\')
					i++;
				else if(lChar == '"')
					lQuoted = false;
			}
			else if(lChar == '"')
			{
				lQuoted = true;
			}
			else if(lChar == '#' && (i == 0 || char.IsWhiteSpace(aLine[i - 1])))
			{
				return aLine.Substring(0, i).Trim();
			}
		}
		return aLine.Trim();
	}
	
	// The comma separated items of a one line list, trimmed; commas inside quotes are kept.
	private static List<string> SplitItems(string aText)
	{
		List<string> lItems = new List<string>();
		StringBuilder lItem = new StringBuilder();
		bool lQuoted = false;
		for(int i = 0; i < aText.Length; i++)
		{
			char lChar = aText[i];
			if(lQuoted && lChar == '\\' && i + 1 < aText.Length)
			{
				lItem.Append(lChar).Append(aText[++i]);
				continue;
			}
			if(lChar == '"')
				lQuoted = !lQuoted;
			
			if(lChar == ',' && !lQuoted)
			{
				AddItem(lItems, lItem.ToString());
				lItem.Length = 0;
			}
			else
			{
				lItem.Append(lChar);
			}
		}
		AddItem(lItems, lItem.ToString());
		return lItems;
	}
	
	// Empty items are dropped, so [] is an empty list and a trailing comma does no harm.
	private static void AddItem(List<string> aItems, string aItem)
	{
		aItem = aItem.Trim();
		if(aItem.Length > 0)
			aItems.Add(aItem);
	}
	
	// Index of the quote that closes the one at 0, or -1.
	private static int ClosingQuote(string aText)
	{
		for(int i = 1; i < aText.Length; i++)
		{
			if(aText[i] == '\\')
				i++;
			else if(aText[i] == '"')
				return i;
		}
		return -1;
	}
	
	private static string Unescape(string aText)
	{
		StringBuilder lText = new StringBuilder(aText.Length);
		for(int i = 0; i < aText.Length; i++)
		{
			char lChar = aText[i];
			if(lChar == '\\' && i + 1 < aText.Length)
			{
				char lNext = aText[i + 1];
				if(lNext == '"' || lNext == '\\') { lText.Append(lNext); i++; continue; }
				if(lNext == 'n') { lText.Append('\n'); i++; continue; }
			}
			// Any other backslash stays, e.g. the Impacts\Name paths in the data.
			lText.Append(lChar);
		}
		return lText.ToString();
	}
	
	private static bool IsKeyChar(char aChar)
	{
		return char.IsLetterOrDigit(aChar) || aChar == '_';
	}
	
	private static FormatException Error(int aNumber, string aMessage)
	{
		return new FormatException("TextLoader line " + aNumber + ": " + aMessage);
	}
	
	//Writing
	
	private static void WriteDictionary(StringBuilder aText, Dictionary<string, DicEntry> aSource, int aIndent)
	{
		foreach(KeyValuePair<string, DicEntry> lPair in aSource)
		{
			aText.Append('\t', aIndent).Append(lPair.Key);
			DicEntry lEntry = lPair.Value;
			
			if(lEntry.type == DicEntry.EntryType.DICTIONARY)
			{
				aText.Append(" {\n");
				WriteDictionary(aText, lEntry.d, aIndent + 1);
				aText.Append('\t', aIndent).Append("}\n");
			}
			else
			{
				aText.Append(" = ").Append(ValueText(lEntry)).Append('\n');
			}
		}
	}
	
	private static string ValueText(DicEntry aEntry)
	{
		switch(aEntry.type)
		{
			case DicEntry.EntryType.INT:
				return aEntry.i.ToString(CultureInfo.InvariantCulture);
			case DicEntry.EntryType.FLOAT:
				string lFloat = aEntry.f.ToString("R", CultureInfo.InvariantCulture);
				if(lFloat.IndexOf('.') < 0)
					lFloat += ".0";
				return lFloat;
			case DicEntry.EntryType.BOOL:
				return aEntry.b ? "true" : "false";
			case DicEntry.EntryType.LIST:
				List<string> lItems = new List<string>();
				if(aEntry.l != null)
				{
					foreach(DicEntry lItem in aEntry.l)
					{
						lItems.Add(ValueText(lItem));
					}
				}
				return "[" + string.Join(", ", lItems.ToArray()) + "]";
			default:
				string lString = aEntry.s == null ? string.Empty : aEntry.s;
				return "\"" + lString.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
		}
	}
}
