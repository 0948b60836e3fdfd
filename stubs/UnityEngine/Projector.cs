// Stand-in for the Unity engine (UnityEngine.Projector): held projection settings; projects nothing.
namespace UnityEngine
{
	public class Projector : Behaviour
	{
		public float farClipPlane { get; set; } = 100f;
	}
}
