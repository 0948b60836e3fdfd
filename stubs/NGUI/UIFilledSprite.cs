// Stand-in for NGUI 2.x (UIFilledSprite): a sprite drawn only up to a filled fraction (bars).
using UnityEngine;

public class UIFilledSprite : UISprite
{
	private float pFillAmount = 1f;

	// The filled fraction, kept between 0 and 1.
	public float fillAmount
	{
		get { return pFillAmount; }
		set { pFillAmount = Mathf.Clamp01(value); }
	}
}
