/*
 * One node of the game's data trees (the shared settings, the saved globals, the level events): a
 * tagged value that is an int, a float, a string, a bool, a list or a dictionary. TextLoader builds
 * the trees from text and writes them back. Entries are shared by reference, so changing one
 * changes the tree it sits in.
 */
using System.Collections.Generic;
using System.Globalization;

public class DicEntry {
	public enum EntryType {
		INT,
		FLOAT,
		STRING,
		BOOL,
		LIST,
		DICTIONARY,
	}
	
	public EntryType type;
	
	public Dictionary<string, DicEntry> d;
	public List<DicEntry> l;
	
	// Scalars keep their text in s as well; numbers fill both i and f.
	public string s;
	public int i;
	public float f;
	public bool b;
	
	public DicEntry(string aValue) {
		type = EntryType.STRING;
		s = aValue;
	}
	
	public DicEntry(int aValue) {
		type = EntryType.INT;
		i = aValue;
		f = aValue;
		s = aValue.ToString(CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// i is the float cut towards zero: 1.5 gives 1, -1.5 gives -1.
	/// </summary>
	public DicEntry(float aValue) {
		type = EntryType.FLOAT;
		f = aValue;
		i = (int)aValue;
		s = aValue.ToString(CultureInfo.InvariantCulture);
	}
	
	public DicEntry(bool aValue) {
		type = EntryType.BOOL;
		b = aValue;
		s = aValue ? "true" : "false";
	}
	
	public DicEntry(List<DicEntry> aList) {
		type = EntryType.LIST;
		l = aList;
	}
	
	public DicEntry(Dictionary<string, DicEntry> aDictionary) {
		type = EntryType.DICTIONARY;
		d = aDictionary;
	}
}
