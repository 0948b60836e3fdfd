// Stand-in for NGUI 2.x (UITweener): the base of the tweens, played once in unscaled time.
// A tween runs from its start to its end over `duration` seconds, one Runtime.FrameTime per frame (so menus keep moving
// while Time.timeScale is 0), then switches itself off and calls `callWhenFinished` on `eventReceiver` by name
// (SendMessage, with the tween as the argument for a receiver that takes one; a method without parameters is called too).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	// Seconds from start to end.
	public float duration = 1f;

	// Told by name (SendMessage) when the tween reaches its end.
	public GameObject eventReceiver;
	public string callWhenFinished;

	// Progress from 0 (start) to 1 (end).
	private float pFactor;
	private bool pForward = true;

	// Back to the start of the current direction; enabling the tween (Play or enabled = true) then plays it again.
	public void Reset()
	{
		pFactor = pForward ? 0f : 1f;
		Sample(pFactor);
	}

	// Plays towards the end (forward) or back towards the start.
	public void Play(bool aForward)
	{
		pForward = aForward;
		enabled = true;
	}

	private void Update()
	{
		float tStep = duration > 0f ? Runtime.FrameTime / duration : 1f;
		pFactor = Mathf.Clamp01(pFactor + (pForward ? tStep : -tStep));
		Sample(pFactor);

		bool tFinished = pForward ? pFactor >= 1f : pFactor <= 0f;
		if (tFinished)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Applies the tweened value for a factor from 0 to 1.
	protected abstract void Sample(float aFactor);
}
