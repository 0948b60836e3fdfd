// Stand-in for NGUI (UISprite): a widget showing one sprite of an atlas, chosen by name.
using UnityEngine;

public class UISprite : UIWidget
{
	private string pSpriteName = "";

	public string spriteName
	{
		get { return pSpriteName; }
		set { pSpriteName = value ?? ""; }
	}
}
