/*
 * A straight-flying rocket that finds hits by raycasting ahead each frame instead of using physics
 * collisions. Initialization sets the ray, damage and lifetime, aims the model and spawns a
 * separate exhaust trail. Update either advances along the ray or, on a hit, does the following:
 * it damages the struck collider and every enemy or building collider within 7 units. It then
 * spawns blood, an explosion, sound and shake, and destroys itself. OnDestroy stops the trail's
 * emission and removes the trail five seconds later, so the exhaust fades out.
 */
using UnityEngine;

public class RocketScript : MonoBehaviour
{
	Ray pRay;
	RaycastHit pRayHit;
	
	[HideInInspector]
	public Vector3 pDirection;
	
	float pSpeed;
	float pDistanceTravelled;
	float pDamage;
	float pLifetime;
	
	GameObject pTrailPS;
	
	public bool fromPlayer;
	
	public void Initialization(Vector3 aDirection, float aSpeed, float aDamage, float aLifetime)
	{
		pRay.origin = transform.position;
		pRay.direction = aDirection;
		
		pSpeed = aSpeed;
		pDamage = aDamage;
		pLifetime = aLifetime;
		gameObject.layer = LayerMask.NameToLayer("Bullet");
		Destroy(gameObject, pLifetime);
		
		// Facing the point behind and then turning 180 degrees about local Y leaves the rocket
		// facing along aDirection.
		transform.LookAt(transform.position - pRay.direction);
		transform.Rotate(0, 180, 0);
		
		// The trail is a separate object so it can outlive the rocket; OnDestroy detaches its
		// fade-out.
		pTrailPS = Loader.LoadGameObject("Shared", "Projectiles/PlayerRocketExhaust_Prefab");
	}
	
	void Update()
	{
		if(Data.pause) return;
		
		// Speed is a distance per frame, scaled by timeScale, not per second.
		float speed = pSpeed * Time.timeScale;
		// Before the rocket has moved, the ray starts 0.7 units behind it and the cast is 0.7
		// longer, so a collider overlapping the spawn point is still hit.
		if(pDistanceTravelled < 0.01f)
			pRay.origin = transform.position - pRay.direction * 0.7f;
		else
			pRay.origin = transform.position;
		// The mask hits every layer except player, Trigger and InvisibleWall; with speed 2, the
		// first cast reaches 2.7 and later ones reach 2.
		if(Physics.Raycast(pRay, out pRayHit, speed + (pDistanceTravelled < 0.01f?0.7f:0), ~((1<<GameData.playerLayer)|(1<<LayerMask.NameToLayer("Trigger"))|(1<<LayerMask.NameToLayer("InvisibleWall")))))
		{
			DamageInfo info = new DamageInfo(pRayHit.collider.name, pDamage, "Rocket", pRay.direction, pRayHit.point);
			pRayHit.collider.gameObject.SendMessageUpwards("Damage", info, SendMessageOptions.DontRequireReceiver);
			
			// Splash damage reuses the same info for every Enemy or Buildings collider within 7
			// units of the impact point.
			Collider[] colliders = Physics.OverlapSphere(pRayHit.point, 7.0f, (1<<LayerMask.NameToLayer("Enemy"))|(1<<LayerMask.NameToLayer("Buildings")));
            foreach (Collider collider in colliders)
            {
                float damage = info.damage;
                // This leaves the damage unchanged unless it is negative, which becomes zero.
                damage = Mathf.Clamp(damage, 0, info.damage);
                info.damage = damage;

                collider.SendMessageUpwards("Damage", info, SendMessageOptions.DontRequireReceiver);
				// Blood and flesh sounds are skipped only on level 5 for colliders whose parent
				// name starts with EnemyMotherShip.
				if(Data.level != 5 || (collider.transform.parent == null || !collider.transform.parent.name.StartsWith("EnemyMotherShip")))
				{
	                // Integer Random.Range excludes the upper bound, so this picks 1 to 3 and the
	                // blood prefab picks 1 to 4.
	                Scripts.audioManager.PlaySFX("Impacts/ImpactFlesh" + UnityEngine.Random.Range(1, 4), collider.gameObject);
	
	                GameObject bloodSplat = Loader.LoadGameObject("Shared", "Effects/BloodHit" + Random.Range(1, 5));
	                bloodSplat.transform.position = collider.transform.position;
	                bloodSplat.transform.rotation = Quaternion.LookRotation(-transform.up) *
							Quaternion.Euler(Random.Range(-30, 10), Random.Range(-80, 80), 0);
	                bloodSplat.transform.parent = collider.transform;
	                Destroy(bloodSplat, bloodSplat.transform.GetChild(0).GetComponent<ParticleSystem>().duration);
				}
            }
			
			// Destruction is deferred to the end of the frame, so the explosion code below still
			// uses this transform.
			Destroy(gameObject);

            GameObject explosion = null;
			if(fromPlayer)
				explosion = Loader.LoadGameObject("Shared", "Effects/PlayerRocketExplosion");
			else
				explosion = Loader.LoadGameObject("Shared", "Effects/Explosion");
			explosion.transform.position = pRayHit.point;
			explosion.transform.rotation = Quaternion.identity;
			Destroy(explosion, 3);
			
			Scripts.levelScript.AddCameraShake(transform.position);
			
			Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + (UnityEngine.Random.Range(1, 5)), explosion);
		}
		else
		{
			transform.position += pRay.direction * speed;
			// The trail is not parented, so it is moved to the rocket by hand each frame.
			pTrailPS.transform.position = transform.position;
			pDistanceTravelled += speed;
		}
	}
	
	
	void OnDestroy()
	{
		ParticleSystem[] ps = pTrailPS.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem p in ps)
		{
			p.enableEmission = false;
		}
		Destroy(pTrailPS, 5);
	}
	
}
