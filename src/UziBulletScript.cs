/*
 * A bullet that moves along a fixed ray, raycasting 1.5 frame-steps ahead each unpaused frame,
 * with its speed taken from the shared projectile table and difficulty. A hit on the default or
 * buildings layer spawns an impact effect and sound. A hit on the player layer sends Damage and
 * camera shake. Any hit destroys the bullet, which otherwise self-destructs ten seconds after
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class UziBulletScript : MonoBehaviour
{
	Dictionary<string, DicEntry> pProjectileProps;
	Ray pRay;
	RaycastHit pRayHit;
	
	float pDamage = 1.0f;
	float pSpeed = 1.0f;
	
	public void Initialize(float aDamage, Vector3 aDirection, string aProjectile)
	{
		pDamage = aDamage;
		pRay.direction = aDirection;
		pRay.origin = transform.position;
		pProjectileProps = Data.Shared["Projectiles"].d[aProjectile].d;
		// Speed is a distance per frame, scaled by the difficulty's ProjectileSpeedMultiplier.
		pSpeed = pProjectileProps["Speed"].f * (Data.Shared["DifficultySettings"].d[GameData.difficulty].d["ProjectileSpeedMultiplier"]).f;
		// This rewrites the sound path in the shared table entry, which every user of this
		// projectile sees.
		pProjectileProps["ImpactSound"].s = pProjectileProps["ImpactSound"].s.Replace("\\", "/");
	}
	
	void Start()
	{
		Destroy(gameObject, 10);
	}
	
	void Update()
	{
		if(Data.pause) return;
		
		float speed = pSpeed * Time.timeScale;
		pRay.origin = transform.position;
		// Enemy, Trigger and InvisibleWall layers are ignored, so these bullets pass through
		// enemies; with speed 2, the cast reaches 3 units.
		if(Physics.Raycast(pRay, out pRayHit, speed*1.5f, ~((1<<LayerMask.NameToLayer("Enemy"))|(1<<LayerMask.NameToLayer("Trigger"))|(1<<LayerMask.NameToLayer("InvisibleWall")))))
		{
			// Hits on layers other than default, buildings or player destroy the bullet with no
			// effect.
			if(pRayHit.collider.gameObject.layer == GameData.defaultLayer || pRayHit.collider.gameObject.layer == GameData.buildingsLayer)
			{
				GameObject bulletImpact = Loader.LoadGameObject("Shared", "Effects/BulletImpacts/BulletImpactDefault");
				bulletImpact.transform.position = transform.position;
	            bulletImpact.transform.rotation = Quaternion.LookRotation(pRayHit.normal);
	            bulletImpact.transform.parent = LevelScript.effectGroup.transform;
	            Destroy(bulletImpact, bulletImpact.transform.GetChild(0).GetComponent<ParticleSystem>().duration);
				
				string impactSound = pProjectileProps["ImpactSound"].s;
				if(impactSound != "None")
				{
					if(bulletImpact != null)
						Scripts.audioManager.PlaySFX(impactSound, bulletImpact);
					else
						Scripts.audioManager.PlaySFX(impactSound);
				}
			}
			else if(pRayHit.collider.gameObject.layer == GameData.playerLayer)
			{
				// Damage here is a plain float, sent only to the hit collider's own object.
				pRayHit.collider.SendMessage("Damage", pDamage, SendMessageOptions.DontRequireReceiver);
				
				float camShakeStrength = 0.0f;
				// Level 5 reads the gumship shake strength, and other levels read the player one.
				if(Data.level == 5)
					camShakeStrength = pProjectileProps["PlayerGumShipCamShake"].f;
				else
					camShakeStrength = pProjectileProps["PlayerCamShake"].f;
				
				if(camShakeStrength > 0.01f)
					Scripts.levelScript.AddCameraShake(transform.position, camShakeStrength);
			}
			
			Destroy(gameObject);
		}
		else
			transform.position += pRay.direction * speed;
    }
}
