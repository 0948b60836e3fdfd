// Stand-in for NGUI 2.x (TweenColor): tweens the colour of the widget on the same object from `from` to `to`.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Sample(float aFactor)
	{
		UIWidget tWidget = GetComponent<UIWidget>();
		if (tWidget == null)
			return;

		float t = Mathf.Clamp01(aFactor);
		tWidget.color = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t,
			from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
	}
}
