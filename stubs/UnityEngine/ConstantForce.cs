// Stand-in for the Unity engine (physics): a force added to the object's rigidbody every fixed step.
namespace UnityEngine
{
	public class ConstantForce : Behaviour
	{
		public Vector3 force { get; set; }
	}
}
