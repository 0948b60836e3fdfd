// Stand-in for the Unity engine (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds): what a coroutine yields.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Waits this many seconds of scaled time (frozen while Time.timeScale is 0).
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// A running coroutine; Runtime resumes it after Update each frame once its wait is over.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int resumeFrame;         // not before this frame
		internal double resumeAt = -1;    // WaitForSeconds: not before this scaled time
		internal Coroutine waitFor;       // a yielded coroutine: not before it is done

		internal Coroutine()
		{
		}
	}
}
