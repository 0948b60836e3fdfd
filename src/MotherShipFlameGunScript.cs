/*
 * Runs one flame-gun turret of the mothership. Start reads its health, firing cone and damage from
 * shared config and creates a FireDummy muzzle point on the pitch child. Each Update checks
 * whether the player lies inside the yaw cone, steps the barrel's pitch toward the player's
 * elevation at a fixed rate, and fires a rocket once aimed and off cooldown. Damage flashes the
 * hit material and, at zero health, Explode replaces the turret with gibs and awards score.
 * SetProxy must be called before firing or exploding, since both use the proxy.
 */
using System.Collections.Generic;
using UnityEngine;

public class MotherShipFlameGunScript : MonoBehaviour
{
    /// <summary>
    /// Placeholder until Start multiplies the configured health by the difficulty's
    /// OpponentHealthMultiplier, e.g. 20 × 1.5 gives 30.
    /// </summary>
    private float pHealth = 10f;

    private Dictionary<string, DicEntry> pFlameGunData;
    private GameObject pTurretProxy;
    private GameObject pPlayerGO;
    private Transform pYawObject;
    private Transform pPitchObject;
    private Transform pFireDummy;
    /// <summary>
    /// Half-width in degrees of the cone around -transform.up in which the turret tracks and fires.
    /// </summary>
    private float pAimYawAngle = 20f;
    /// <summary>
    /// Pitch toward the player, positive above the muzzle and negative below; pCurPitchAngle chases
    /// it.
    /// </summary>
    private float pActualPitchAngle = 90f;
    private float pCurPitchAngle = 90f;
    private float pPitchRotationSpeed = 50f;
    private float pCooldown = 0f;
    private float pShowWhiteHitTimer = 0f;
    private bool pStartUpSoundPlayed = false;
    private AudioSource pAimSound = null;
    private float pHitSoundTimer = 0f;

    void Start()
    {
        pFlameGunData = Data.Shared["MotherShip"].d["FlameGun"].d;
        pHealth = pFlameGunData["Health"].f * Data.Shared["DifficultySettings"].d[GameData.difficulty].d["OpponentHealthMultiplier"].f;
        pAimYawAngle = pFlameGunData["AngleOfFire"].f;

        pPlayerGO = GameData.player.playerScript.gameObject;

        // Expects the yaw object as first child and the pitch object as its first child; here the
        // yaw object is only recoloured, while the pitch object is also rotated.
        pYawObject = transform.GetChild(0);
        pPitchObject = pYawObject.transform.GetChild(0);

        GameObject lFireDummy = new GameObject("FireDummy");
        pFireDummy = lFireDummy.transform;
        pFireDummy.parent = pPitchObject;
        pFireDummy.localPosition = new Vector3(0, 0, 28);
        pFireDummy.localRotation = Quaternion.identity;

        // The aim loop is started and immediately stopped; its enabled flag then marks whether it
        // is currently playing.
        pAimSound = Scripts.audioManager.PlaySFX("Misc/MotherShipGunAiming", 0.6f, -1);
        pAimSound.Stop();
        pAimSound.enabled = false;
    }

    private void CalculateActualAngles()
    {
        Vector3 lPlayerFlameDir = pPlayerGO.transform.position - pFireDummy.position;
        Vector3 lPlayerFlameDirHorizontal = new Vector3(lPlayerFlameDir.x, 0, lPlayerFlameDir.z);
        // Vector3.Angle is unsigned, so the sign comes from y: a direction of (3, 4, 0) gives
        // about 53 degrees, and (3, -4, 0) about -53.
        pActualPitchAngle = Vector3.Angle(lPlayerFlameDir, lPlayerFlameDirHorizontal);
        if (lPlayerFlameDir.y < 0)
        {
            pActualPitchAngle = -pActualPitchAngle;
        }
    }

