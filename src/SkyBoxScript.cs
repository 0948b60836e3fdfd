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
		// Rotation only; the sky camera stays inside the skybox.
		transform.rotation = pLinkedCamera.transform.rotation;
		camera.fov = pLinkedCamera.fov;
	}
}
