// Stand-in for the Unity engine (UnityEngine.Mathf): float math helpers.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		// The shortest signed turn from current to target, in degrees (-180..180).
		public static float DeltaAngle(float current, float target)
		{
			float tDelta = (target - current) % 360f;
			if (tDelta > 180f)
				tDelta -= 360f;
			// A difference of exactly -180 is returned as -180 in this stub, while Unity returns
			// 180 for it, so Unity's range is (-180, 180].
			if (tDelta < -180f)
				tDelta += 360f;
			return tDelta;
		}

		public static float Floor(float f)
		{
			return MathF.Floor(f);
		}

		// t is clamped to [0, 1].
		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp01(t);
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static float Sin(float f)
		{
			return MathF.Sin(f);
		}

		public static float Sqrt(float f)
		{
			return MathF.Sqrt(f);
		}
	}
}