	void Update()
    {
        if (Data.pause) { return; }

        if (pCooldown > 0)
        {
            pCooldown -= Time.deltaTime;
        }

        if (pShowWhiteHitTimer > 0)
        {
            pShowWhiteHitTimer -= Time.deltaTime;
            if (pShowWhiteHitTimer <= 0)
            {
                renderer.sharedMaterial = BossScript.motherShipMaterial;
                pYawObject.renderer.sharedMaterial = BossScript.motherShipMaterial;
                pPitchObject.renderer.sharedMaterial = BossScript.motherShipMaterial;
            }
        }

        if(pHitSoundTimer > 0)
        {
            pHitSoundTimer -= Time.deltaTime;
        }

        // Only the player offset is flattened; the forward axis -transform.up is compared as it
        // is, vertical part included.
        Vector3 lDiff = pPlayerGO.transform.position - pFireDummy.position;
        lDiff.y = 0;            
        Vector3 lForward = -transform.up;
        float lAngle = Vector3.Angle(lForward, lDiff);
        
        if (lAngle < pAimYawAngle)
        {
            if (!pStartUpSoundPlayed)
            {
                pStartUpSoundPlayed = true;
                Scripts.audioManager.PlaySFX("MotherShip", "MotherShipGunStartUp");
            }

            CalculateActualAngles();

            float lDiffAngle = pActualPitchAngle - pCurPitchAngle;
            // A 0.5-degree dead band: inside it the barrel counts as aimed and may fire, outside
            // it keeps turning.
            if (Mathf.Abs(lDiffAngle) > 0.5f)
            {
                float lRotationAmount = pPitchRotationSpeed * Time.deltaTime;
                // Steps are capped at 50 degrees per second and snapped when the remainder is
                // smaller; e.g. current 90, target 30 and deltaTime 0.02 move it to 89.
                if (lRotationAmount > Mathf.Abs(lDiffAngle))
                {
                    lRotationAmount = lDiffAngle;
                }
                else
                {
                    lRotationAmount = lDiffAngle < 0 ? -lRotationAmount : lRotationAmount;
                }

                pCurPitchAngle += lRotationAmount;

                if (!pAimSound.enabled)
                {
                    pAimSound.enabled = true;
                    pAimSound.Play();
                }
            }
            else
            {
                if (pCooldown <= 0)
                {
                    FireGun();
                }

                if (pAimSound.enabled)
                {
                    pAimSound.Stop();
                    pAimSound.enabled = false;
                }
            }

            // Pitch 90 maps to zero local X rotation, and pitch 0 to 90 degrees.
            pPitchObject.localRotation = Quaternion.Euler(90 - pCurPitchAngle, 0, 0);
        }
        else if (pAimSound.enabled)
        {
            // Leaving the cone silences the aim loop but keeps the current pitch.
            pAimSound.Stop();
            pAimSound.enabled = false;
        }
	}

    public void SetProxy(GameObject aTurretProxy)
    {
        pTurretProxy = aTurretProxy;
    }

    public bool Damage(DamageInfo aDamageInfo)
    {
        // Returns true only for the hit that takes health to zero or below; later calls find
        // health spent and do nothing.
        if (pHealth > 0)
        {
            pHealth -= aDamageInfo.damage;
            if (pHealth <= 0)
            {
                Explode();
                return true;
            }
            else
            {
                // The hit material stays for 0.07 seconds until Update restores the mothership
                // material, and impact sounds are limited to one per 0.2 seconds.
                pShowWhiteHitTimer = 0.07f;
                renderer.sharedMaterial = BossScript.hitMaterial;
                pYawObject.renderer.sharedMaterial = BossScript.hitMaterial;
                pPitchObject.renderer.sharedMaterial = BossScript.hitMaterial;

                if (pHitSoundTimer <= 0)
                {
                    Scripts.audioManager.PlaySFX("MotherShip", "MotherShipImpactGun" + Random.Range(1, 3));
                    pHitSoundTimer = 0.2f;
                }

                return false;
            }
        }

        return false;
    }

