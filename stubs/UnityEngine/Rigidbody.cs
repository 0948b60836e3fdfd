// Stand-in for the Unity engine (physics): a rigidbody moved each fixed step by its velocity, forces and gravity.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		private const float MaxAngularVelocity = 7f;   // rad/s, as Unity's default

		private float pMass = 1f;
		private Vector3 pForce, pAcceleration, pVelocityChange;      // gathered until the next fixed step
		private Vector3 pTorque, pAngularAcceleration, pAngularChange;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get { return pMass; } set { pMass = Math.Max(value, 1e-7f); } }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }                // nothing is drawn: kept only
		public CollisionDetectionMode collisionDetectionMode { get; set; }      // moves are swept anyway: kept only

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set
			{
				if (value)
					constraints |= RigidbodyConstraints.FreezeRotation;
				else
					constraints &= ~RigidbodyConstraints.FreezeRotation;
			}
		}

		// The mass is taken as sitting at the object's position.
		public Vector3 worldCenterOfMass { get { return transform.position; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: pForce += force; break;
				case ForceMode.Acceleration: pAcceleration += force; break;
				case ForceMode.Impulse: pVelocityChange += force / pMass; break;
				default: pVelocityChange += force; break;
			}
		}

		// Torque turns the body as if its inertia were its mass.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: pTorque += torque; break;
				case ForceMode.Acceleration: pAngularAcceleration += torque; break;
				case ForceMode.Impulse: pAngularChange += torque / pMass; break;
				default: pAngularChange += torque; break;
			}
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		// Applies the gathered forces, gravity, a constant force, drag and the constraints to the velocities;
		// returns the move wanted this step.
		internal Vector3 Integrate(float dt)
		{
			Vector3 tForce = pForce, tTorque = pTorque;
			Vector3 tAcc = pAcceleration, tAngularAcc = pAngularAcceleration;
			Vector3 tChange = pVelocityChange, tAngularChange = pAngularChange;
			pForce = pAcceleration = pVelocityChange = pTorque = pAngularAcceleration = pAngularChange = Vector3.zero;
			if (isKinematic)
				return Vector3.zero;

			ConstantForce tConstant = GetComponent<ConstantForce>();
			if (tConstant != null && tConstant.enabled)
				tForce += tConstant.force;
			if (useGravity)
				tAcc += Physics.gravity;

			Vector3 tVelocity = (velocity + (tForce / pMass + tAcc) * dt + tChange) * Math.Max(0f, 1f - drag * dt);
			Vector3 tAngular = (angularVelocity + (tTorque / pMass + tAngularAcc) * dt + tAngularChange) * Math.Max(0f, 1f - angularDrag * dt);
			if (tAngular.magnitude > MaxAngularVelocity)
				tAngular = tAngular.normalized * MaxAngularVelocity;

			int tFrozen = (int)constraints;
			for (int k = 0; k < 3; k++)
			{
				if ((tFrozen & (2 << k)) != 0)
					Physics.Set(ref tVelocity, k, 0f);
				if ((tFrozen & (16 << k)) != 0)
					Physics.Set(ref tAngular, k, 0f);
			}
			velocity = tVelocity;
			angularVelocity = tAngular;
			return tVelocity * dt;
		}

		// Moves and turns the body; the velocity along a stopped axis becomes zero.
		internal void Apply(Vector3 aMoved, int aBlocked, float dt)
		{
			if (isKinematic)
				return;
			Vector3 tVelocity = velocity;
			for (int k = 0; k < 3; k++)
				if ((aBlocked & (1 << k)) != 0)
					Physics.Set(ref tVelocity, k, 0f);
			velocity = tVelocity;
			if (aMoved != Vector3.zero)
				transform.position += aMoved;
			Vector3 tTurn = angularVelocity * dt;
			if (tTurn != Vector3.zero)
				transform.rotation = Quaternion.AngleAxis(tTurn.magnitude * Mathf.Rad2Deg, tTurn) * transform.rotation;
		}
	}
}
