/*
 * Moves a rocket straight ahead by a fixed step each unpaused frame, checking for hits with a ray
 * 1.5 steps long, and drags a separately loaded exhaust object along with it. Initialize must run
 * before Update, because Update moves the exhaust and Explode reads the property table. A hit
 * sends Damage to the collider, and Explode spawns the impact effect, sound and camera shake
 * before removing the rocket. OnDestroy lets the exhaust fade rather than vanish.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyRocketScript : MonoBehaviour
{
	private Dictionary<string, DicEntry>	pProjectileProps;

    private float           pDamage                 = 1.0f;
	private float			pSpeed					= 1.0f;

    private Ray             pRay;
	private RaycastHit      pRayHit;
	
	private GameObject		pTrailPS;
	
	
	public void Initialize(float aDamage, Vector3 aDirection, string aProjectile, string anEnemyTrail)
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
		
		// The 10 second lifetime is scheduled before the exhaust loads, so a rocket that never
		// hits still ends and cleans up its trail through OnDestroy.
		Destroy(gameObject, 10);
		
		// The exhaust is not parented to the rocket, so Update must copy the position every moving
		// frame.
		pTrailPS	= Loader.LoadGameObject("Shared", "Projectiles/" + anEnemyTrail + "RocketExhaust_Prefab");
	}
	
	void Update()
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
			
			// The exhaust is only moved on frames with no hit; after a hit it stays where the last
			// step left it.
			pTrailPS.transform.position	= transform.position;
		}
	}
	
	void	Explode()
	{
		string impactEffect		= pProjectileProps["ImpactEffect"].s;
		GameObject	explosionPS	= null;
		
		if(impactEffect != "None")
		{
			explosionPS	= Loader.LoadGameObject("Shared", "Effects/Projectiles/" + impactEffect + "_Prefab");
			explosionPS.transform.position		= transform.position;
			explosionPS.transform.parent		= LevelScript.effectGroup.transform;
			
			Destroy(explosionPS, explosionPS.GetComponent<ParticleSystem>().duration);
		}
		
		// Play the impact sound if it's valid
		string impactSound	= pProjectileProps["ImpactSound"].s;
		
		if(impactSound != "None")
		{
			if(explosionPS != null)
				Scripts.audioManager.PlaySFX(impactSound, explosionPS);
			else
				Scripts.audioManager.PlaySFX(impactSound);
		}
		
		float camShake;
		
		if(Data.level == 5)
			camShake	= pProjectileProps["PlayerGumShipCamShake"].f;
		else
			camShake	= pProjectileProps["PlayerCamShake"].f;
					
		if(camShake > 0.01f)
			Scripts.levelScript.AddCameraShake(transform.position, camShake);
		
		Destroy(gameObject);
	}

	void	OnDestroy()
	{
		if(pTrailPS != null)
		{
			// Emission stops on every particle system under the exhaust, so live particles finish
			// while no new ones appear.
			ParticleSystem[] systems	= pTrailPS.GetComponentsInChildren<ParticleSystem>();
			
			foreach(ParticleSystem system in systems)
				system.enableEmission	= false;
				
			// Four seconds gives the remaining exhaust particles time to expire before the object
			// is removed.
			Destroy(pTrailPS, 4);
		}
	}
}
