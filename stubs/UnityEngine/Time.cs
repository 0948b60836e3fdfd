// Stand-in for the Unity engine (UnityEngine.Time): fixed-rate frames (Runtime.FrameTime of real time each) with a time scale.
namespace UnityEngine
{
	public static class Time
	{
		private static float pTimeScale = 1f;

		// Scaled: Runtime.FrameTime * timeScale, fixed for the frame (fixedDeltaTime inside FixedUpdate).
		public static float deltaTime
		{
			get { return Runtime.inFixedStep ? fixedDeltaTime : Runtime.frameDelta; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return pTimeScale; }
			set { pTimeScale = value < 0f ? 0f : value; }
		}

		// Unscaled: frames run so far times Runtime.FrameTime.
		public static float realtimeSinceStartup { get { return (float)Runtime.realTime; } }
	}
}
