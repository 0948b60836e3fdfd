/*
 * Keeps this object at a target's position plus a fixed offset, position only (the gumship's
 * shadow projector follows the ship from above). When the target is gone the script removes itself.
 */
using UnityEngine;

public class FollowPositionScript : MonoBehaviour
{
	private GameObject pTarget;
	private Vector3 pOffset;

	public void Initialize(GameObject aTarget, Vector3 anOffset)
	{
		pTarget = aTarget;
		pOffset = anOffset;
		Follow();
	}

	// After every Update, so the target has already moved this frame.
	void LateUpdate()
	{
		Follow();
	}

	private void Follow()
	{
		if (pTarget == null)
		{
			Destroy(this);
			return;
		}

		transform.position = pTarget.transform.position + pOffset;
	}
}
