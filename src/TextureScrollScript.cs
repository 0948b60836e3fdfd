/*
 * Scrolls the main texture of this object's material by ScrollVector (texture widths per second),
 * used for flowing water and the sniper kill-cam trail.
 */
using UnityEngine;

public class TextureScrollScript : MonoBehaviour
{
	public Vector2 ScrollVector;

	private float pOffsetX;
	private float pOffsetY;

	void Update()
	{
		// Kept between 0 and 1; the texture repeats, so only the fraction shows.
		pOffsetX += ScrollVector.x * Time.deltaTime;
		pOffsetY += ScrollVector.y * Time.deltaTime;
		pOffsetX -= Mathf.Floor(pOffsetX);
		pOffsetY -= Mathf.Floor(pOffsetY);
		renderer.material.SetTextureOffset("_MainTex", new Vector2(pOffsetX, pOffsetY));
	}
}
