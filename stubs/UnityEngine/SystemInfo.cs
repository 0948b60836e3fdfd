// Stand-in for the Unity engine (UnityEngine.SystemInfo): a fixed description of the graphics device.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string graphicsDeviceVersion { get { return "OpenGL 2.1"; } }
	}
}
