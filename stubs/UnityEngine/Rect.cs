// Stand-in for the Unity engine (UnityEngine.Rect): a 2D rectangle by position and size.
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Holds only position and size, compared exactly; unlike Unity's Rect, it has no xMin, xMax,
	/// center, Contains or Overlaps members.
	/// </summary>
	public struct Rect
	{
		private float pX;
		private float pY;
		private float pWidth;
		private float pHeight;

		public Rect(float left, float top, float width, float height)
		{
			pX = left;
			pY = top;
			pWidth = width;
			pHeight = height;
		}

		public float x { get { return pX; } set { pX = value; } }
		public float y { get { return pY; } set { pY = value; } }
		public float width { get { return pWidth; } set { pWidth = value; } }
		public float height { get { return pHeight; } set { pHeight = value; } }

		public static bool operator ==(Rect lhs, Rect rhs)
		{
			return lhs.pX == rhs.pX && lhs.pY == rhs.pY && lhs.pWidth == rhs.pWidth && lhs.pHeight == rhs.pHeight;
		}

		public static bool operator !=(Rect lhs, Rect rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object other)
		{
			return other is Rect && this == (Rect)other;
		}

		public override int GetHashCode()
		{
			return pX.GetHashCode() ^ (pWidth.GetHashCode() << 2) ^ (pY.GetHashCode() >> 2) ^ (pHeight.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", pX, pY, pWidth, pHeight);
		}
	}
}
