// Stand-in for the Unity engine (UnityEngine.Projector): held projection settings; projects nothing.
namespace UnityEngine
{
	public class Projector : Behaviour
	{
		public float nearClipPlane { get; set; } = 0.1f;
		public float farClipPlane { get; set; } = 100f;
		public float orthographicSize { get; set; } = 10f;
		public Material material { get; set; }
	}
}
