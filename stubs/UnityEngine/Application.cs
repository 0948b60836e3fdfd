// Stand-in for the Unity engine (UnityEngine.Application): level loading through Runtime, and a few settings it keeps.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		private static string pPersistentDataPath;

		public static bool runInBackground { get; set; }

		// Happens at the end of the current frame (Runtime.LoadScene).
		public static void LoadLevel(string name)
		{
			Runtime.RequestLevel(name);
		}

		// Where saves go; tests and the host may set it. Made on first use.
		public static string persistentDataPath
		{
			get
			{
				string path = pPersistentDataPath ?? DefaultDataPath;
				try { Directory.CreateDirectory(path); } catch (IOException) { }
				return path;
			}
			set { pPersistentDataPath = value; }
		}

		internal static string DefaultDataPath
		{
			get { return Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistentData"); }
		}

		internal static void ResetSettings()
		{
			runInBackground = false;
			pPersistentDataPath = null;
		}
	}
}
