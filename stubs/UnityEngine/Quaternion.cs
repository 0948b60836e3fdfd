// Stand-in for the Unity engine (UnityEngine.Quaternion): unit-quaternion rotations, left-handed, Y up, Euler degrees applied Z, X, then Y.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Euler angles in degrees, each in [0, 360).
		public Vector3 eulerAngles
		{
			get { return ToEuler(this); }
			set { this = Euler(value); }
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 tAxis = axis.normalized;
			if (tAxis.sqrMagnitude == 0f)
				return identity;
			double tHalf = angle * Math.PI / 360.0;
			float tSin = (float)Math.Sin(tHalf);
			return new Quaternion(tAxis.x * tSin, tAxis.y * tSin, tAxis.z * tSin, (float)Math.Cos(tHalf));
		}

		// Rotates about Z first, then X, then Y.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		// Turns +Z to forward and +Y as close to upwards as it can. A zero forward gives identity.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 tZ = forward.normalized;
			if (tZ.sqrMagnitude == 0f)
				return identity;
			Vector3 tX = Vector3.Cross(upwards, tZ);
			if (tX.sqrMagnitude < 1E-12f)
				return FromTo(Vector3.forward, tZ);
			tX.Normalize();
			Vector3 tY = Vector3.Cross(tZ, tX);
			return FromBasis(tX, tY, tZ);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		private static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		// Angle in degrees between two rotations, 0 to 180.
		public static float Angle(Quaternion a, Quaternion b)
		{
			float tDot = Math.Abs(Dot(a, b));
			if (tDot > 0.999999f)
				return 0f;
			return (float)(Math.Acos(Math.Min(tDot, 1f)) * 2.0 * (180.0 / Math.PI));
		}

		// Spherical interpolation along the shorter arc; t is clamped to [0, 1].
		public static Quaternion Slerp(Quaternion from, Quaternion to, float t)
		{
			return SlerpUnclamped(from, to, Mathf.Clamp01(t));
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float tAngle = Angle(from, to);
			if (tAngle == 0f)
				return to;
			float tT = Math.Min(1f, maxDegreesDelta / tAngle);
			return SlerpUnclamped(from, to, tT);
		}

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			// v' = v + w*t + q x t, with t = 2 * (q x v)
			Vector3 tQ = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 tT = Vector3.Cross(tQ, point) * 2f;
			return point + tT * rotation.w + Vector3.Cross(tQ, tT);
		}

		// Same rotation, as in Unity: the dot product is within 1e-6 of one.
		public static bool operator ==(Quaternion lhs, Quaternion rhs)
		{
			return Dot(lhs, rhs) > 0.999999f;
		}

		public static bool operator !=(Quaternion lhs, Quaternion rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			if (!(other is Quaternion))
				return false;
			Quaternion tOther = (Quaternion)other;
			return x.Equals(tOther.x) && y.Equals(tOther.y) && z.Equals(tOther.z) && w.Equals(tOther.w);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}

		private static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			double tDot = Dot(a, b);
			if (tDot < 0.0)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				tDot = -tDot;
			}
			double tWa;
			double tWb;
			if (tDot > 0.9995)
			{
				tWa = 1.0 - t;
				tWb = t;
			}
			else
			{
				double tTheta = Math.Acos(tDot);
				double tSin = Math.Sin(tTheta);
				tWa = Math.Sin((1.0 - t) * tTheta) / tSin;
				tWb = Math.Sin(t * tTheta) / tSin;
			}
			Quaternion tResult = new Quaternion(
				(float)(a.x * tWa + b.x * tWb),
				(float)(a.y * tWa + b.y * tWb),
				(float)(a.z * tWa + b.z * tWb),
				(float)(a.w * tWa + b.w * tWb));
			return Normalized(tResult);
		}

		private static Quaternion Normalized(Quaternion q)
		{
			float tLen = MathF.Sqrt(Dot(q, q));
			if (tLen < 1E-12f)
				return identity;
			return new Quaternion(q.x / tLen, q.y / tLen, q.z / tLen, q.w / tLen);
		}

		// Shortest-arc rotation turning direction a into direction b (both unit length).
		private static Quaternion FromTo(Vector3 a, Vector3 b)
		{
			float tDot = Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f);
			Vector3 tAxis = Vector3.Cross(a, b);
			if (tAxis.sqrMagnitude < 1E-12f)
			{
				if (tDot > 0f)
					return identity;
				// Opposite: half a turn about any axis across a.
				tAxis = Vector3.Cross(a, Vector3.up);
				if (tAxis.sqrMagnitude < 1E-12f)
					tAxis = Vector3.Cross(a, Vector3.right);
				return AngleAxis(180f, tAxis);
			}
			return AngleAxis((float)(Math.Acos(tDot) * (180.0 / Math.PI)), tAxis);
		}

		// Rotation whose matrix has the columns aX, aY, aZ (an orthonormal basis).
		private static Quaternion FromBasis(Vector3 aX, Vector3 aY, Vector3 aZ)
		{
			float m00 = aX.x, m01 = aY.x, m02 = aZ.x;
			float m10 = aX.y, m11 = aY.y, m12 = aZ.y;
			float m20 = aX.z, m21 = aY.z, m22 = aZ.z;
			float tTrace = m00 + m11 + m22;
			Quaternion q;
			if (tTrace > 0f)
			{
				float s = MathF.Sqrt(tTrace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = MathF.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = MathF.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = MathF.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalized(q);
		}

		// The matrix of q is Ry * Rx * Rz; read the three angles back from it.
		private static Vector3 ToEuler(Quaternion q)
		{
			double x = q.x, y = q.y, z = q.z, w = q.w;
			double m00 = 1.0 - 2.0 * (y * y + z * z);
			double m01 = 2.0 * (x * y - w * z);
			double m02 = 2.0 * (x * z + w * y);
			double m12 = 2.0 * (y * z - w * x);
			double m20 = 2.0 * (x * z - w * y);
			double m21 = 2.0 * (y * z + w * x);
			double m22 = 1.0 - 2.0 * (x * x + y * y);
			// Column 2 is (sin y cos x, -sin x, cos y cos x); atan2 keeps x exact near +-90.
			double tCosX = Math.Sqrt(m02 * m02 + m22 * m22);
			double tX = Math.Atan2(-m12, tCosX);
			double tY;
			if (tCosX > 1E-6)
				tY = Math.Atan2(m02, m22);
			else
				// Looking straight up or down: Y and Z turn about the same axis; put it all in Y.
				tY = Math.Atan2(-m20, m00);
			// Z from Ry(-y) * M = Rx * Rz, whose first row is (cos z, -sin z, 0): consistent with the y chosen.
			double tCosY = Math.Cos(tY);
			double tSinY = Math.Sin(tY);
			double tZ = Math.Atan2(-(tCosY * m01 - tSinY * m21), tCosY * m00 - tSinY * m20);
			return new Vector3(WrapDegrees(tX), WrapDegrees(tY), WrapDegrees(tZ));
		}

		private static float WrapDegrees(double aRadians)
		{
			// Adding 0 turns -0 into 0.
			double tDeg = aRadians * (180.0 / Math.PI) + 0.0;
			tDeg %= 360.0;
			if (tDeg < 0.0)
				tDeg += 360.0;
			float tResult = (float)tDeg;
			if (tResult >= 360f)
				tResult = 0f;
			return tResult;
		}
	}
}
