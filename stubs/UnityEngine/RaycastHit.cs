// Stand-in for the Unity engine (physics): what a raycast hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal RaycastHit(Collider aCollider, Vector3 aPoint, Vector3 aNormal, float aDistance)
		{
			collider = aCollider;
			point = aPoint;
			normal = aNormal;
			distance = aDistance;
		}

		public Collider collider { get; private set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }

		// There are no meshes to read UVs from: every hit is at the middle of its texture and of its lightmap,
		// which the game reads as plain ground, not in shadow.
		public Vector2 textureCoord { get { return new Vector2(0.5f, 0.5f); } }
		public Vector2 textureCoord2 { get { return new Vector2(0.5f, 0.5f); } }
	}
}
