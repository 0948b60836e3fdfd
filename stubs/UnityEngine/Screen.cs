// Stand-in for the Unity engine (UnityEngine.Screen): a 1280x720 screen that keeps what is written to it.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static bool lockCursor { get; set; }
		public static bool fullScreen { get; set; }

		internal static void ResetSettings()
		{
			lockCursor = false;
			fullScreen = false;
		}
	}
}
