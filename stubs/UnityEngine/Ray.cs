// Stand-in for the Unity engine (UnityEngine.Ray): an origin and a unit direction.
using System.Globalization;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 pOrigin;
		private Vector3 pDirection;

		public Ray(Vector3 origin, Vector3 direction)
		{
			pOrigin = origin;
			pDirection = direction.normalized;
		}

		public Vector3 origin { get { return pOrigin; } set { pOrigin = value; } }

		// Stored normalized, as in Unity.
		public Vector3 direction { get { return pDirection; } set { pDirection = value.normalized; } }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", pOrigin, pDirection);
		}
	}
}
