/*
 * Moves a spinning projectile in a straight line, casting a ray ahead of each frame's step and
 * exploding on the first hit. Initialize sets the direction, the speed and the property table that
 * Update and Explode depend on, and it schedules destruction after 10 seconds, so it must be
 * called before the first unpaused Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class BerryScript : MonoBehaviour
{
    private TrailScript		pTrailScript;

	private Dictionary<string, DicEntry>	pProjectileProps;

    private float           pDamage                 = 1.0f;
	private float			pSpeed					= 1.0f;

    private Ray             pRay;
	private RaycastHit      pRayHit;
	
	
	/// <summary>
	/// The speed is the base speed times the difficulty's ProjectileSpeedMultiplier, so a base of 2
	/// with a multiplier of 1.5 gives 3 units per frame.
	/// </summary>
	public void Initialize(float aDamage, Vector3 aDirection, string aProjectile)
    {
        pDamage	            = aDamage;
		pRay.direction	    = aDirection;
		pRay.origin		    = transform.position;

		
		// Cache the effect props
		pProjectileProps	= Data.Shared["Projectiles"].d[aProjectile].d;
		
		// Calc speed
		pSpeed = (pProjectileProps["Speed"].f * Data.Shared["DifficultySettings"].d[GameData.difficulty].d["ProjectileSpeedMultiplier"].f);
		
		// Change out any back slashes to forward slashes
		pProjectileProps["ImpactSound"].s = pProjectileProps["ImpactSound"].s.Replace("\\", "/");
		
		Destroy(gameObject, 10);
	}
	
	void	Update()
	{
		if(Data.pause)
			return;
		
	    float delta	= pSpeed * Time.timeScale;
       	pRay.origin	= transform.position;
        
	    
		// Check for collision
		// Only interested in: shootable walls/geometry/enemies
		if(Physics.Raycast(pRay, out pRayHit, delta * 1.5f, ~(1<<LayerMask.NameToLayer("Enemy") | 1<<LayerMask.NameToLayer("Trigger") | 1<<LayerMask.NameToLayer("InvisibleWall"))))
		{
			pRayHit.collider.SendMessage("Damage", pDamage, SendMessageOptions.DontRequireReceiver);
			
			Explode();
		}
		else
		{
			transform.position += pRay.direction * delta;
			
			// The spin only changes orientation; the path still follows pRay.direction.
			transform.RotateAround(transform.up, 10 * Time.deltaTime);
		}
	}
	
	void	Explode()
	{
		string impactEffect	= pProjectileProps["ImpactEffect"].s;
		GameObject explosionPS	= null;
		
		if(impactEffect != "None")
		{
			explosionPS	= Loader.LoadGameObject("Shared", "Effects/Projectiles/" + impactEffect + "_Prefab");
			explosionPS.transform.position	= transform.position;
			explosionPS.transform.parent	= LevelScript.effectGroup.transform;
			
			Destroy(explosionPS, explosionPS.GetComponent<ParticleSystem>().duration);
		}
		
		Destroy(gameObject);
		
		// Play the impact sound if it's valid
		string impactSound	= pProjectileProps["ImpactSound"].s;
		
		if(impactSound != "None")
			Scripts.audioManager.PlaySFX(impactSound, explosionPS);
		
		float camShake;
		
		// Level 5 reads a separate shake strength key, and shakes of 0.01 or less are skipped.
		if(Data.level == 5)
			camShake	= pProjectileProps["PlayerGumShipCamShake"].f;
		else
			camShake	= pProjectileProps["PlayerCamShake"].f;
					
		if(camShake > 0.01f)
			Scripts.levelScript.AddCameraShake(transform.position, camShake);
	}

}
