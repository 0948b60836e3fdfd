// Stand-in for NGUI 2.x (TweenScale): tweens the transform's local scale from `from` to `to`.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float aFactor)
	{
		transform.localScale = Vector3.Lerp(from, to, aFactor);
	}
}
