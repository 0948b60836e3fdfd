// Stand-in for the Unity engine (UnityEngine.Bounds): an axis-aligned box by centre and size.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 pCenter;
		private Vector3 pExtents;

		public Bounds(Vector3 center, Vector3 size)
		{
			pCenter = center;
			pExtents = size * 0.5f;
		}

		public Vector3 center { get { return pCenter; } set { pCenter = value; } }
		public Vector3 size { get { return pExtents * 2f; } set { pExtents = value * 0.5f; } }
		public Vector3 extents { get { return pExtents; } set { pExtents = value; } }
		public Vector3 min { get { return pCenter - pExtents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return pCenter + pExtents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			pExtents = (max - min) * 0.5f;
			pCenter = min + pExtents;
		}

		// Grows the box to hold the point.
		public void Encapsulate(Vector3 point)
		{
			Vector3 tMin = min;
			Vector3 tMax = max;
			SetMinMax(new Vector3(Math.Min(tMin.x, point.x), Math.Min(tMin.y, point.y), Math.Min(tMin.z, point.z)),
			          new Vector3(Math.Max(tMax.x, point.x), Math.Max(tMax.y, point.y), Math.Max(tMax.z, point.z)));
		}

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.min);
			Encapsulate(bounds.max);
		}

		// Points on the surface count as inside.
		public bool Contains(Vector3 point)
		{
			Vector3 tMin = min;
			Vector3 tMax = max;
			return point.x >= tMin.x && point.x <= tMax.x
				&& point.y >= tMin.y && point.y <= tMax.y
				&& point.z >= tMin.z && point.z <= tMax.z;
		}

		// Boxes that touch count as intersecting.
		public bool Intersects(Bounds bounds)
		{
			Vector3 tMin = min;
			Vector3 tMax = max;
			Vector3 tOMin = bounds.min;
			Vector3 tOMax = bounds.max;
			return tMin.x <= tOMax.x && tMax.x >= tOMin.x
				&& tMin.y <= tOMax.y && tMax.y >= tOMin.y
				&& tMin.z <= tOMax.z && tMax.z >= tOMin.z;
		}

		// Slab test. A ray starting inside the box hits it at distance 0.
		public bool IntersectRay(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 tOrigin = ray.origin;
			Vector3 tDir = ray.direction;
			Vector3 tMin = min;
			Vector3 tMax = max;
			float tNear = float.NegativeInfinity;
			float tFar = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float tO = i == 0 ? tOrigin.x : (i == 1 ? tOrigin.y : tOrigin.z);
				float tD = i == 0 ? tDir.x : (i == 1 ? tDir.y : tDir.z);
				float tLo = i == 0 ? tMin.x : (i == 1 ? tMin.y : tMin.z);
				float tHi = i == 0 ? tMax.x : (i == 1 ? tMax.y : tMax.z);
				if (Math.Abs(tD) < 1E-12f)
				{
					if (tO < tLo || tO > tHi)
						return false;
					continue;
				}
				float t1 = (tLo - tO) / tD;
				float t2 = (tHi - tO) / tD;
				if (t1 > t2)
				{
					float tSwap = t1;
					t1 = t2;
					t2 = tSwap;
				}
				if (t1 > tNear)
					tNear = t1;
				if (t2 < tFar)
					tFar = t2;
				if (tNear > tFar)
					return false;
			}
			if (tFar < 0f)
				return false;
			distance = tNear > 0f ? tNear : 0f;
			return true;
		}

		public override string ToString()
		{
			return "Center: " + pCenter + ", Extents: " + pExtents;
		}
	}
}
