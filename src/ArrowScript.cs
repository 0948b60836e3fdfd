/*
 * Flies a projectile in a straight line by a fixed step each unpaused frame, casting a ray ahead
 * of the step so a hit is found before the projectile passes through anything. Initialize must run
 * before the first Update, because it sets the ray direction, the speed and the property table
 * that Explode reads. Start adds a trail and ends the object after 10 seconds. A ray hit or a
 * Damage message leads to Explode, and OnDestroy lets the trail fade.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowScript : MonoBehaviour
{
    private TrailScript	 pTrailScript;

	private Dictionary<string, DicEntry>	pProjectileProps;

    private float           pDamage                 = 1.0f;
	private float			pSpeed					= 1.0f;

    private Ray             pRay;
	private RaycastHit      pRayHit;
	
	
	/// <summary>
	/// The slash replacement writes into the shared Projectiles table, so every projectile of this
	/// type sees the new string; running it again changes nothing.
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
	}
	
	void Start()
	{
		pTrailScript = TrailScript.AddTrail(gameObject, false);

		pTrailScript.trailDecay = 0.03f;
		pTrailScript.markWidth = 0.3f;
		
		Destroy(gameObject, 10);
	}
	
	void Update()
	{
		if(Data.pause)
			return;
		
	    // The step is per frame, not per second: speed 2 at time scale 1 moves 2 units a frame,
	    // and the ray checks 3 units ahead.
	    float delta	= pSpeed * Time.timeScale;
       	pRay.origin	= transform.position;
        
	    
		// Check for collision
		// Only interested in: shootable walls/geometry/enemies
		if(Physics.Raycast(pRay, out pRayHit, delta * 1.5f, ~(1<<LayerMask.NameToLayer("Enemy") | 1<<LayerMask.NameToLayer("Trigger") | 1<<LayerMask.NameToLayer("InvisibleWall"))))
		{
			// The hit collider gets the raw damage value; DontRequireReceiver keeps walls with no
			// Damage handler from raising an error.
			pRayHit.collider.SendMessage("Damage", pDamage, SendMessageOptions.DontRequireReceiver);
			
			Explode();
		}
		else
		{
			transform.position += pRay.direction * delta;
		}
	}
	
	public void	Damage(DamageInfo aDamageInfo)
	{	
		Explode();
	}
	
	void Explode()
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
		
		// Destroy takes effect at the end of the frame, so the transform reads below still return
		// the impact point.
		Destroy(gameObject);		
		
		// Play the impact sound if it's valid
		string impactSound	= pProjectileProps["ImpactSound"].s;
		
		if(impactSound != "None")
			Scripts.audioManager.PlaySFX(impactSound, explosionPS);
		
		float camShake;
		
		if(Data.level == 5)
			camShake	= pProjectileProps["PlayerGumShipCamShake"].f;
		else
			camShake	= pProjectileProps["PlayerCamShake"].f;
					
		if(camShake > 0.01f)
			Scripts.levelScript.AddCameraShake(transform.position, camShake);
	}

	void OnDestroy()
	{
		if(pTrailScript != null)
		{
			pTrailScript.generatingTrail = false;

			if(pTrailScript.gameObject != null)
				Destroy(pTrailScript.gameObject, 2);
		}
	}
}
