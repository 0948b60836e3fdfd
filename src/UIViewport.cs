/*
 * Fits this camera's viewport to the on-screen box between two marker transforms, as seen through
 * a source camera that defaults to the main camera, and recomputes it every LateUpdate.
 */
using UnityEngine;


/// <summary>
/// This script is primarily meant for making it easy to adjust the viewport rectangle.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
public Camera sourceCamera;
public Transform topLeft;
public Transform bottomRight;
public float fullSize = 1f;
private Camera mCam;

void Start ()
{
    mCam = camera;
    if (sourceCamera == null) sourceCamera = Camera.main;
}

void LateUpdate ()
{
    if (topLeft != null && bottomRight != null)
    {
        Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
        Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

        // Viewport values are screen fractions; y starts at the bottom-right marker because screen
        // y grows upward.
        Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
            (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
        // Orthographic size scales with the viewport height fraction, e.g. fullSize 1 at half
        // height gives 0.5.
        float size = fullSize * rect.height;

        if (rect != mCam.rect) mCam.rect = rect;
        if (mCam.orthographicSize != size) mCam.orthographicSize = size;
    }
}
}
