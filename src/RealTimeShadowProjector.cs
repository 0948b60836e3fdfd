/*
 * The player's real-time shadow: a projector kept at an offset from its target and looking at it, so
 * the shadow falls from that side. With a null target the object carrying this script is the target.
 * The projector object is put on the layer given.
 */
using UnityEngine;

public class RealTimeShadowProjector : MonoBehaviour
{
	private GameObject pTarget;
	private Vector3 pOffset;
	private GameObject pShadow;

	public void Initialize(GameObject aTarget, Vector3 anOffset, int aLayer)
	{
		pTarget = aTarget != null ? aTarget : gameObject;
		pOffset = anOffset;

		if (pShadow == null)
		{
			pShadow = new GameObject("RealTimeShadowProjector");
			pShadow.AddComponent<Projector>();
			pShadow.transform.parent = transform;
		}
		pShadow.layer = aLayer;
		Follow();
	}

	// After every Update, so the target has already moved this frame.
	void LateUpdate()
	{
		Follow();
	}

	void OnDestroy()
	{
		if (pShadow != null)
			Destroy(pShadow);
	}

	private void Follow()
	{
		if (pTarget == null || pShadow == null)
			return;

		Vector3 tTargetPosition = pTarget.transform.position;
		pShadow.transform.position = tTargetPosition + pOffset;
		pShadow.transform.rotation = Quaternion.LookRotation(tTargetPosition - pShadow.transform.position);
	}
}
