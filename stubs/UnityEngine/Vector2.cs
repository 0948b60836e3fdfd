// Stand-in for the Unity engine (UnityEngine.Vector2): plain 2D vector math.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }

		public float magnitude { get { return MathF.Sqrt(x * x + y * y); } }

		// Vectors shorter than 1e-5 normalize to zero, as in Unity.
		public Vector2 normalized
		{
			get
			{
				float tMag = magnitude;
				if (tMag > 1E-05f)
					return new Vector2(x / tMag, y / tMag);
				return zero;
			}
		}

		public void Normalize()
		{
			this = normalized;
		}

		public static float Dot(Vector2 lhs, Vector2 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y;
		}

		// Unsigned angle in degrees, 0 to 180.
		public static float Angle(Vector2 from, Vector2 to)
		{
			float tDot = Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f);
			return (float)(Math.Acos(tDot) * (180.0 / Math.PI));
		}

		public static Vector2 operator *(Vector2 a, float d)
		{
			return new Vector2(a.x * d, a.y * d);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}
}
