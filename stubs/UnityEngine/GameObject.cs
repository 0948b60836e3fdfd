// Stand-in for the Unity engine (UnityEngine.GameObject): components, active state, layer, tag, look-ups and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform pTransform;
		internal bool pActiveSelf = true;
		internal bool isTemplate;    // an asset: not in the scene (no messages, not found), only copied by Instantiate
		internal bool placeholder;   // art that is not here: answers look-ups with blank parts
		internal bool keepOnLoad;    // DontDestroyOnLoad
		internal bool destroying;    // being torn down (OnDisable/OnDestroy running)
		private int pLayer;
		private string pTag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			objectName = name ?? "New Game Object";
			Runtime.RegisterObject(this);
			GameObject saved = Runtime.constructingOwner;   // made while a component is being built: leave its owner
			Runtime.constructingOwner = this;
			pTransform = new Transform();
			pTransform.owner = this;
			Runtime.constructingOwner = saved;
			components.Add(pTransform);
		}

		// An asset template: active, but not in the scene until Instantiate copies it.
		internal static GameObject CreateTemplate(string name)
		{
			GameObject go = new GameObject(name);
			go.isTemplate = true;
			return go;
		}

		internal static GameObject CreatePlaceholder(string name)
		{
			GameObject go = CreateTemplate(name);
			go.placeholder = true;
			return go;
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return pTransform; } }

		public int layer
		{
			get { return pLayer; }
			// Any int is kept here, while Unity accepts only layers 0 to 31.
			set { pLayer = value; }
		}

		public string tag
		{
			get { return pTag; }
			// Any string is stored here, while Unity throws when the tag is not defined in its tag
			// list.
			set { pTag = value; }
		}

		public bool CompareTag(string tag)
		{
			// This is a plain string comparison, while Unity reports an error for a tag that is
			// not defined.
			return pTag == tag;
		}

		public bool activeSelf { get { return pActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = pTransform; t != null; t = t.parentT)
					if (!t.owner.pActiveSelf)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (pActiveSelf == value)
				return;
			pActiveSelf = value;
			Runtime.SyncTree(this);
		}

		// --- Components ---

		public T AddComponent<T>() where T : Component
		{
			return (T)Runtime.AddComponent(this, typeof(T));
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			Component found = FindComponent(type);
			// A placeholder adds and returns a blank part when none is found, while Unity returns
			// null.
			if ((object)found == null && placeholder)
			{
				Type blank = Runtime.BlankPartType(type);
				if (blank != null)
					found = Runtime.AddComponent(this, blank);
			}
			return found;
		}

		internal Component FindComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
			{
				T t = c as T;
				if ((object)t != null && !c.destroyed)
					list.Add(t);
			}
			return list.ToArray();
		}

		// Depth first from this object; objects that are not active in the hierarchy are skipped.
		public T GetComponentInChildren<T>() where T : Component
		{
			foreach (GameObject go in Runtime.Subtree(this))
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components)
				{
					T t = c as T;
					if ((object)t != null && !c.destroyed)
						return t;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Runtime.Subtree(this))
			{
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				foreach (Component c in go.components)
				{
					T t = c as T;
					if ((object)t != null && !c.destroyed)
						list.Add(t);
				}
			}
			return list.ToArray();
		}

		// Legacy shortcuts (Unity 4).
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// --- Look-up of scene objects ---

		// Active scene objects only; "a/b" walks down from an object named a ("/a/b": a must be a root).
		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Runtime.objects)
					if (!go.destroyed && go.objectName == name && Runtime.IsLive(go))
						return go;
				return null;
			}
			bool rooted = name.StartsWith("/", StringComparison.Ordinal);
			string trimmed = name.TrimStart('/');
			int slash = trimmed.IndexOf('/');
			string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
			string rest = slash < 0 ? "" : trimmed.Substring(slash + 1);
			foreach (GameObject go in Runtime.objects)
			{
				if (go.destroyed || go.objectName != first || !Runtime.IsLive(go))
					continue;
				if (rooted && go.pTransform.parentT != null)
					continue;
				Transform t = go.pTransform.FindPath(rest, false);
				if (t != null && Runtime.IsLive(t.owner))
					return t.owner;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, while Unity throws.
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Runtime.objects)
				if (!go.destroyed && go.pTag == tag && Runtime.IsLive(go))
					list.Add(go);
			return list.ToArray();
		}

		// --- Messages by name ---

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, 0);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, 0);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options, 0);
		}

		public void SendMessageUpwards(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, 1);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options, 1);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			Messages.Send(this, methodName, parameter, true, SendMessageOptions.RequireReceiver, -1);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Messages.Send(this, methodName, parameter, true, options, -1);
		}
	}
}
