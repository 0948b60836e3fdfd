// Stand-in for the Unity engine (physics): what OnCollisionEnter is told about the other collider.
namespace UnityEngine
{
	public class Collision
	{
		internal Collision(Collider aCollider, Rigidbody aRigidbody, ContactPoint[] aContacts)
		{
			collider = aCollider;
			rigidbody = aRigidbody;
			contacts = aContacts;
		}

		public Collider collider { get; private set; }
		public Rigidbody rigidbody { get; private set; }
		public ContactPoint[] contacts { get; private set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public struct ContactPoint
	{
		internal ContactPoint(Vector3 aPoint, Vector3 aNormal)
		{
			point = aPoint;
			normal = aNormal;
		}

		public Vector3 point { get; private set; }
		public Vector3 normal { get; private set; }     // points away from the other collider
	}
}
