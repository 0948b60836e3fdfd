/*
 * Runs one cherry gun turret on the mothership. It tracks the player only while the player is
 * inside a cone around the gun's rest direction, and fires cream shots on a cooldown. When damaged
 * it flashes and plays a throttled sound; when its health runs out it replaces itself with gibs,
 * an explosion and a score bonus. A separate proxy object, handed in through SetProxy before the
 * first Update, is moved to match the gun every frame and is destroyed along with it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MotherShipCherryGunScript : MonoBehaviour {

	Dictionary<string, DicEntry> pCherryGunData;

	GameObject pGunProxy;
	GameObject pPlayerGO;

	Transform pParent;
	Transform pFireDummy;

	float pCooldown;

	/// <summary>
	/// Both defaults are replaced in Start from the CherryGun data, with health scaled by the
	/// difficulty's OpponentHealthMultiplier.
	/// </summary>
	float pHealth = 10.0f;
	float pAimAngle = 20.0f;

	float pShowWhiteHitTimer;
	float pHitSoundTimer;
	
	Vector3 pStartingWorldForward = Vector3.forward;
	
	void Start() {
		pCherryGunData = Data.Shared["MotherShip"].d["CherryGun"].d;
		pHealth = pCherryGunData["Health"].f * Data.Shared["DifficultySettings"].d[GameData.difficulty].d["OpponentHealthMultiplier"].f;
		
		pAimAngle = pCherryGunData["AngleOfFire"].f;

		pPlayerGO = GameData.player.playerScript.gameObject;
		
		pParent = transform.parent;
		// The barrel points along the gun's -up. Storing that direction in the parent's local
		// space lets the aiming cone follow the ship as it moves or turns.
		pStartingWorldForward = pParent.InverseTransformDirection(-transform.up);
		
		GameObject aFireDummy = new GameObject("FireDummy");
		pFireDummy = aFireDummy.transform;
		pFireDummy.parent = transform;
		pFireDummy.localPosition = new Vector3(0.0f, -29.0f, 0.0f);
		// The 90° turn about X points the dummy's forward along the gun's -up, so
		// pFireDummy.forward is the barrel direction.
		pFireDummy.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
	}
	
	void Update() {
		if(Data.pause) return;
		
		if(pCooldown > 0.0f) {
			pCooldown -= Time.deltaTime;
		}
		
		if(pShowWhiteHitTimer > 0.0f) {
			pShowWhiteHitTimer -= Time.deltaTime;
			if(pShowWhiteHitTimer <= 0.0f) {
				renderer.sharedMaterial = BossScript.motherShipMaterial;
			}
		}
		
		if(pHitSoundTimer > 0.0f) {
			pHitSoundTimer -= Time.deltaTime;
		}
		
		Vector3 aRelVector = pPlayerGO.transform.position - pFireDummy.position;
		
		Vector3 aCurFacingVector = pParent.TransformDirection(pStartingWorldForward);
		
		// Inside the cone the gun turns so its -up faces the player. Outside it the cooldown is
		// held at 1 s, which gives a 1 s delay after the player re-enters the cone.
		if(Vector3.Angle(aCurFacingVector, aRelVector) < pAimAngle) {
			transform.rotation = Quaternion.LookRotation(aRelVector)*Quaternion.Euler(-90.0f, 0.0f, 0.0f);
			
			if(pCooldown <= 0.0f) {
				FireGun();
			}
		}
		else {
			pCooldown = 1.0f;
		}
		
		pGunProxy.transform.position = transform.position;
		pGunProxy.transform.rotation = transform.rotation;
	}
	
	public void SetProxy(GameObject aGunProxy) {
		pGunProxy = aGunProxy;
	}
	
	public bool Damage(DamageInfo aDamageInfo) {
		// Returns true only for the killing hit; once health is at or below zero, later hits are
		// ignored and return false.
		if(pHealth > 0.0f) {
			pHealth -= aDamageInfo.damage;
			
			if(pHealth <= 0.0f) {
				Explode();
				return true;
			}
			else {
				pShowWhiteHitTimer = 0.07f;
				renderer.sharedMaterial = BossScript.hitMaterial;
				// Impact sounds are limited to one per 0.2 s, while the white flash restarts on
				// every hit.
				if (pHitSoundTimer <= 0.0f)
				{
					Scripts.audioManager.PlaySFX("MotherShip", "MotherShipImpactGun" + Random.Range(1, 3));
					pHitSoundTimer = 0.2f;
				}
				return false;
			}
		}
		
		return false;
	}

	void FireGun() {
		pCooldown = pCherryGunData["WeaponCooldown"].f;

		Vector3 aFireVector = pFireDummy.forward;
		
		GameObject aCreamShot = Loader.LoadGameObject("MotherShip", "MotherShipCreamShot_Prefab");
		

		Rigidbody aRbd = aCreamShot.AddComponent<Rigidbody>();
		aRbd.useGravity = false;
		KGFUtility.SetLayerRecursively(aCreamShot, LayerMask.NameToLayer("Throwable"));

		// The shot spawns 2 units ahead of the muzzle, turned 20° about world Y from the barrel,
		// and moves at 30 units per second without gravity.
		aCreamShot.transform.position = pFireDummy.position + aFireVector*2.0f;
		aCreamShot.transform.rotation = Quaternion.Euler(0.0f, -20.0f, 0.0f)*Quaternion.LookRotation(aFireVector);
		
		aCreamShot.rigidbody.velocity = aCreamShot.transform.rotation*Vector3.forward*30.0f;
		
		Collider[] aAllColliders = aCreamShot.GetComponentsInChildren<Collider>();
		foreach(Collider aCollider in aAllColliders) {
			aCollider.tag = "Hittable";
		}
		
		CreamShotScript aCreamScript = aCreamShot.AddComponent<CreamShotScript>();
		aCreamScript.Initialize(pCherryGunData["Damage"].f, pPlayerGO.transform, new Vector3(0.0f, 0.0f, 30.0f), pCherryGunData["Projectile"].s);
		
		GameObject aFlameGunMuzzleFlash = Loader.LoadGameObject("MotherShip", "FlameGunMuzzleFlash_Prefab");
		aFlameGunMuzzleFlash.transform.parent = pFireDummy;
		aFlameGunMuzzleFlash.transform.localPosition = Vector3.zero;
		aFlameGunMuzzleFlash.transform.localRotation = Quaternion.Euler(0.0f, -90.0f, 0.0f);		
		Destroy(aFlameGunMuzzleFlash,1.0f);
		
		Scripts.audioManager.PlaySFX("MotherShip", "MotherShipCherryGunShot");
	}
	
	void Explode() {
		Destroy(pGunProxy);
		
		GameObject aGibs = Loader.LoadGameObject("MotherShip", "MotherShipCherryGunGibs_Prefab");
		
		aGibs.transform.position = transform.position;
		aGibs.transform.rotation = transform.rotation;
		
		foreach(Transform aChild in aGibs.transform) { 
			aChild.gameObject.layer = GameData.gibsLayer;
		
			aChild.rigidbody.velocity = (-transform.up * 23.0f) + Vector3.up * 20.0f + Random.onUnitSphere * 20.0f;
			aChild.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(5.0f, 35.0f);
			aChild.rigidbody.angularDrag = 0.7f;
			aChild.rigidbody.drag = 0.7f;
			aChild.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			aChild.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");
			// Gib colliders are removed after 2 to 2.5 s, before the gibs object itself is
			// destroyed at 3 s.
			Destroy(aChild.collider, 2.0f + Random.Range(0.0f, 0.5f));
		}
	
		Destroy(aGibs, 3.0f);
		
		//Create Explosion
		GameObject aSmallExplosion = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
		aSmallExplosion.transform.position = transform.position;
		Destroy(aSmallExplosion, aSmallExplosion.particleSystem.duration);
		
		Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + Random.Range(1, 5));
		
		GameData.player.score += pCherryGunData["Score"].i;
		
		Destroy(gameObject);
	}
}
