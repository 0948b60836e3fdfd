/*
 * Steers a homing rigidbody projectile toward a point offset from its target, easing its velocity
 * a small fraction toward that point each unpaused frame and facing along its motion. Collisions
 * only record what was touched; Update sees the record on its next run and calls Explode, which
 * damages the player ship only when the touched object has that exact name. Explode also spawns
 * two effects, plays the impact sound and shakes the camera. Initialize must run first, because it
 * sets the target and the props, and it limits the object's life to 6 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreamShotScript : MonoBehaviour
{
	private GameObject 						pGiveDamageGO;
	private Transform  						pTransform;
	private	Transform						pTarget;
	private Dictionary<string, DicEntry>	pProjectileProps;
	private float  							pDamage				= 1;
	private Vector3  						pLocalTargetOffset	= Vector3.zero;
	private float 							pSpeed				= 1;
	private float							pTurnSpeed			= 0.005f;
	
	
	public void Initialize(float aDamage, Transform aTarget, Vector3 aLocalTargetOffset, string aProjectile)
	{
		// Initialize the starting values
		pTransform			= transform;
		// Damage is scaled by difficulty here, so a base of 10 with a multiplier of 1.5 sends 15.
		pDamage				= (aDamage * Data.Shared["DifficultySettings"].d[GameData.difficulty].d["DamageMultiplier"].f);
		pTarget				= aTarget;
		pLocalTargetOffset	= aLocalTargetOffset;

		
		// Cache the effect props
		pProjectileProps	= Data.Shared["Projectiles"].d[aProjectile].d;
		
		// Calc speed
		pSpeed = (pProjectileProps["Speed"].f * Data.Shared["DifficultySettings"].d[GameData.difficulty].d["ProjectileSpeedMultiplier"].f);
		// Turning also scales with difficulty: a multiplier of 2 lerps 1% of the way toward the
		// desired velocity each frame instead of 0.5%.
		pTurnSpeed = 0.005f * Data.Shared["DifficultySettings"].d[GameData.difficulty].d["ProjectileSpeedMultiplier"].f;
		
		// Change out any back slashes to forward slashes
		pProjectileProps["ImpactSound"].s = pProjectileProps["ImpactSound"].s.Replace("\\", "/");
		
		Destroy(gameObject, 6);
	}
	
	// OnTriggerEnter doesn't fire if the other collider also has a trigger.  However, not all
	// of the stuff we want to interact with has a trigger.  So, we'll have to set signals in
	// OnCollisionEnter then handle in Update().
	void OnCollisionEnter(Collision aCollision)
	{
		// Only the latest collider is kept; Update acts on whichever object was touched most
		// recently.
		pGiveDamageGO	= aCollision.gameObject;
	}
	
    public void		Damage(DamageInfo aDamageInfo)
    {
		Explode();
    }
	
    void Update()
	{
		if(Data.pause)
			return;
		
		if(pGiveDamageGO != null)
		{
			Explode();
		}
		else if(pTarget != null)
		{
			// Homing
	        Vector3 tarVec	= pTarget.position + pTarget.TransformDirection(pLocalTargetOffset) - pTransform.position;
	        tarVec			= tarVec.normalized * pSpeed;
			
	        // A fixed lerp fraction per frame means the projectile turns gradually and can
	        // overshoot a fast-moving target.
	        rigidbody.velocity	= Vector3.Lerp(rigidbody.velocity, tarVec, pTurnSpeed);
			pTransform.rotation	= Quaternion.LookRotation(rigidbody.velocity);
		}
	}

	void Explode()
	{
		if(pGiveDamageGO != null)
		{
			// Any other object only triggers the effects; damage reaches only the object named
			// PlayerGumship_Prefab.
			if(pGiveDamageGO.name == "PlayerGumship_Prefab")
			{
            	pGiveDamageGO.BroadcastMessage("Damage", pDamage, SendMessageOptions.DontRequireReceiver);
				
				Scripts.levelScript.AddCameraShake(pTransform.position);
			}
		}
		else
		{
			Scripts.levelScript.AddCameraShake(pTransform.position, 0.3f);
		}
		
		
		// Create the impact effect
		string  impactEffect	= pProjectileProps["ImpactEffect"].s;
		GameObject	explosionPS	= null;
		
		if(impactEffect != "None")
		{	
			explosionPS					= Loader.LoadGameObject("Shared", "Effects/Projectiles/" + impactEffect + "_Prefab");
			explosionPS.transform.position	= transform.position;
			explosionPS.transform.parent	= LevelScript.effectGroup.transform;
			
			Destroy(explosionPS, explosionPS.GetComponent<ParticleSystem>().duration);
		}
		
		// This second explosion is loaded even when ImpactEffect is "None", and it lasts 3
		// seconds.
		GameObject explosion	= Loader.LoadGameObject("MotherShip", "CreamShotExplosion_Prefab");
		explosion.transform.position	= pTransform.position;
		
		Destroy(explosion, 3);
	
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
		
		// Removal comes last, after every effect and sound has been placed at this position.
		Destroy(gameObject);
	}
}
