// Stand-in for the Unity engine (physics): colliders, each taken as an axis-aligned box in world space.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		private bool pEnabled = true;

		// Unity 4: a collider has its own enabled flag (it is not a Behaviour).
		public bool enabled { get { return pEnabled; } set { pEnabled = value; } }
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }

		public Bounds bounds
		{
			get
			{
				Box tBox = WorldBox();
				return new Bounds((tBox.Min + tBox.Max) * 0.5f, tBox.Max - tBox.Min);
			}
		}

		// The shape as a box in the object's own space (centre and size before scale).
		internal virtual void LocalBox(out Vector3 center, out Vector3 size)
		{
			center = Vector3.zero;
			size = Vector3.one;
		}

		// The local box scaled, turned and placed by the transform, as the world box around it.
		internal virtual Box WorldBox()
		{
			Vector3 tCenter, tSize;
			LocalBox(out tCenter, out tSize);
			Vector3 tScale = LossyScale();
			Quaternion tRot = transform.rotation;
			Vector3 tHalf = Vector3.Scale(tSize, tScale) * 0.5f;
			Vector3 tExtents = Physics.Abs(tRot * new Vector3(tHalf.x, 0f, 0f)) + Physics.Abs(tRot * new Vector3(0f, tHalf.y, 0f))
				+ Physics.Abs(tRot * new Vector3(0f, 0f, tHalf.z));
			Vector3 tMid = transform.position + tRot * Vector3.Scale(tCenter, tScale);
			return new Box(tMid - tExtents, tMid + tExtents);
		}

		// Scale of the object in the world, ignoring the parents' rotations.
		internal Vector3 LossyScale()
		{
			Vector3 tScale = Vector3.one;
			for (Transform t = transform; t != null; t = t.parent)
				tScale = Vector3.Scale(tScale, t.localScale);
			return tScale;
		}

		// The rigidbody this collider moves with: on its own object or the nearest parent.
		internal Rigidbody Body()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Rigidbody tBody = t.GetComponent<Rigidbody>();
				if (tBody != null)
					return tBody;
			}
			return null;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override void LocalBox(out Vector3 aCenter, out Vector3 aSize)
		{
			aCenter = center;
			aSize = size;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		// A sphere does not turn: its box is the radius times the largest scale.
		internal override Box WorldBox()
		{
			Vector3 tScale = LossyScale();
			float tRadius = radius * Math.Max(Math.Abs(tScale.x), Math.Max(Math.Abs(tScale.y), Math.Abs(tScale.z)));
			Vector3 tMid = transform.position + transform.rotation * Vector3.Scale(center, tScale);
			Vector3 tExtents = new Vector3(tRadius, tRadius, tRadius);
			return new Box(tMid - tExtents, tMid + tExtents);
		}
	}

	public class MeshCollider : Collider
	{
		public bool convex { get; set; }

		// There are no meshes here: the mesh is taken as a box of this size and centre; unless content says
		// otherwise, the box of the object's renderer, or a unit box.
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal bool sizeSet;

		internal override void LocalBox(out Vector3 aCenter, out Vector3 aSize)
		{
			aCenter = center;
			aSize = size;
			Renderer tRenderer = sizeSet ? null : gameObject.GetComponent<Renderer>();
			if (tRenderer != null)
			{
				aCenter = tRenderer.boundsCenter;
				aSize = tRenderer.boundsSize;
			}
		}
	}
}
