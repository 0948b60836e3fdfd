// Stand-in for the Unity engine (physics): a character controller, an upright box moved by Move and stopped by solid colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public class CharacterController : Collider
	{
		private const float GroundSkin = 0.05f;   // ground this close below the feet counts as stood on

		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float slopeLimit { get; set; } = 45f;     // kept only: the ground here is boxes
		public float stepOffset { get; set; } = 0.3f;

		// The capsule taken as a box radius x height x radius; it does not turn with the object.
		internal override Box WorldBox()
		{
			Vector3 tScale = LossyScale();
			float tRadius = radius * Math.Max(Math.Abs(tScale.x), Math.Abs(tScale.z));
			float tHalfHeight = Math.Max(height * Math.Abs(tScale.y) * 0.5f, tRadius);
			Vector3 tMid = transform.position + Vector3.Scale(center, tScale);
			Vector3 tExtents = new Vector3(tRadius, tHalfHeight, tRadius);
			return new Box(tMid - tExtents, tMid + tExtents);
		}

		// Moves by motion, stopping per axis at solid colliders (climbing edges up to stepOffset high), and tells
		// which sides were touched.
		public CollisionFlags Move(Vector3 motion)
		{
			List<Box> tBlockers = Blockers();
			Box tStart = WorldBox();
			Vector3 tLift = new Vector3(0f, Physics.Lift(tStart, tBlockers, Math.Max(stepOffset, 0.1f)), 0f);
			tStart = tStart.Moved(tLift);
			int tBlocked;
			Vector3 tMoved = Physics.Sweep(tStart, motion, tBlockers, out tBlocked);

			if ((tBlocked & 5) != 0 && stepOffset > 0f && motion.y <= 0f)
			{
				// Try again over the obstacle: up by stepOffset, across, and down again.
				int tUpBlocked, tAcrossBlocked, tDownBlocked;
				Vector3 tUp = Physics.Sweep(tStart, new Vector3(0f, stepOffset, 0f), tBlockers, out tUpBlocked);
				Box tRaised = tStart.Moved(tUp);
				Vector3 tAcross = Physics.Sweep(tRaised, new Vector3(motion.x, 0f, motion.z), tBlockers, out tAcrossBlocked);
				Vector3 tDown = Physics.Sweep(tRaised.Moved(tAcross), new Vector3(0f, motion.y - tUp.y, 0f), tBlockers, out tDownBlocked);
				if (Flat(tAcross) > Flat(tMoved) + Physics.Eps)
				{
					tMoved = tUp + tAcross + tDown;
					tBlocked = (tAcrossBlocked & 5) | (tDownBlocked & 2);
				}
			}

			CollisionFlags tFlags = CollisionFlags.None;
			if ((tBlocked & 5) != 0)
				tFlags |= CollisionFlags.Sides;
			if ((tBlocked & 2) != 0)
				tFlags |= motion.y > 0f ? CollisionFlags.Above : CollisionFlags.Below;
			if (motion.y <= 0f && (tFlags & CollisionFlags.Below) == 0)
			{
				int tProbe;
				Physics.Sweep(tStart.Moved(tMoved), new Vector3(0f, -GroundSkin, 0f), tBlockers, out tProbe);
				if (tProbe != 0)
					tFlags |= CollisionFlags.Below;
			}

			if (tMoved + tLift != Vector3.zero)
				transform.position += tMoved + tLift;
			return tFlags;
		}

		private static float Flat(Vector3 v)
		{
			return v.x * v.x + v.z * v.z;
		}

		// Boxes of the enabled solid colliders outside this object's own hierarchy that are not ignored with it.
		private List<Box> Blockers()
		{
			List<Box> tBoxes = new List<Box>();
			foreach (Collider tCollider in Runtime.FindAll<Collider>())
			{
				if (!tCollider.enabled || tCollider.isTrigger || Physics.Ignored(this, tCollider))
					continue;
				bool tOwn = false;
				for (Transform t = tCollider.transform; t != null && !tOwn; t = t.parent)
					tOwn = t == transform;
				if (!tOwn)
					tBoxes.Add(tCollider.WorldBox());
			}
			return tBoxes;
		}
	}
}
