/*
 * A trail behind a projectile (arrows, cookies). AddTrail makes it on its own object, so the trail can
 * stay and fade after the projectile is gone. While generatingTrail is set it follows its target.
 * trailDecay (life lost per frame) and markWidth (ribbon width) are for drawing; nothing is drawn here.
 */
using UnityEngine;

public class TrailScript : MonoBehaviour
{
	public float trailDecay = 0.05f;
	public float markWidth = 0.5f;
	public bool generatingTrail = true;

	private GameObject pTarget;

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
		if (generatingTrail)
			transform.position = pTarget.transform.position;
	}
}
