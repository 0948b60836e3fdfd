// Stand-in for the Unity engine (physics): ray and sphere queries against collider boxes, and the fixed-step simulation.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics
	{
		internal const int DefaultRaycastLayers = ~(1 << 2);    // every layer but "Ignore Raycast"
		internal const float Eps = 0.001f;                       // boxes closer than this are touching, not overlapping
		internal const float ContactGap = 0.01f;                 // boxes this close count as in contact for the messages

		private static Vector3 pGravity = new Vector3(0f, -9.81f, 0f);
		private static HashSet<Pair> pIgnored = new HashSet<Pair>();
		private static HashSet<Pair> pTouching = new HashSet<Pair>();

		public static Vector3 gravity { get { return pGravity; } set { pGravity = value; } }

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (ignore)
				pIgnored.Add(new Pair(collider1, collider2));
			else
				pIgnored.Remove(new Pair(collider1, collider2));
		}

		internal static bool Ignored(Collider a, Collider b)
		{
			return pIgnored.Count > 0 && pIgnored.Contains(new Pair(a, b));
		}

		// Forgets ignored pairs, contacts and a changed gravity (for a fresh engine).
		internal static void Reset()
		{
			pGravity = new Vector3(0f, -9.81f, 0f);
			pIgnored.Clear();
			pTouching.Clear();
		}

		// --- Queries ---

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit tHit;
			return Cast(origin, direction, out tHit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		// The nearest enabled collider (triggers too) on the mask's layers that the ray enters within the distance.
		// A collider the ray starts inside is not hit.
		private static bool Cast(Vector3 aOrigin, Vector3 aDirection, out RaycastHit aHit, float aDistance, int aMask)
		{
			aHit = new RaycastHit();
			float tLength = aDirection.magnitude;
			if (tLength < 1e-6f || aDistance < 0f)
				return false;
			Vector3 tDir = aDirection / tLength;
			bool tFound = false;
			float tBest = aDistance;
			foreach (Collider tCollider in Runtime.FindAll<Collider>())
			{
				if (!tCollider.enabled || (aMask & (1 << tCollider.gameObject.layer)) == 0)
					continue;
				float tDist;
				int tAxis;
				if (!tCollider.WorldBox().RayEnters(aOrigin, tDir, out tDist, out tAxis) || tDist > tBest)
					continue;
				Vector3 tNormal = Vector3.zero;
				Set(ref tNormal, tAxis, Get(tDir, tAxis) > 0f ? -1f : 1f);
				aHit = new RaycastHit(tCollider, aOrigin + tDir * tDist, tNormal, tDist);
				tBest = tDist;
				tFound = true;
			}
			return tFound;
		}

		// Enabled colliders (triggers too) on the mask's layers whose box comes within the radius of the position.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> tFound = new List<Collider>();
			foreach (Collider tCollider in Runtime.FindAll<Collider>())
			{
				if (!tCollider.enabled || (layerMask & (1 << tCollider.gameObject.layer)) == 0)
					continue;
				Box tBox = tCollider.WorldBox();
				Vector3 tClosest = new Vector3(Clamp(position.x, tBox.lo[0], tBox.hi[0]), Clamp(position.y, tBox.lo[1], tBox.hi[1]),
					Clamp(position.z, tBox.lo[2], tBox.hi[2]));
				if ((tClosest - position).sqrMagnitude <= radius * radius)
					tFound.Add(tCollider);
			}
			return tFound.ToArray();
		}

		// --- Simulation (called by Runtime every fixed step) ---

		internal static void Simulate(float dt)
		{
			pIgnored.RemoveWhere(p => p.a == null || p.b == null);
			List<Collider> tColliders = Runtime.FindAll<Collider>().FindAll(c => c.enabled);
			Rigidbody[] tOwners = new Rigidbody[tColliders.Count];
			for (int i = 0; i < tColliders.Count; i++)
				tOwners[i] = tColliders[i].Body();

			foreach (Rigidbody tBody in Runtime.FindAll<Rigidbody>())
			{
				Vector3 tMotion = tBody.Integrate(dt);
				int tBlocked = 0;
				if (tMotion != Vector3.zero)
				{
					// The body's solid colliders move as one box and stop at the other solid colliders.
					Box tOwn = null;
					List<Collider> tMine = new List<Collider>();
					for (int i = 0; i < tColliders.Count; i++)
					{
						if (tOwners[i] != tBody || tColliders[i].isTrigger)
							continue;
						tMine.Add(tColliders[i]);
						tOwn = Box.Union(tOwn, tColliders[i].WorldBox());
					}
					if (tOwn != null)
					{
						List<Box> tBlockers = new List<Box>();
						for (int i = 0; i < tColliders.Count; i++)
							if (tOwners[i] != tBody && !tColliders[i].isTrigger && !tMine.Exists(m => Ignored(m, tColliders[i])))
								tBlockers.Add(tColliders[i].WorldBox());
						Vector3 tLift = new Vector3(0f, Lift(tOwn, tBlockers, (tOwn.hi[1] - tOwn.lo[1]) * 0.25f), 0f);
						tMotion = tLift + Sweep(tOwn.Moved(tLift), tMotion, tBlockers, out tBlocked);
					}
				}
				tBody.Apply(tMotion, tBlocked, dt);
			}
			DetectContacts(tColliders, tOwners);
		}

		// Pairs that start touching this step get OnTriggerEnter (one side a trigger, one side moving: a rigidbody or
		// a character controller) or OnCollisionEnter (both solid, one a non-kinematic rigidbody), once until they part.
		private static void DetectContacts(List<Collider> aColliders, Rigidbody[] aOwners)
		{
			int n = aColliders.Count;
			Box[] tBoxes = new Box[n];
			for (int i = 0; i < n; i++)
				tBoxes[i] = aColliders[i].WorldBox();
			HashSet<Pair> tNow = new HashSet<Pair>();
			List<int[]> tEntered = new List<int[]>();
			for (int i = 0; i < n; i++)
			{
				if (aOwners[i] == null && !(aColliders[i] is CharacterController))
					continue;
				for (int j = 0; j < n; j++)
				{
					Collider a = aColliders[i], b = aColliders[j];
					if (i == j || a.gameObject == b.gameObject || (aOwners[i] != null && aOwners[i] == aOwners[j]))
						continue;
					bool tTrigger = a.isTrigger || b.isTrigger;
					bool tDynamic = (aOwners[i] != null && !aOwners[i].isKinematic) || (aOwners[j] != null && !aOwners[j].isKinematic);
					if (!tTrigger && !tDynamic)
						continue;
					if (Ignored(a, b) || !tBoxes[i].Overlaps(tBoxes[j], ContactGap))
						continue;
					Pair tPair = new Pair(a, b);
					if (tNow.Add(tPair) && !pTouching.Contains(tPair))
						tEntered.Add(new int[] { i, j });
				}
			}
			pTouching = tNow;

			foreach (int[] tIndex in tEntered)
			{
				Collider a = aColliders[tIndex[0]], b = aColliders[tIndex[1]];
				if (a == null || b == null)
					continue;   // destroyed by an earlier message
				if (a.isTrigger || b.isTrigger)
				{
					Send(a, "OnTriggerEnter", b);
					if (a != null && b != null)
						Send(b, "OnTriggerEnter", a);
				}
				else
				{
					Box tA = tBoxes[tIndex[0]], tB = tBoxes[tIndex[1]];
					Collision tForA = MakeCollision(a, b, tA, tB), tForB = MakeCollision(b, a, tB, tA);
					Send(a, "OnCollisionEnter", tForA);
					if (a != null && b != null)
						Send(b, "OnCollisionEnter", tForB);
				}
			}
		}

		// To the collider's object, and to its rigidbody's object when that is another one.
		private static void Send(Collider aCollider, string aMessage, object aValue)
		{
			Rigidbody tBody = aCollider.Body();
			aCollider.SendMessage(aMessage, aValue, SendMessageOptions.DontRequireReceiver);
			if (tBody != null && aCollider != null && tBody.gameObject != aCollider.gameObject)
				tBody.SendMessage(aMessage, aValue, SendMessageOptions.DontRequireReceiver);
		}

		// What aSelf is told about touching aOther: the contact is the middle of the touching region, its normal points
		// from aOther towards aSelf along the axis where the boxes overlap least.
		private static Collision MakeCollision(Collider aSelf, Collider aOther, Box aSelfBox, Box aOtherBox)
		{
			Vector3 tPoint = Vector3.zero, tNormal = Vector3.zero;
			int tAxis = 0;
			float tLeast = float.PositiveInfinity;
			for (int k = 0; k < 3; k++)
			{
				float tLo = Math.Max(aSelfBox.lo[k], aOtherBox.lo[k]), tHi = Math.Min(aSelfBox.hi[k], aOtherBox.hi[k]);
				Set(ref tPoint, k, (tLo + tHi) * 0.5f);
				if (tHi - tLo < tLeast)
				{
					tLeast = tHi - tLo;
					tAxis = k;
				}
			}
			float tSide = (aSelfBox.lo[tAxis] + aSelfBox.hi[tAxis]) - (aOtherBox.lo[tAxis] + aOtherBox.hi[tAxis]);
			Set(ref tNormal, tAxis, tSide >= 0f ? 1f : -1f);
			Rigidbody tOtherBody = aOther.Body();
			return new Collision(aOther, tOtherBody, new ContactPoint[] { new ContactPoint(tPoint, tNormal) });
		}

		// --- Movement against boxes (rigidbodies and character controllers) ---

		// Moves aBox by aMotion one axis at a time (y, then x, then z), stopping at the face of any blocker it would run
		// into. Blockers it already overlaps at the start are passed through. aBlocked gets bit k for each stopped axis.
		internal static Vector3 Sweep(Box aBox, Vector3 aMotion, List<Box> aBlockers, out int aBlocked)
		{
			aBlocked = 0;
			Box tBox = aBox.Moved(Vector3.zero);
			List<Box> tSolid = aBlockers.FindAll(b => !b.Overlaps(aBox, -Eps));
			Vector3 tDone = Vector3.zero;
			foreach (int k in new int[] { 1, 0, 2 })
			{
				float tWant = Get(aMotion, k), d = tWant;
				if (d == 0f)
					continue;
				foreach (Box b in tSolid)
				{
					if (!tBox.OverlapsBeside(b, k))
						continue;
					if (d > 0f && b.lo[k] >= tBox.hi[k] - Eps)
						d = Math.Min(d, Math.Max(0f, b.lo[k] - tBox.hi[k]));
					else if (d < 0f && b.hi[k] <= tBox.lo[k] + Eps)
						d = Math.Max(d, Math.Min(0f, b.hi[k] - tBox.lo[k]));
				}
				if (d != tWant)
					aBlocked |= 1 << k;
				tBox.lo[k] += d;
				tBox.hi[k] += d;
				Set(ref tDone, k, d);
			}
			return tDone;
		}

		// How far aBox must rise to stand on the solid boxes it has sunk into from above by at most aMaxDepth
		// (a character or body placed with its feet a little in the ground is pushed out instead of falling through).
		internal static float Lift(Box aBox, List<Box> aBlockers, float aMaxDepth)
		{
			float tLift = 0f, tMiddle = (aBox.lo[1] + aBox.hi[1]) * 0.5f;
			foreach (Box b in aBlockers)
			{
				float tDepth = b.hi[1] - aBox.lo[1];
				if (tDepth > Eps && tDepth <= aMaxDepth && b.hi[1] < tMiddle && b.Overlaps(aBox, -Eps))
					tLift = Math.Max(tLift, tDepth);
			}
			return tLift;
		}

		// --- Small helpers ---

		internal static float Get(Vector3 v, int k)
		{
			return k == 0 ? v.x : (k == 1 ? v.y : v.z);
		}

		internal static void Set(ref Vector3 v, int k, float aValue)
		{
			if (k == 0) v.x = aValue;
			else if (k == 1) v.y = aValue;
			else v.z = aValue;
		}

		internal static Vector3 Abs(Vector3 v)
		{
			return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		}

		private static float Clamp(float v, float aLo, float aHi)
		{
			return v < aLo ? aLo : (v > aHi ? aHi : v);
		}

		// An unordered pair of colliders, compared by identity.
		private struct Pair : IEquatable<Pair>
		{
			public readonly Collider a, b;

			public Pair(Collider a, Collider b)
			{
				this.a = a;
				this.b = b;
			}

			public bool Equals(Pair o)
			{
				return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
			}

			public override bool Equals(object o)
			{
				return o is Pair && Equals((Pair)o);
			}

			public override int GetHashCode()
			{
				return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
			}
		}
	}

	// An axis-aligned box in world space: lo and hi corners by axis (0 x, 1 y, 2 z).
	internal sealed class Box
	{
		public readonly float[] lo = new float[3], hi = new float[3];

		public Box(Vector3 aMin, Vector3 aMax)
		{
			for (int k = 0; k < 3; k++)
			{
				lo[k] = Physics.Get(aMin, k);
				hi[k] = Physics.Get(aMax, k);
			}
		}

		public Vector3 Min { get { return new Vector3(lo[0], lo[1], lo[2]); } }
		public Vector3 Max { get { return new Vector3(hi[0], hi[1], hi[2]); } }

		public Box Moved(Vector3 d)
		{
			return new Box(Min + d, Max + d);
		}

		public static Box Union(Box a, Box b)
		{
			if (a == null)
				return b;
			return new Box(new Vector3(Math.Min(a.lo[0], b.lo[0]), Math.Min(a.lo[1], b.lo[1]), Math.Min(a.lo[2], b.lo[2])),
				new Vector3(Math.Max(a.hi[0], b.hi[0]), Math.Max(a.hi[1], b.hi[1]), Math.Max(a.hi[2], b.hi[2])));
		}

		// Overlap on every axis, with the other box grown by aGrow (negative: must go deeper than -aGrow).
		public bool Overlaps(Box o, float aGrow)
		{
			for (int k = 0; k < 3; k++)
				if (lo[k] >= o.hi[k] + aGrow || hi[k] <= o.lo[k] - aGrow)
					return false;
			return true;
		}

		// Real overlap on the two axes other than aAxis (so a move along aAxis would run into o).
		public bool OverlapsBeside(Box o, int aAxis)
		{
			for (int k = 0; k < 3; k++)
				if (k != aAxis && (lo[k] >= o.hi[k] - Physics.Eps || hi[k] <= o.lo[k] + Physics.Eps))
					return false;
			return true;
		}

		// Slab test: the distance at which the ray (unit direction) enters the box and the axis of the face it enters by.
		// False when it misses or starts inside.
		public bool RayEnters(Vector3 aOrigin, Vector3 aDir, out float aDistance, out int aAxis)
		{
			aDistance = 0f;
			aAxis = -1;
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			for (int k = 0; k < 3; k++)
			{
				float o = Physics.Get(aOrigin, k), d = Physics.Get(aDir, k);
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < lo[k] || o > hi[k])
						return false;
					continue;
				}
				float t1 = (lo[k] - o) / d, t2 = (hi[k] - o) / d;
				if (t1 > t2)
				{
					float tSwap = t1;
					t1 = t2;
					t2 = tSwap;
				}
				if (t1 > tNear)
				{
					tNear = t1;
					aAxis = k;
				}
				tFar = Math.Min(tFar, t2);
				if (tNear > tFar)
					return false;
			}
			if (tNear < 0f || aAxis < 0)
				return false;
			aDistance = tNear;
			return true;
		}
	}
}
