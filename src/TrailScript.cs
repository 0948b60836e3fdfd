/*
 * A trail behind a projectile (arrows, cookies). AddTrail makes it on its own object, so the trail can
 * stay and fade after the projectile is gone. While generatingTrail is set it follows its target and
 * records a point every short distance; each point starts at full life and loses trailDecay of it per
 * frame (less in slow motion), and its ribbon width is markWidth times its life. Nothing is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrailScript : MonoBehaviour
{
	// Life lost by each point per frame (a point lives 1 / trailDecay frames).
	public float trailDecay = 0.05f;
	// Width of the ribbon at a fresh point.
	public float markWidth = 0.5f;
	public bool generatingTrail = true;

	// A new point is recorded once the target has moved this far from the last one.
	private const float MINPOINTDISTANCE = 0.1f;
	// Upper bound on the points kept, for a trail that does not fade.
	private const int MAXPOINTS = 500;

	private GameObject pTarget;
	private List<Vector3> pPoints = new List<Vector3>();
	private List<float> pLives = new List<float>();

	/// <summary>
	/// Makes a trail following aFollow. With anAttach the trail object is parented to aFollow and goes
	/// with it; without (as the projectiles use it) it stays behind when aFollow is destroyed.
	/// </summary>
	public static TrailScript AddTrail(GameObject aFollow, bool anAttach)
	{
		GameObject tTrailObject = new GameObject(aFollow.name + "Trail");
		tTrailObject.transform.position = aFollow.transform.position;
		if (anAttach)
			tTrailObject.transform.parent = aFollow.transform;

		TrailScript tTrail = tTrailObject.AddComponent<TrailScript>();
		tTrail.pTarget = aFollow;
		return tTrail;
	}

	// After every Update, so the projectile has already moved this frame.
	void LateUpdate()
	{
		float tDecay = trailDecay * Time.timeScale;
		for (int i = pLives.Count - 1; i >= 0; i--)
		{
			pLives[i] -= tDecay;
			if (pLives[i] <= 0.0f)
			{
				pLives.RemoveAt(i);
				pPoints.RemoveAt(i);
			}
		}

		if (pTarget == null)
		{
			// The target is gone and the trail has faded: nothing is left to keep.
			generatingTrail = false;
			if (pPoints.Count == 0)
				Destroy(gameObject);
			return;
		}

		if (!generatingTrail)
			return;

		Vector3 tPosition = pTarget.transform.position;
		transform.position = tPosition;

		if (pPoints.Count == 0 || Vector3.Distance(pPoints[pPoints.Count - 1], tPosition) >= MINPOINTDISTANCE)
		{
			pPoints.Add(tPosition);
			pLives.Add(1.0f);
			if (pPoints.Count > MAXPOINTS)
			{
				pPoints.RemoveAt(0);
				pLives.RemoveAt(0);
			}
		}
	}
}
