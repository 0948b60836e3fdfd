// Stand-in for the Unity engine (UnityEngine.Transform): parent and ordered children, local and world pose, look-up by path.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPos = Vector3.zero;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = Vector3.one;
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		// A bone its animation's clips key ("keyed" in a bundle's description): a playing clip writes this pose back.
		internal bool keyed;
		internal Vector3 keyPos, keyScl;
		internal Quaternion keyRot;

		internal Transform()
		{
		}

		// --- Hierarchy ---

		// Setting keeps the world pose.
		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform newParent, bool keepWorld)
		{
			if (IsNull(newParent))
				newParent = null;
			if (ReferenceEquals(newParent, parentT))
				return;
			for (Transform t = newParent; t != null; t = t.parentT)
			{
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Cannot make " + name + " a child of itself or of its own children");
					return;
				}
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = LossyScale();
			if (parentT != null)
				parentT.children.Remove(this);
			parentT = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (keepWorld)
			{
				position = worldPos;
				rotation = worldRot;
				localScl = newParent == null ? worldScale : Divide(worldScale, newParent.LossyScale());
			}
			Runtime.SyncTree(owner);
		}

		public int childCount { get { return children.Count; } }

		public int GetChildCount()
		{
			return children.Count;
		}

		// A placeholder makes blank children up to the index asked for.
		public Transform GetChild(int index)
		{
			if (index >= 0 && index < children.Count)
				return children[index];
			if (index >= 0 && (object)owner != null && owner.placeholder)
			{
				while (children.Count <= index)
					Runtime.MakeBlankChild(this, "Child" + children.Count);
				return children[index];
			}
			throw new UnityException("Transform child out of bounds");
		}

		// By name, or by a path of names separated by '/'; inactive children count too.
		// A placeholder makes the missing part of the path out of blank children.
		public Transform Find(string name)
		{
			return FindPath(name, (object)owner != null && owner.placeholder);
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		internal Transform FindPath(string path, bool createMissing)
		{
			if (path == null)
				return null;
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (!child.owner.destroyed && child.owner.objectName == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					if (!createMissing)
						return null;
					next = Runtime.MakeBlankChild(current, part);
				}
				current = next;
			}
			return current;
		}

		// foreach over the direct children, in order (a snapshot, so the loop may change them).
		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		// --- Pose ---

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = Normalized(value); }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRot = Normalized(Quaternion.Euler(value)); }
		}

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = Normalized(parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// World scale, taken as the product of the local scales (exact without rotated non-uniform scale).
		internal Vector3 LossyScale()
		{
			Vector3 s = localScl;
			for (Transform t = parentT; t != null; t = t.parentT)
				s = Vector3.Scale(s, t.localScl);
			return s;
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPos + localRot * Vector3.Scale(localScl, point);
			return parentT == null ? p : parentT.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentT == null ? point : parentT.InverseTransformPoint(point);
			return Divide(Quaternion.Inverse(localRot) * (p - localPos), localScl);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		// --- Motion ---

		// Euler angles in degrees about the object's own axes.
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRot = Normalized(localRot * Quaternion.Euler(xAngle, yAngle, zAngle));
		}

		// Unity 4's obsolete form: about a world axis through the object's own position, angle in radians.
		public void RotateAround(Vector3 axis, float angle)
		{
			rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude < 1e-12f)
				return;
			rotation = Quaternion.LookRotation(direction, worldUp);
		}

		// --- Helpers ---

		private static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		private static Quaternion Normalized(Quaternion q)
		{
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (m < 1e-6f || float.IsNaN(m))
				return Quaternion.identity;
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}
	}
}
