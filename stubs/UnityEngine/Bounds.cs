// Stand-in for the Unity engine (UnityEngine.Bounds): an axis-aligned box by centre and size.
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
		public Vector3 min { get { return pCenter - pExtents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return pCenter + pExtents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			pExtents = (max - min) * 0.5f;
			pCenter = min + pExtents;
		}

		public override string ToString()
		{
			return "Center: " + pCenter + ", Extents: " + pExtents;
		}
	}
}
