// Stand-in for NGUI (UILabel): a text widget; keeps its text, font and line limit.
using UnityEngine;

public class UILabel : UIWidget
{
	private string pText = "";
	private UIFont pFont;
	private int pMaxLineCount;

	public string text
	{
		get { return pText; }
		set { pText = value ?? ""; }
	}

	public UIFont font
	{
		get { return pFont; }
		set { pFont = value; }
	}

	// 0 means no limit.
	public int maxLineCount
	{
		get { return pMaxLineCount; }
		set { pMaxLineCount = value < 0 ? 0 : value; }
	}
}
