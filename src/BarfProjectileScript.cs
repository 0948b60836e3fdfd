using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Homing shot that steers toward an offset point near the target and explodes on contact, on
/// closeness, or when damaged after a short immunity.
/// </summary>
public class BarfProjectileScript : MonoBehaviour
{
	private GameObject 					pGiveDamageGO;
	private Transform  					pTransform;
	private	Transform					pTarget;
	private Dictionary<string, DicEntry>	pProjectileProps;
	private float  						pDamage				= 1;
	private Vector3  					pLocalTargetOffset	= Vector3.zero;
	private float 						pSpeed				= 1;
	private float						pTurnSpeed			= 0.05f;
	/// <summary>
	/// Damage is ignored until this many seconds have passed, so the shot isn't destroyed right
	/// after launch.
	/// </summary>
	private float						pImmuneTime			= 0.5f;
	
	
	public void Initialize(float aDamage, Transform aTarget, Vector3 aLocalTargetOffset, string aProjectile)
	{
		// Initialize with the starting values
		pTransform			= transform;
		pDamage				= aDamage;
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
		
		// Add a bit of fun spin
		rigidbody.angularVelocity = Vector3.forward * 20;
		
		Destroy(gameObject, 6);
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
		if(pImmuneTime <= 0)
       		Explode();
    }

    void Update()
	{
		if(Data.pause)
			return;
		
       	// Ticks only while unpaused, so immunity does not run out during a pause.
       	pImmuneTime -= Time.deltaTime;
		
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
			// Squared distance: 400 is 20 units and 4 is 2 units.
			float 	mag			= tarVec.sqrMagnitude;
			
			// Offset shrinks linearly with distance inside 20 units, e.g. at 10 units mag is 100
			// and mulOffset is 0.25.
			if(mag < 400)
				mulOffset	= mag * 0.0025f;
			
			// Explode destroys at end of frame, so the steering below still runs this frame.
			if(mag < 4)
				Explode();
			
	        Vector3	newVec	= pTarget.position + pTarget.TransformDirection(pLocalTargetOffset * mulOffset) - pTransform.position;
	        newVec			= newVec.normalized * pSpeed;
			
	        // Lerp blends a fraction pTurnSpeed of the way toward the wanted velocity each frame,
	        // which gives the turning rate.
	        rigidbody.velocity	= Vector3.Lerp(rigidbody.velocity, newVec, pTurnSpeed);
		}
	}

	void Explode()
	{
		if(pGiveDamageGO != null)
		{
			// Only the player ship takes damage; other colliders just trigger the explosion.
			if(pGiveDamageGO.name == "PlayerGumship_Prefab")
			{
            	pGiveDamageGO.BroadcastMessage("Damage", pDamage, SendMessageOptions.DontRequireReceiver);
				
				Scripts.levelScript.AddCameraShake(pTransform.position);
				
				if(Scripts.levelScript.GetBossScript().state == BossScript.State.PHASE3)
				{
					// Plays the taunt only if it isn't already playing.
					if(Scripts.audioManager.GetSound("MotherShipPhase3Taunt") == null)
						Scripts.audioManager.PlaySFX("MotherShip", "MotherShipPhase3Taunt", 1f);
				}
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
			
			// Lifetime comes from the first child's particle system, not from the root.
			Destroy(explosionPS, explosionPS.transform.GetChild(0).particleSystem.duration);
		}
		
		
		// Create the gibs
		GameObject gibs	= Loader.LoadGameObject("MotherShip", "Effects/MotherShipBarfGibs_Prefab");
		
		KGFUtility.SetLayerRecursively(gibs, GameData.gibsLayer);
		
		gibs.transform.position	= transform.position;
		gibs.transform.parent	= LevelScript.effectGroup.transform;
		
		foreach(Transform g in gibs.transform)
		{
			// Gibs fly upward and outward from the centre, faster the farther they sit from it.
			g.rigidbody.velocity	= Vector3.up * 5 + (g.position - gibs.transform.position) * 10;
			g.rigidbody.angularVelocity	= UnityEngine.Random.insideUnitSphere * 15;
			
			GameObject trail = Loader.LoadGameObject("Shared", "Effects/Projectiles/MotherShipBarfGibsTrail_Prefab");
			trail.transform.parent = g;
			trail.transform.localPosition = Vector3.zero;
		}
		
		Destroy(gibs, 4);
		
	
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
