using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Homing bomb that can be caught: it gets a convex collider and rigidbody and goes on the
/// Throwable layer.
/// </summary>
public class CherryBombScript : MonoBehaviour
{
	private GameObject 						pGiveDamageGO;
	private Transform  						pTransform;
	private	Transform						pTarget;
	private Dictionary<string, DicEntry>	pProjectileProps;
	/// <summary>
	/// Stored but never read.
	/// </summary>
	private float						   	pHealth				= 1;
	private float  						pDamage				= 1;
	private Vector3  						pLocalTargetOffset	= Vector3.zero;
	private float 							pSpeed				= 1;
	private float							pTurnSpeed			= 0.05f;
	
	
	public void Initialize(float aDamage, float aHealth, Transform aTarget, Vector3 aLocalTargetOffset, string aProjectile)
	{
		// Initialize with the starting values
		pTransform			= transform;
		pDamage				= aDamage;
		pHealth				= aHealth;
		pTarget				= aTarget;
		pLocalTargetOffset	= aLocalTargetOffset;

		
		// Cache the effect props
		pProjectileProps	= Data.Shared["Projectiles"].d[aProjectile].d;
		
		// Calc speed
		pSpeed = (pProjectileProps["Speed"].f * Data.Shared["DifficultySettings"].d[GameData.difficulty].d["ProjectileSpeedMultiplier"].f);
		
		// Cache the turn speed
		pTurnSpeed = pProjectileProps["TurnSpeed"].f;
		
		// Change out any back slashes to forward slashes
		pProjectileProps["ImpactSound"].s = pProjectileProps["ImpactSound"].s.Replace("\\", "/");
		
		// Get this thing ready to be caught
		gameObject.AddComponent<MeshCollider>().convex = true;
		// Collider starts disabled, so contact collisions cannot start until something re-enables
		// it.
		collider.enabled = false;
		// Rigidbody is added here, and Update's rigidbody steering relies on it.
		gameObject.AddComponent<Rigidbody>().useGravity = false;

		KGFUtility.SetLayerRecursively(gameObject, LayerMask.NameToLayer("Throwable"));
		tag = "Hittable";
		
		// Ten-second lifetime cap for shots that never connect.
		Destroy(gameObject, 10);
	}
	
	// OnTriggerEnter doesn't fire if the other collider also has a trigger.  However, not all
	// of the stuff we want to interact with has a trigger.  So, we'll have to set signals in
	// OnCollisionEnter then handle in Update().
	void OnCollisionEnter(Collision aCollision)
	{
		pGiveDamageGO	= aCollision.gameObject;
	}
	
    public void		Damage(DamageInfo aDamageInfo)
    {
        // Any damage explodes it at once; there is no immunity window here.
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
	        Vector3 tarVec	= pTarget.position - pTransform.position;
	        
			// We want a linear fall off, so...
			// Attack position	= 20 units away (pLocalTargetOffset)
			// Max distance		= 20 units away (400 units squared so we don't have to take the sqrt)
			float 	mulOffset 	= 1;
			float 	mag			= tarVec.sqrMagnitude;
			
			// Squared distances: 400 is 20 units and 4 is 2 units; at 10 units mulOffset is 0.25.
			if(mag < 400)
				mulOffset	= mag * 0.0025f;
			
			if(mag < 4)
				Explode();
			
	        Vector3	newVec	= pTarget.position + pTarget.TransformDirection(pLocalTargetOffset * mulOffset) - pTransform.position;
	        newVec			= newVec.normalized * pSpeed;
			
	        // Blends pTurnSpeed of the way toward the wanted velocity each frame.
	        rigidbody.velocity	= Vector3.Lerp(rigidbody.velocity, newVec, pTurnSpeed);
		}
	}

	void Explode()
	{
		if(pGiveDamageGO != null)
		{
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
			// Always loads the grenade explosion; ImpactEffect only decides whether it appears.
			explosionPS					= Loader.LoadGameObject("Shared", "Effects/ExplosionGrenade1");
			explosionPS.transform.position	= transform.position;
			explosionPS.transform.parent	= LevelScript.effectGroup.transform;
			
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
}
