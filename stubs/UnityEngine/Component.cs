// Stand-in for the Unity engine (UnityEngine.Component): a part of a GameObject, with Unity 4's look-up shortcuts.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public Component()
		{
			// AddComponent names the object being built before it runs the constructor.
			owner = Runtime.constructingOwner;
			Runtime.constructingOwner = null;
		}

		// Called on a copy made by Instantiate, after its references were moved to the copied hierarchy:
		// parts that hold their own collections copy them here.
		internal virtual void CopiedFrom(Component source)
		{
		}

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return (object)owner == null ? null : owner.pTransform; } }

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }

		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public Animation animation { get { return owner.animation; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Collider collider { get { return owner.collider; } }
		public Camera camera { get { return owner.camera; } }
		public ParticleSystem particleSystem { get { return owner.particleSystem; } }

		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { owner.SendMessageUpwards(methodName, value, options); }
	}
}
