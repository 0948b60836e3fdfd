// Stand-in for the Unity engine (UnityEngine.ParticleSystem): a duration and an emission switch; emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private float pDuration = 1f;

		// Seconds; always positive (1 unless content gives another).
		public float duration
		{
			get { return pDuration; }
			internal set { pDuration = value > 0f ? value : 1f; }
		}

		public bool enableEmission { get; set; } = true;
	}
}
