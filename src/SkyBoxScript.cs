/*
 * Sits on the "Skybox Camera" that LevelScript makes. It draws only the Skybox layer and turns with the
 * camera it is linked to, with the same field of view, so the sky behind the level matches the view.
 * LinkToCamera is called again whenever the active camera changes.
 */
using UnityEngine;

public class SkyBoxScript : MonoBehaviour
{
	private Camera pLinkedCamera;

	void Awake()
	{
		if (camera != null)
			camera.cullingMask = 1 << LayerMask.NameToLayer("Skybox");
	}

	public void LinkToCamera(Camera aCamera)
	{
		pLinkedCamera = aCamera;
		Follow();
	}

	// After every Update, so the gameplay camera has already moved this frame.
	void LateUpdate()
	{
		Follow();
	}

	private void Follow()
	{
		if (pLinkedCamera == null)
			return;

		// Rotation only; the sky camera stays inside the skybox.
		transform.rotation = pLinkedCamera.transform.rotation;
		if (camera != null)
			camera.fov = pLinkedCamera.fov;
	}
}
