// Stand-in for the Unity engine (physics): a physics material, held by colliders; it changes nothing here.
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial()
		{
		}

		public PhysicMaterial(string name)
		{
			this.name = name;
		}
	}
}
