// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): text files from the Resources folder; missing art gives placeholders.
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private string pText;

		internal TextAsset(string name, string text)
		{
			this.name = name;
			pText = text;
		}

		public string text { get { return pText; } }
	}

	public static class Resources
	{
		// <ResourcesPath>/<path>.txt → a TextAsset; else null when the folder is there (the file is simply missing);
		// else the art is not here, and a placeholder template named after the last segment stands in for it.
		public static Object Load(string path)
		{
			int tSlash = path.LastIndexOf('/');
			string tName = path.Substring(tSlash + 1);
			string tRoot = Runtime.ResourcesPath;
			if (tRoot != null)
			{
				string tFile = Path.Combine(tRoot, path + ".txt");
				if (File.Exists(tFile))
					return new TextAsset(tName, File.ReadAllText(tFile));
				if (Directory.Exists(tSlash < 0 ? tRoot : Path.Combine(tRoot, path.Substring(0, tSlash))))
					return null;
			}
			return GameObject.CreatePlaceholder(tName);
		}

		// No art is here: an empty array, an Object[] as in Unity (so "as AnimationClip[]" gives null).
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			return new Object[0];
		}
	}
}
