// Stand-in for the Unity engine (UnityEngine.Animation, AnimationState, AnimationClip): legacy clips whose time advances; while one plays, the bones it keys keep their pose.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		private float pLength;

		public AnimationClip() { }

		internal AnimationClip(string name, float length)
		{
			this.name = name;
			pLength = length;
		}

		public float length { get { return pLength; } }
	}

	public class AnimationState : TrackedReference
	{
		internal Animation owner;
		internal bool playing;

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }

		public float length { get { return clip != null ? clip.length : 0f; } }

		// Default falls back to the component's mode, and that to Once.
		internal WrapMode EffectiveWrapMode
		{
			get
			{
				WrapMode tMode = wrapMode != WrapMode.Default ? wrapMode : (owner != null ? owner.wrapMode : WrapMode.Default);
				return tMode == WrapMode.Default ? WrapMode.Once : tMode;
			}
		}

		internal void Advance(float dt)
		{
			float tTime = time + dt * speed;
			WrapMode tMode = EffectiveWrapMode;
			if (tMode == WrapMode.ClampForever)
				tTime = Mathf.Clamp(tTime, 0f, length);
			else if (tMode != WrapMode.Loop && (tTime >= length || tTime < 0f))
			{
				tTime = Mathf.Clamp(tTime, 0f, length);
				playing = false;
			}
			time = tTime;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> pStates = new List<AnimationState>();
		private AnimationClip pClip;
		// Set once the default clip has played by itself or a script has played or stopped a clip.
		private bool pStarted;

		public WrapMode wrapMode { get; set; }

		// The default clip. A placeholder's animation (art that is not here) has a 1-second one.
		public AnimationClip clip
		{
			get
			{
				if (pClip == null && gameObject != null && gameObject.placeholder)
					AddClip(pClip = new AnimationClip("Default", 1f), "Default");
				return pClip;
			}
			set { pClip = value; }
		}

		// Null for a clip the component does not hold; a placeholder makes a 1-second clip for any name.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState tState = pStates.Find(s => s.name == name);
				if (tState == null && name != null && gameObject != null && gameObject.placeholder)
				{
					AddClip(new AnimationClip(name, 1f), name);
					tState = pStates[pStates.Count - 1];
				}
				return tState;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null || newName == null)
				return;
			pStates.RemoveAll(s => s.name == newName);
			pStates.Add(new AnimationState { owner = this, name = newName, clip = clip });
		}

		public bool Play()
		{
			AnimationClip tClip = clip;
			if (tClip == null)
				return false;
			if (!pStates.Exists(s => s.name == tClip.name))
				AddClip(tClip, tClip.name);
			return Play(tClip.name);
		}

		public bool Play(string animation)
		{
			AnimationState tState = this[animation];
			if (tState == null)
				return false;
			pStarted = true;
			foreach (AnimationState tOther in pStates)
				if (tOther != tState)
					StopState(tOther);
			// A clip that already ran out starts again from the beginning.
			if (!tState.playing && tState.EffectiveWrapMode != WrapMode.Loop && tState.time >= tState.length)
				tState.time = 0f;
			tState.playing = true;
			return true;
		}

		// No blending is drawn: the faded-to clip simply becomes the playing one.
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			pStarted = true;
			foreach (AnimationState tState in pStates)
				StopState(tState);
		}

		public bool IsPlaying(string name)
		{
			AnimationState tState = pStates.Find(s => s.name == name);
			return tState != null && tState.playing;
		}

		// Poses are not drawn, so there is nothing to sample.
		public void Sample() { }

		public IEnumerator GetEnumerator()
		{
			return pStates.ToArray().GetEnumerator();
		}

		internal override void CopiedFrom(Component source)
		{
			List<AnimationState> tStates = pStates;
			pStates = new List<AnimationState>();
			foreach (AnimationState s in tStates)
				pStates.Add(new AnimationState { owner = this, name = s.name, clip = s.clip, time = s.time, speed = s.speed, wrapMode = s.wrapMode, playing = s.playing });
		}

		// Advances every playing state on live, active, enabled Animation components (Runtime calls it each frame).
		internal static void AdvanceAll(float dt)
		{
			foreach (Animation tAnim in Runtime.FindAll<Animation>())
				if (tAnim.enabled)
				{
					// Like Unity's playAutomatically: the default clip starts when the object first runs.
					if (!tAnim.pStarted && tAnim.pClip != null)
						tAnim.Play();
					tAnim.pStarted = true;
					foreach (AnimationState tState in tAnim.pStates.ToArray())
						if (tState.playing)
							tState.Advance(dt);
					if (tAnim.pStates.Exists(s => s.playing))
						WriteKeyedPose(tAnim.transform);
				}
		}

		// A playing clip writes the bones it keys (their curves hold the described pose), so a script's change to
		// them lasts only until the next sample.
		private static void WriteKeyedPose(Transform aParent)
		{
			foreach (Transform t in aParent.children)
			{
				if (t.keyed)
				{
					t.localPos = t.keyPos;
					t.localRot = t.keyRot;
					t.localScl = t.keyScl;
				}
				WriteKeyedPose(t);
			}
		}

		private static void StopState(AnimationState state)
		{
			state.playing = false;
			state.time = 0f;
		}
	}
}
