// Stand-in for the Unity engine (UnityEngine.Random): a seedable, reproducible random number generator.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		private const int Steps = 1 << 24;

		private static int pSeed;
		private static System.Random pGenerator = new System.Random(0);

		// Setting the seed restarts the sequence: the same seed gives the same numbers.
		public static int seed
		{
			get { return pSeed; }
			set
			{
				pSeed = value;
				pGenerator = new System.Random(value);
			}
		}

		// 0 to 1, both included.
		public static float value
		{
			get { return pGenerator.Next(0, Steps + 1) / (float)Steps; }
		}

		// min to max, both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min included, max excluded; min when max <= min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return pGenerator.Next(min, max);
		}

		// A uniformly spread point on the sphere of radius 1.
		public static Vector3 onUnitSphere
		{
			get
			{
				float tZ = Range(-1f, 1f);
				double tAngle = pGenerator.NextDouble() * 2.0 * Math.PI;
				float tR = MathF.Sqrt(Math.Max(0f, 1f - tZ * tZ));
				return new Vector3(tR * (float)Math.Cos(tAngle), tR * (float)Math.Sin(tAngle), tZ);
			}
		}

		// A uniformly spread point inside the sphere of radius 1.
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 tDir = onUnitSphere;
				return tDir * MathF.Cbrt(value);
			}
		}
	}
}
