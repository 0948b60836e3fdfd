/*
 * Applies the visual options. Called whenever another camera becomes the active one and after the
 * quality toggle: low details shorten the view distance of the main camera.
 */
using UnityEngine;

public static class Options
{
	public const float HIGHDETAILSFARCLIP = 1000.0f;
	public const float LOWDETAILSFARCLIP = 400.0f;
	
	public static void SetVisuals()
	{
		Camera lCamera = Camera.main;
		if(lCamera != null)
		{
			lCamera.farClipPlane = Data.highDetails ? HIGHDETAILSFARCLIP : LOWDETAILSFARCLIP;
		}
	}
	
	public static void ToggleFullScreen()
	{
		Screen.fullScreen = !Screen.fullScreen;
	}
}
