/*
 * A homing projectile. Initialize reads damage, speed and turn speed from the shared projectile
 * and difficulty tables. Each unpaused frame, Update then bends the rigidbody's velocity toward
 * the target plus an offset that shrinks as the rocket closes in. A collision only records what
 * was hit, and the next Update turns that into Explode. Getting within 2 units of the target, or
 * receiving a Damage message, also calls Explode. Explode applies damage and shake, spawns the
 * impact effect and sound, and destroys the rocket, which otherwise dies six seconds after
 * Initialize.
 */
using UnityEngine;
using System.Collections.Generic;


public class FollowRocketScript : MonoBehaviour
{
    /// <summary>
    /// Set by OnCollisionEnter; while non-null the next Update explodes instead of steering.
    /// </summary>
    GameObject pGiveDamageGO;
    Transform pTransform;
    Transform pTarget;
	
	float pDamage = 1.0f;
	/// <summary>
	/// Offset is in the target's local space and is scaled down near the target, so the aim
	/// converges on the target itself.
	/// </summary>
	Vector3 pLocalTargetOffset = Vector3.zero;
	
	Dictionary<string, DicEntry> pProjectileProps;
	float pSpeed = 1.0f, pTurnSpeed = 0.05f;
	
	public void Initialize(float aDamage, Transform aTarget, Vector3 aLocalTargetOffset, string aProjectile)
	{
		pTransform = transform;
		// Base damage is scaled by the current difficulty's DamageMultiplier.
		pDamage = aDamage * (Data.Shared["DifficultySettings"].d[GameData.difficulty].d["DamageMultiplier"]).f;
		pTarget = aTarget;
		pLocalTargetOffset = aLocalTargetOffset;
		pProjectileProps = Data.Shared["Projectiles"].d[aProjectile].d;
		pSpeed = pProjectileProps["Speed"].f * (Data.Shared["DifficultySettings"].d[GameData.difficulty].d["ProjectileSpeedMultiplier"]).f;
		// Turn speed is the per-frame Lerp factor used in Update, scaled by the same multiplier as
		// speed.
		pTurnSpeed = pProjectileProps["TurnSpeed"].f * (Data.Shared["DifficultySettings"].d[GameData.difficulty].d["ProjectileSpeedMultiplier"]).f;
		// The entry lives in Data.Shared, so this rewrite of backslashes to slashes is seen by
		// every later user of the projectile.
		pProjectileProps["ImpactSound"].s = pProjectileProps["ImpactSound"].s.Replace("\\", "/");
		Destroy(gameObject, 6);
	}
	
	void OnCollisionEnter(Collision aCollision)
	{
		pGiveDamageGO = aCollision.gameObject;
	}
	
	public void Damage(DamageInfo aDamageInfo)
	{
		Explode();
	}
	
	void Update()
	{
		if(Data.pause) return;
		
		if(pGiveDamageGO != null)
		{
			Explode();
		}
		else if(pTarget != null)
		{
			Vector3 direction = pTarget.position - pTransform.position;
			
			float proximityFactor = 1.0f;
			float sqrMag = direction.sqrMagnitude;
			// Within 20 units the offset factor is distance squared over 400; at 10 units, sqrMag
			// 100 gives 0.25 of the offset.
			if(sqrMag < 20*20)
			{
				proximityFactor = sqrMag / 20.0f / 20.0f;
			}
			
			// Destroy inside Explode is deferred to the end of the frame, so the steering below
			// still runs this frame.
			if(sqrMag < 2*2)
				Explode();
			
			Vector3 dir = pTarget.position + pTarget.TransformDirection(pLocalTargetOffset * proximityFactor) - pTransform.position;
			dir = dir.normalized * pSpeed;
			// With a turn speed of 0.05, velocity moves 5% of the way toward the desired velocity
			// each frame, so turning depends on frame rate.
			rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, dir, pTurnSpeed);
			pTransform.rotation = Quaternion.LookRotation(rigidbody.velocity);
		}
	}
	
	void Explode()
	{
        if (pGiveDamageGO != null)
        {
			// Only an object named exactly PlayerGumship_Prefab takes damage; other collisions get
			// only the effects below.
			if ("PlayerGumship_Prefab" == pGiveDamageGO.name)
			{
                pGiveDamageGO.BroadcastMessage("Damage", pDamage, SendMessageOptions.DontRequireReceiver);
                Scripts.levelScript.AddCameraShake(pTransform.position);
				
				// During boss phase 3 a taunt plays, unless that sound is already playing.
				if(Scripts.levelScript.GetBossScript().state == BossScript.State.PHASE3 && !Scripts.audioManager.GetSound("MotherShipPhase3Taunt"))
				{
					Scripts.audioManager.PlaySFX("MotherShip", "MotherShipPhase3Taunt", 1.0f);
				}
			}
        }
        else
			Scripts.levelScript.AddCameraShake(pTransform.position, 0.3f);
			
		string impactEffect = pProjectileProps["ImpactEffect"].s;
		GameObject impactEffectGO = null;
		if(impactEffect != "None")
		{
			impactEffectGO = Loader.LoadGameObject("Shared", "Effects/Projectiles/" + impactEffect + "_Prefab");
			impactEffectGO.transform.position = transform.position;
			impactEffectGO.transform.parent = LevelScript.effectGroup.transform;
			Destroy(impactEffectGO, impactEffectGO.GetComponent<ParticleSystem>().duration);
		}
		
		string impactSound = pProjectileProps["ImpactSound"].s;
		if(impactSound != "None")
		{
			if(impactEffectGO != null)
				Scripts.audioManager.PlaySFX(impactSound, impactEffectGO);
			else
				Scripts.audioManager.PlaySFX(impactSound);
		}
		
		float camShakeStrength = 0.0f;
		// Level 5 reads the gumship shake strength, and other levels read the player one; values
		// of 0.01 or less add no shake.
		if(Data.level == 5)
			camShakeStrength = pProjectileProps["PlayerGumShipCamShake"].f;
		else
			camShakeStrength = pProjectileProps["PlayerCamShake"].f;
		
		if(camShakeStrength > 0.01f)
			Scripts.levelScript.AddCameraShake(transform.position, camShakeStrength);
		
		Destroy(gameObject);
	}
}
