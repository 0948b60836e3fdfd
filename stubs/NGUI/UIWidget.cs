// Stand-in for NGUI (UIWidget): the base of the drawn widgets; keeps the colour and draw depth. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	private Color pColor = Color.white;
	private int pDepth;

	public Color color
	{
		get { return pColor; }
		set { pColor = value; }
	}

	// Draw order among widgets of one panel (higher is on top).
	public int depth
	{
		get { return pDepth; }
		set { pDepth = value; }
	}
}
