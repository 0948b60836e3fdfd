// Stand-in for the Unity engine (UnityEngine.Debug): log lines to the console and to Runtime.Log; drawing does nothing.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Runtime.WriteLog(Text(message));
		}

		public static void LogWarning(object message)
		{
			Runtime.WriteLog("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Runtime.WriteLog("Error: " + Text(message));
		}

		public static void DrawRay(Vector3 start, Vector3 dir)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
