// Stand-in for the Unity engine (UnityEngine.Screen): a 1280x720 screen that keeps what is written to it.
namespace UnityEngine
{
	public static class Screen
	{
		private static int pWidth = 1280;
		private static int pHeight = 720;

		public static int width { get { return pWidth; } }
		public static int height { get { return pHeight; } }
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; } = true;
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			pWidth = width;
			pHeight = height;
			fullScreen = fullscreen;
		}

		internal static void ResetSettings()
		{
			pWidth = 1280;
			pHeight = 720;
			lockCursor = false;
			showCursor = true;
			fullScreen = false;
		}
	}
}
