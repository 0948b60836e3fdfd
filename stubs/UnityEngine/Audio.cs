// Stand-in for the Unity engine (UnityEngine.AudioClip, AudioSource, AudioListener): sounds that "play" for their length, silently.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		private float pLength;

		internal AudioClip(string name, float length)
		{
			this.name = name;
			pLength = length;
		}

		public float length { get { return pLength; } }
	}

	public class AudioSource : Behaviour
	{
		private bool pPlaying;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float time { get; set; }

		// A disabled source is silent.
		public bool isPlaying { get { return pPlaying && enabled; } }

		// As in Unity, a disabled source (or one without a clip) does not start.
		public void Play()
		{
			if (clip == null || !enabled)
				return;
			time = 0f;
			pPlaying = true;
		}

		public void Stop()
		{
			pPlaying = false;
			time = 0f;
		}

		// Advances playing sources on live, active objects (Runtime calls it each frame); a non-looping one stops at its clip's end.
		internal static void AdvanceAll(float dt)
		{
			foreach (AudioSource tSource in Runtime.FindAll<AudioSource>())
			{
				if (!tSource.pPlaying)
					continue;
				if (!tSource.enabled || tSource.clip == null)
				{
					tSource.Stop();
					continue;
				}
				float tLength = tSource.clip.length;
				tSource.time += dt * Mathf.Abs(tSource.pitch);
				if (tSource.time < tLength)
					continue;
				if (tSource.loop && tLength > 0f)
					tSource.time %= tLength;
				else
					tSource.Stop();
			}
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