    private void FireGun()
    {
        pCooldown = pFlameGunData["WeaponCooldown"].f;

        Vector3 lForwardDir = pFireDummy.forward;

        GameObject lFlameRocket = Loader.LoadGameObject("MotherShip", "MotherShipFlameRocket_Prefab");
        Rigidbody lRocketRigidbody = lFlameRocket.AddComponent<Rigidbody>();
        lRocketRigidbody.useGravity = false;

        KGFUtility.SetLayerRecursively(lFlameRocket, LayerMask.NameToLayer("Throwable"));
        // The rocket's first child collider ignores the proxy's collider, so the rocket cannot hit
        // the turret it leaves; this needs SetProxy to have run.
        Physics.IgnoreCollision(lFlameRocket.transform.GetChild(0).collider, pTurretProxy.collider);

        // Spawned 2 units ahead of the muzzle along its forward axis and launched at 30 units per
        // second without gravity.
        lFlameRocket.transform.position = pFireDummy.position + (lForwardDir * 2);
        lFlameRocket.transform.rotation = Quaternion.LookRotation(lForwardDir);
        lFlameRocket.rigidbody.velocity = lForwardDir * 30;
        


        Collider[] lColliders = lFlameRocket.GetComponentsInChildren<Collider>();

        foreach (Collider lCollider in lColliders)
        {
            lCollider.tag = "Hittable";
        }

        lFlameRocket.AddComponent<FollowRocketScript>().Initialize(pFlameGunData["Damage"].f, pPlayerGO.transform, new Vector3(0, 0, 15), pFlameGunData["Projectile"].s);

        GameObject lFlameRocketExhaust = Loader.LoadGameObject("Shared", "Effects/Projectiles/MotherShipFlameRocketExhaust_Prefab");
        lFlameRocketExhaust.transform.parent = lFlameRocket.transform;
        lFlameRocketExhaust.transform.localPosition = new Vector3(0, 0, -5);
        lFlameRocketExhaust.transform.localRotation = Quaternion.identity;

        GameObject lMuzzleFlashGO = Loader.LoadGameObject("MotherShip", "FlameGunMuzzleFlash_Prefab");
        lMuzzleFlashGO.transform.parent = pFireDummy;
        lMuzzleFlashGO.transform.localPosition = Vector3.zero;
        lMuzzleFlashGO.transform.localRotation = Quaternion.Euler(0, -90, 0);

        Destroy(lMuzzleFlashGO, 1);

        Scripts.audioManager.PlaySFX("MotherShip", "MotherShipFlameGunShot");
    }

    private void Explode()
    {
        Destroy(pTurretProxy);

        GameObject lMechPartsGO = Loader.LoadGameObject("MotherShip", "MotherShipFlameGunGibs_Prefab");
        lMechPartsGO.transform.position = transform.position;
        lMechPartsGO.transform.rotation = transform.rotation;

        // Only direct children of the gib prefab are launched, and each needs a Rigidbody and a
        // Collider.
        foreach (Transform lTransform in lMechPartsGO.transform)
        {
            lTransform.gameObject.layer = GameData.gibsLayer;
            lTransform.rigidbody.velocity = -transform.up * 10 + Vector3.up * 15 + Random.onUnitSphere * 20;
            lTransform.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(5.0f, 35.0f);
            lTransform.rigidbody.angularDrag = 0.7f;
            lTransform.rigidbody.drag = 0.7f;
            lTransform.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            lTransform.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");
            // Colliders go after 2 to 2.5 seconds, before the whole gib object is destroyed at 3
            // seconds.
            Destroy(lTransform.collider, 2 + Random.Range(0f, 0.5f));
        }

        Destroy(lMechPartsGO, 3);

        GameObject lExplosionGfx = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
        lExplosionGfx.transform.position = transform.position;
        Destroy(lExplosionGfx, lExplosionGfx.particleSystem.duration);

        Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + Random.Range(1, 5));

        // The aim loop is stopped and its AudioSource removed before the turret object itself is
        // destroyed.
        pAimSound.Stop();
        pAimSound.enabled = false;
        Destroy(pAimSound);

        GameData.player.score += pFlameGunData["Score"].i;
        Destroy(gameObject);
    }
}
