// Stand-in for the Unity engine (UnityEngine.Object): names, identity, "destroyed equals null", Destroy, Instantiate.
namespace UnityEngine
{
	public class Object
	{
		private static int pNextId;

		internal int instanceId;
		internal string objectName = "";   // components answer with their GameObject's name instead
		internal bool destroyed;

		public Object()
		{
			instanceId = ++pNextId;
		}

		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null && (object)c.owner != null)
					return c.owner.objectName;
				return objectName;
			}
			set
			{
				Component c = this as Component;
				if (c != null && (object)c.owner != null)
					c.owner.objectName = value;
				else
					objectName = value;
			}
		}

		// A copy with its own identity (Instantiate does the rest).
		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = ++pNextId;
			copy.destroyed = false;
			return copy;
		}

		internal static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x);
			bool yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return (object)x == (object)y;
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			if (other == null)
				return destroyed;
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// Deferred to the end of the frame; with t, after t seconds of scaled time.
		public static void Destroy(Object obj)
		{
			Runtime.ScheduleDestroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Runtime.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
				return;
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component)
				go = ((Component)target).owner;
			// Unity honours this only for root GameObjects and components on them, and warns about
			// others; this stub sets the flag on any GameObject it reaches, root or child.
			if ((object)go != null)
				go.keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Runtime.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Runtime.Clone(original, true, position, rotation);
		}
	}
}
