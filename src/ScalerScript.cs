/*
 * Grows a freshly placed decal (the blood pools) from its scale at Initialize to aScale times that
 * scale over aDuration seconds, so the pool spreads, then removes itself.
 */
using UnityEngine;

public class ScalerScript : MonoBehaviour
{
	private Vector3 pStartScale;
	private Vector3 pEndScale;
	private float pDuration;
	private float pTimer;
	private bool pRunning;

	public void Initialize(float aScale, float aDuration)
	{
		pStartScale = transform.localScale;
		pEndScale = pStartScale * aScale;
		pDuration = aDuration;
		pTimer = 0.0f;
		pRunning = true;
	}

	void Update()
	{
		if (!pRunning)
			return;

		pTimer += Time.deltaTime;

		// A zero duration jumps straight to the end scale.
		float tFactor = pDuration > 0.0f ? pTimer / pDuration : 1.0f;
		transform.localScale = Vector3.Lerp(pStartScale, pEndScale, tFactor);

		if (tFactor >= 1.0f)
		{
			pRunning = false;
			Destroy(this);
		}
	}
}
