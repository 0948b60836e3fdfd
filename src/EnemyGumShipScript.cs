/*
 * Drives a hovering gunship enemy with a gunner riding on it. SpecificStart runs from the base
 * Start after stats are loaded: it builds the ship model, gunner, shadow, engine effect and a
 * stopped minigun sound, and it picks INITMOVE when a move-to point was given. Each frame
 * SpecificUpdate bobs the model, spins the propeller, drops the shadow onto the ground and steps
 * the state machine. FixedUpdate uses torque and force to keep the ship upright, fly it to the
 * initial point and turn it toward the player. The pAimToPlayer flag links the two: AIMING waits
 * until the turning has lined up within half a degree, then FIRE shoots a ten-bullet salvo. When
 * Damage takes health to zero, DestroyShip gibs the ship and gunner.
 */
using UnityEngine;

public class EnemyGumShipScript : EnemyScript
{
    /// <summary>
    /// The default value IDLE is the starting state unless SpecificStart switches to INITMOVE.
    /// </summary>
    public enum STATE
    {
        IDLE,
        INITMOVE,
        MOVEINRANGE,
        AIMING,
        FIRE,
        HIT,
        DYING,
        DEAD
    }

    public STATE pState;

    GameObject pGumShip;
    GameObject pLeprechaunGunner;

    Transform pEnemyGumShipPropellor;

    GameObject pShadowPlane;

    Transform pLeprechaunGunnerNeckBone;

    bool pSawPlayerBefore;

    /// <summary>
    /// Set true in IDLE and cleared only in DestroyShip, so FixedUpdate keeps turning toward the
    /// player through AIMING and FIRE.
    /// </summary>
    bool pAimToPlayer;
    float pActualYawAngle;

    /// <summary>
    /// Counts down every frame in every state; AIMING can start a salvo only once it is at or below
    /// zero.
    /// </summary>
    float pFireCooldown;

    Transform pEnemyGumShipMinigun;
    /// <summary>
    /// Seconds until the next bullet of the current salvo; reset to 0.2 after each shot.
    /// </summary>
    float pNextBulletTime;
    int pBulletInSalvoLeft;

    /// <summary>
    /// Phase parameters swept from -1 to 1 that feed the cubic bobbing curve in SpecificUpdate.
    /// </summary>
    float pFloatParam = -1.0f;
    float pSideFloatParam = -1.0f;

    AudioSource EnemyGumShipMiniGun;

    Quaternion pShadowRotation = Quaternion.Euler(-90,0,0); 

    Vector2 pPitchAngleLimits = new Vector2(-30.0f, 30.0f);

    Vector3 pDesiredVelocity = Vector3.zero;

    // In damage...
    Vector3 pLastDamageDirection = Vector3.zero;

    /// <summary>
    /// Squared move speed compared against rigidbody velocity sqrMagnitude, so no square root is
    /// needed; filled in at the end of SpecificStart.
    /// </summary>
    float pMoveSpeedSqr = 1.0f;

    /// <summary>
    /// Must run before Start, because the base Start reads pProps. A walk-to point with
    /// sqrMagnitude of 0.1 or less, such as Vector3.zero, leaves pInitialMoveToPoint at
    /// INVALIDPOINT, so the ship starts IDLE.
    /// </summary>
    public override void Init(string anEnemy, Vector3 aWalkToPos)
    {
        pEnemyType = "EnemyGumShip";
        pProps = Data.Shared["Enemies"].d[anEnemy].d;

        if(aWalkToPos.sqrMagnitude > 0.1f)
        {
            pInitialMoveToPoint = aWalkToPos;
        }
    }

    protected override void SpecificStart() // Should include Start()
    {
        // Invisible walls are told to ignore the first child's collider, so the ship can pass
        // through them.
        Collider invisibleWallsCollider = Scripts.levelScript.GetInvisibleWallsCollider();

        if(invisibleWallsCollider != null)
        {       
            Physics.IgnoreCollision(transform.GetChild(0).collider,invisibleWallsCollider);
        }

		// pScale has already been loaded by the base Start, which calls this method afterwards.
		transform.localScale = new Vector3(pScale, pScale, pScale);

        // The model sits at the root's origin with a fixed rotation; SpecificUpdate overwrites its
        // localPosition every frame to bob it.
        pGumShip = Loader.LoadGameObject("EnemyGumShip", "EnemyGumShip_Prefab");
        pGumShip.transform.parent = transform;
        pGumShip.transform.localPosition = Vector3.zero;
        pGumShip.transform.localRotation = Quaternion.Euler(-90, 180, 0);
        pGumShip.transform.localScale = Vector3.one;

        Transform EnemyGumShipBackSeat = GenericFunctionsScript.Search(pGumShip.transform, "EnemyGumShipBackSeat");
        pEnemyGumShipMinigun = GenericFunctionsScript.Search(pGumShip.transform, "EnemyGumShipMinigun");
        pEnemyGumShipPropellor = pGumShip.transform.Find("EnemyGumShipPropellor");

        // Parenting the gunner to the back-seat node makes it follow the model's bobbing.
        pLeprechaunGunner = Loader.LoadGameObject("Leprechaun", "Leprechaun_Prefab");
        pLeprechaunGunner.transform.parent = EnemyGumShipBackSeat;
        pLeprechaunGunner.transform.localPosition = new Vector3(0.0f, 0.0f, -0.7942076f);
        pLeprechaunGunner.transform.localRotation = Quaternion.Euler(90, 0, 0);
        pLeprechaunGunner.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

        pLeprechaunGunner.animation.wrapMode = WrapMode.Loop;
        pLeprechaunGunner.animation.Play("EnemyGumShipIdle");

        // The neck bone anchors the head-shot blood effect in GibLeprechaunGunner.
        pLeprechaunGunnerNeckBone = GenericFunctionsScript.Search(pLeprechaunGunner.transform, "LeprechaunBip Neck");
        
        pLeprechaunGunner.renderer.material = Loader.LoadMaterial("Leprechaun", "LeprechaunBlue_Material");


        // The sound is created through the audio manager, then stopped and disabled, so the
        // AudioSource is ready for FIRE to enable and play and for the salvo end or DestroyShip to
        // stop.
        EnemyGumShipMiniGun = Scripts.audioManager.PlaySFX("EnemyGumShip", "EnemyGumShipMiniGun", 1.0f, -1, gameObject);
        EnemyGumShipMiniGun.minDistance = 15;
        EnemyGumShipMiniGun.Stop();
        EnemyGumShipMiniGun.enabled = false;

        // This is only a starting spot; SpecificUpdate moves the shadow onto the ground below
        // every frame.
        pShadowPlane = Loader.LoadGameObject("Shared", "Characters/EnemyShadow_Prefab");
        pShadowPlane.transform.position = pGumShip.transform.position + new Vector3(0, 0.05f, 0);
        pShadowPlane.transform.parent = transform;
        pShadowPlane.transform.localScale = Vector3.one;

        GameObject EnemyGumShipEngine = Loader.LoadGameObject("Shared", "Effects/EnemyGumShipEngine");
		EnemyGumShipEngine.transform.parent = pGumShip.transform;
        EnemyGumShipEngine.transform.localPosition = Vector3.zero;
        EnemyGumShipEngine.transform.localRotation = Quaternion.Euler(90,0,0);

        // Drag damps the forces and torques that FixedUpdate applies each physics step.
        rigidbody.angularDrag = 1.5f;
        rigidbody.drag = 1.0f;

        // Any y above INVALIDPOINT's -999 counts as a real destination.
        if(pInitialMoveToPoint.y > INVALIDPOINT.y)
        {
            pState = STATE.INITMOVE;
        }

        Scripts.levelScript.EnemyTalk("EnemyGumShip", "EnemyGumShipDetection" + Random.Range(1,4), gameObject);

        // Computed here rather than in Init because pMoveSpeed is only loaded in the base Start.
        pMoveSpeedSqr = pMoveSpeed * pMoveSpeed;
    }


    void CalculateActualAngles()
    {
        Vector3 VecToPlayer = pPlayerGO.transform.position - pGumShip.transform.position;
        Vector3 FlatVecToPlayer = new Vector3(VecToPlayer.x, 0, VecToPlayer.z);

        pActualYawAngle = Vector3.Angle(Vector3.forward, FlatVecToPlayer);
        if(FlatVecToPlayer.x < 0)
        {
            pActualYawAngle = -pActualYawAngle;
        }
    }

    /// <summary>
    /// Called from the base Update after distance and visibility are refreshed; it is skipped while
    /// the game is paused.
    /// </summary>
    protected override void SpecificUpdate() // Should include Update()
    {
        // DestroyShip destroys pGumShip but keeps this object alive for 3 seconds; a destroyed
        // Unity object compares equal to null, so the visual updates stop then.
        if(pGumShip != null)
        {
            // The curve (t-1)t(t+1) is zero at -1, 0 and 1. For example, t=-0.5 gives
            // 0.375*0.3=0.1125 and t=0.5 gives -0.1125. The side parameter advances at half speed,
            // so a side cycle takes 4 seconds against 2 for the vertical cycle.
            float FloatDistance = (pFloatParam - 1.0f) * pFloatParam * (pFloatParam + 1.0f) * 0.3f;
            float SideDistance = (pSideFloatParam - 1.0f) * pSideFloatParam * (pSideFloatParam + 1.0f) * 0.5f;

            pFloatParam += Time.deltaTime;
            pSideFloatParam += Time.deltaTime * 0.5f;
            if (pFloatParam > 1.0f)
                pFloatParam = -1.0f;
            if (pSideFloatParam > 1.0f)
                pSideFloatParam = -1.0f;

            pGumShip.transform.localPosition = new Vector3(SideDistance, FloatDistance, 0);

            // Adds 666 degrees per second of spin around z to the propeller's current angle.
            pEnemyGumShipPropellor.localRotation = Quaternion.Euler(-10.0f, 
                                                                    0.0f, 
                                                                    pEnemyGumShipPropellor.localRotation.eulerAngles.z + (666f * Time.deltaTime));

            RaycastHit hit;

            // The ray looks 100 units down against the default and building layers only. The
            // shadow is lifted 0.025 along the hit normal and turned to face along it, so it lies
            // just above the surface.
            if(Physics.Raycast(transform.position, Vector3.down, out hit, 100.0f, pDefaultBuildingLayerMask))
            {
                pShadowPlane.transform.position = hit.point + hit.normal * 0.025f;
                
                pShadowPlane.transform.rotation = Quaternion.LookRotation(hit.normal);
            }
            else
            {
                // With no ground within 100 units, the shadow is parked 500 units below, out of
                // view.
                pShadowPlane.transform.position = transform.position + Vector3.down * 500.0f; // Kind of ugly but looks cool
            }
        }

        if (pFireCooldown > 0.0f)
            pFireCooldown -= Time.deltaTime;

        switch (pState)
        {
            case STATE.IDLE:
                // Visibility comes from the base class raycast. AIMING starts only between the
                // squared melee and ranged ranges; for example, MeleeRange 3 and RangedRange 20
                // give 9 ≤ d² ≤ 400, a flat distance of 3 to 20.
                if (pCanSeePlayer)
                {
                    pAimToPlayer = true;

                    if(!pSawPlayerBefore)
                    {
                        pSawPlayerBefore = true;
                    }

                    if (pDistToPlayerSQR <= pRangedRangeSQR && pDistToPlayerSQR >= pMeleeRangeSQR)
                    {
                        pState = STATE.AIMING;
                    }
                }
                break;
            case STATE.INITMOVE:
                // This state only checks for arrival, and FixedUpdate does the flying. The test is
                // a full 3D squared distance of at most 2, which is within about 1.41 units.
                Vector3 FlatVecToDest = (pInitialMoveToPoint - transform.position);

                if (FlatVecToDest.sqrMagnitude <= 2.0f)
                {
                    pState = STATE.IDLE;
                }                
                break;
            case STATE.AIMING:
                // When the player is out of the band, the ship stays in AIMING and waits; this
                // state never goes back to IDLE.
                if (pDistToPlayerSQR > pRangedRangeSQR || pDistToPlayerSQR < pMeleeRangeSQR)
                {
                    break;
                }

                // A salvo starts only when the flat forward direction is within 0.5 degrees of the
                // player, the same threshold below which FixedUpdate stops turning.
                if (pFireCooldown <= 0.0f)
                {
                    Vector3 FlatVecToPlayer = (pPlayerGO.transform.position - transform.position);
                    Vector2 FlatVecToPlayer2 = new Vector2(FlatVecToPlayer.x, FlatVecToPlayer.z).normalized;
                    Vector2 FlatTransVec2 = new Vector2(transform.forward.x, transform.forward.z);
                    float HorAngle = Vector2.Angle(FlatTransVec2, FlatVecToPlayer2);
                    if ( HorAngle < 0.5f ) 
                    {                          
                        // A negative timer makes the first frame in FIRE shoot at once.
                        pNextBulletTime = -1.0f; // Invokes instant fire
                        pBulletInSalvoLeft = 10;

                        EnemyGumShipMiniGun.enabled = true;
                        EnemyGumShipMiniGun.Play();

                        Scripts.levelScript.EnemyTalk("EnemyGumShip","EnemyGumShipFire" + Random.Range(1,4),gameObject,true);

                        pState = STATE.FIRE;
                    }
                }
                break;
            case STATE.FIRE:
                // Bullets are spaced 0.2 seconds apart, so ten shots span about 1.8 seconds. The
                // timer is reset rather than carried over, so a frame longer than 0.2 seconds
                // still fires only one bullet.
                pNextBulletTime -= Time.deltaTime;
                if (pNextBulletTime < 0.0f)
                {
                    pNextBulletTime = 0.2f;
                    FireBullet();
                    pBulletInSalvoLeft--;
                }

                // The count starts at 10 and drops by exactly one per shot, so it reaches zero.
                // The cooldown then starts and the state returns to AIMING.
                if (pBulletInSalvoLeft == 0)
                {
                    pFireCooldown = pWeaponCooldown;
                    EnemyGumShipMiniGun.Stop();
                    EnemyGumShipMiniGun.enabled = false;
                    pState = STATE.AIMING;
                }
                break;
            case STATE.DEAD:
                break;
        }

    }

    void FixedUpdate()
    {
        // Angular correction, try to match the ground... Stay upwards sort of
        if (Vector3.Angle(transform.up, Vector3.up) > 1.0f)
        {
            // Crossing the ship's up with world up gives the axis that rotates it back upright.
            // For example, a 10-degree tilt gives a magnitude of sin 10° ≈ 0.17, which is about
            // 0.35 torque.
            Vector3 crossDir = Vector3.Cross(transform.up, Vector3.up); // remove pitch and roll settings, what this gameObject considers up, pitch and roll should be set using keys

            rigidbody.AddTorque(crossDir * 2.0f);
        }

        //Eurgh this looks ugly as hell :/
        if (pInitialMoveToPoint.y > INVALIDPOINT.y)
        {
            // Steering toward the destination continues even after INITMOVE hands over to IDLE,
            // because pInitialMoveToPoint is never cleared. The vector is full 3D, so it includes
            // height.
            Vector3 FlatVecToDest = (pInitialMoveToPoint - transform.position);

            if (FlatVecToDest.sqrMagnitude > 2.0f)
            {
                // Force is added only while speed is below pMoveSpeed, which caps the cruise
                // speed.
                if (rigidbody.velocity.sqrMagnitude < pMoveSpeedSqr)
                {
                    FlatVecToDest.Normalize();
                    // Above speed 20 the push goes through the center of mass and adds no torque.
                    // Otherwise it goes 0.1 above the center of mass, and the small torque leans
                    // the ship's top toward its direction of travel.
                    if (pMoveSpeed > 20.0f)
                    {
                        rigidbody.AddForceAtPosition(FlatVecToDest * pMoveSpeed, rigidbody.worldCenterOfMass);
                    }
                    else
                    {
                        rigidbody.AddForceAtPosition(FlatVecToDest * pMoveSpeed, rigidbody.worldCenterOfMass + Vector3.up * 0.1f);
                    }
                }
            }
            else if (FlatVecToDest.sqrMagnitude > 1.0f)
            {
                // Close to the point the velocity is scaled down every physics step. For example,
                // at 50 steps a second, 0.91^50 ≈ 0.009 of the speed remains after one second.
                rigidbody.velocity *= 0.95f;
            }
            else
            {               
                rigidbody.velocity *= 0.91f;
            }


        }
      
        // A positive dot product with the flat right vector means the player is to the right.
        // Above 5 degrees the torque is a fixed 2. At or below 5 it is 0.4 per degree, so 3
        // degrees gives 1.2; at 5 degrees both give 2, so the torque changes smoothly.
        if (pAimToPlayer)
        {
            Vector3 FlatVecToPlayer = (pPlayerGO.transform.position - transform.position);
            Vector2 FlatVecToPlayer2 = new Vector2(FlatVecToPlayer.x,FlatVecToPlayer.z).normalized;

            Vector2 FlatTransVec2 = new Vector2(transform.forward.x, transform.forward.z);
            float HorAngle = Vector2.Angle(FlatTransVec2, FlatVecToPlayer2);

            if (HorAngle > 0.5f)
            {
                Vector2 FlatTransRight = new Vector2(transform.right.x, transform.right.z);

                float dirDot = Vector2.Dot(FlatTransRight, FlatVecToPlayer2);
                if (dirDot > 0.0f)
                {
                    if (HorAngle > 5.0f)
                    {
                        rigidbody.AddTorque(Vector3.up * 2.0f);
                    }
                    else
                    {
                        rigidbody.AddTorque(Vector3.up * HorAngle * 0.4f);
                    }
                }
                else
                {
                    if (HorAngle > 5.0f)
                    {
                        rigidbody.AddTorque(Vector3.down * 2.0f);
                    }
                    else
                    {
                        rigidbody.AddTorque(Vector3.down * HorAngle * 0.4f);
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Each call spawns one bullet at the minigun plus a muzzle flash with a random roll that is
    /// removed after 0.3 seconds.
    /// </summary>
    void FireBullet()
    {
        GameObject bulletObject = Loader.LoadGameObject("Shared", "Projectiles/Projectile_UziBullet_Prefab");
        bulletObject.layer = LayerMask.NameToLayer("Throwable"); // this is on purpose, we only need to hit the player and big buildings
        bulletObject.transform.position = pEnemyGumShipMinigun.position;

        GameObject muzzleFlash = Loader.LoadGameObject("Shared", "MuzzleFlashEnemyGumShip");
        muzzleFlash.transform.parent = pEnemyGumShipMinigun;
        muzzleFlash.transform.localPosition = Vector3.zero;
        muzzleFlash.transform.localRotation = Quaternion.Euler(0,Random.Range(0,360),90);
        muzzleFlash.transform.localScale = Vector3.one;
        Destroy(muzzleFlash, 0.3f);
        
        // Aims one unit above the player's position.
        Vector3 VecToPlayer = pPlayerGO.transform.position + Vector3.up - bulletObject.transform.position;

        VecToPlayer.Normalize();

        // With probability 1 - pFireAccuracy, the unit direction gets a random offset of length
        // 0.01 to 0.05. For example, an accuracy of 0.8 jitters about 20% of bullets.
        if(Random.value > pFireAccuracy)
        {
            VecToPlayer += Random.onUnitSphere * Random.Range(0.01f,0.05f);
        }

        // The extra -90 degrees about x turns the bullet's local up to point opposite the aim, so
        // -up passed below is exactly the aim direction.
        bulletObject.transform.rotation = Quaternion.LookRotation(VecToPlayer) * Quaternion.Euler(-90, 0, 0);

        UziBulletScript pUziBulletScript = bulletObject.AddComponent<UziBulletScript>();
        pUziBulletScript.Initialize(pRangedDamage, -bulletObject.transform.up, pProjectile); 
    }

    public override void PlayTauntSound()
    {
        Scripts.audioManager.PlaySFX("EnemyGumShip","EnemyGumShipTaunt" + Random.Range(1,4), gameObject);
    }

    protected void Damage(DamageInfo aDamageInfo)
    {
        // The direction is stored even after death; the gib velocities read it.
        pLastDamageDirection = aDamageInfo.direction;

        // The health guard stops hits after death from running DestroyShip a second time.
        if (pHealth > 0.0f)
        {
            pHealth -= aDamageInfo.damage;
            if (pHealth <= 0.0f)
            {
                DestroyShip();
            }
        }
    }

    public override BulletHitType SpecificBulletHit(DamageInfo aDamageInfo)
    {
        // Every bullet hit on this enemy reports metal, whatever it struck.
        return BulletHitType.METAL;
    }

    /// <summary>
    /// With aHeadOnly, a blood effect is added at the neck, only gib pieces whose names contain
    /// "Head" are kept, and the gunner itself is not destroyed. DestroyShip calls this with false.
    /// </summary>
    void GibLeprechaunGunner(bool aHeadOnly) // when true, only want the head gib !
    {
        if (aHeadOnly) 
        {
            GameObject bloodEffect = Loader.LoadGameObject("Shared", "Effects/BloodHeadShot1");
            bloodEffect.transform.parent = pLeprechaunGunnerNeckBone;
            bloodEffect.transform.localPosition = Vector3.zero;
            bloodEffect.transform.localRotation = Quaternion.Euler(0, -90, 0);
            Destroy(bloodEffect, bloodEffect.particleSystem.duration);
        }

        GameObject gibsExplosion = Loader.LoadGameObject("Leprechaun", "LeprechaunGibs_Prefab"); // Alot of the gibbing is the same, just use some generic animation script to handle it.
        if (gibsExplosion != null)
        {
            gibsExplosion.transform.position = pLeprechaunGunner.transform.position;
            gibsExplosion.transform.rotation = pLeprechaunGunner.transform.rotation * Quaternion.Euler(-90, 180, 0); ;
            gibsExplosion.transform.localScale = new Vector3(pScale, pScale, pScale);

            foreach (Transform item in gibsExplosion.transform)
            {
                if (aHeadOnly)
                {
                    if(!item.name.Contains("Head")) 
                    {
                        Destroy(item.gameObject);
                        continue;
                    }
                }

                item.gameObject.layer = GameData.gibsLayer;
                // Worked example: damage direction (1,0,0) and a piece 0.5 above the gib root give
                // (12,0,0)+(0,3,0)+(0,2,0)=(12,5,0), plus up to 2 units of random push.
                item.rigidbody.velocity = pLastDamageDirection * 12.0f + (item.position - gibsExplosion.transform.position) * 6.0f + Vector3.up * 2.0f + Random.onUnitSphere * 2.0f;
                item.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(5.0f, 15.0f);
                item.rigidbody.angularDrag = 0.7f;
                item.rigidbody.drag = 0.7f;
                item.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                // Gib pieces reuse the gunner's current material, the blue one set in
                // SpecificStart.
                item.renderer.sharedMaterial = pLeprechaunGunner.renderer.material;

                if (aHeadOnly)
                {
                    if (item.name == "LeprechaunHeadGib1")
                    {
                        GameObject bloodEffect = Loader.LoadGameObject("Shared", "Effects/BloodHeadHit1");
                        bloodEffect.transform.parent = item;
                        bloodEffect.transform.rotation = Quaternion.LookRotation(pLastDamageDirection);
                        bloodEffect.transform.localPosition = Vector3.zero;
                    }
                }

                item.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");

                // Colliders go after 2 to 2.5 seconds, so pieces stop colliding before the whole
                // gib root is destroyed at 3 seconds.
                Destroy(item.collider, 2.0f + Random.Range(0.0f, 0.5f));

                GameObject bloodEffect1 = Loader.LoadGameObject("Shared", "Effects/BloodGib1");
                bloodEffect1.transform.parent = item;
                bloodEffect1.transform.localPosition = Vector3.zero;
                Destroy(bloodEffect1, bloodEffect1.particleSystem.duration);
            }

            Destroy(gibsExplosion, 3.0f);
        }

        Scripts.audioManager.PlaySFX("Misc/Gib" + Random.Range(1,3), gameObject);

        if(!aHeadOnly)
            Destroy(pLeprechaunGunner);        
    }

    /// <summary>
    /// The gunner is gibbed first, while it still exists to give a position. Setting DEAD and
    /// removing every collider stop further state changes and hits. The model is destroyed at once,
    /// and the root object is destroyed after 3 seconds. The gib roots get a position but no
    /// parent, so they do not depend on this object.
    /// </summary>
    void DestroyShip()
    {
        Scripts.interfaceScript.DestroyMapIcon(gameObject);

        GibLeprechaunGunner(false);

        GameObject gibsExplosion = Loader.LoadGameObject("EnemyGumShip", "EnemyGumShipGibs_Prefab"); // Alot of the gibbing is the same, just use some generic animation script to handle it.
        if (gibsExplosion != null)
        {
            gibsExplosion.transform.position = transform.position;
            gibsExplosion.transform.localScale = new Vector3(pScale, pScale, pScale);

            foreach (Transform item in gibsExplosion.transform)
            {
                // Children without a collider are thrown away; those with one get physics, a
                // debris trail and a delayed collider removal.
                if (item.collider != null)
                {
                    item.gameObject.layer = GameData.gibsLayer;
                    item.rigidbody.velocity = pLastDamageDirection * 12.0f + (item.position - gibsExplosion.transform.position) * 6.0f + Vector3.up * 2.0f + Random.onUnitSphere * 2.0f;
                    item.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(5.0f, 15.0f);
                    item.rigidbody.angularDrag = 0.7f;
                    item.rigidbody.drag = 0.7f;
                    item.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;

                    item.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");

                    GameObject trailEffect = Loader.LoadGameObject("Shared", "Effects/TurretDebrisTrail_PS");
                    trailEffect.transform.parent = item;
                    trailEffect.transform.localPosition = Vector3.zero;

                    Destroy(item.collider, 2.0f + Random.Range(0.0f, 0.5f));
                }
                else
                {
                    Destroy(item.gameObject);
                }
            }

            Destroy(gibsExplosion, 3.0f);
        }
        

        SpawnExplosion(Vector3.up * 0.75f);

        // The sound is stopped only if a salvo left it enabled.
        if (EnemyGumShipMiniGun.enabled)
        {
            EnemyGumShipMiniGun.Stop();
            EnemyGumShipMiniGun.enabled = false;
        }

        pAimToPlayer = false;
        pState = STATE.DEAD;

        Scripts.levelScript.EnemyKilled(pScore, false);

        //Remove collider from the parent so it does not get hit... ideally we would only remove the collider from the parent not the actual enemy gameObject.
        Collider[] Colliders = gameObject.GetComponentsInChildren<Collider>();
        foreach (Collider item in Colliders)
        {
            Destroy(item);
        }

        Destroy(pGumShip);
        Destroy(gameObject, 3.0f);
    }

    /// <summary>
    /// The particle effect is destroyed after its own duration; the camera shake is centred on the
    /// ship.
    /// </summary>
    void SpawnExplosion(Vector3 anOffset)
    {
        GameObject explosionGO = Loader.LoadGameObject("Shared", "Effects/Explosion");
        explosionGO.transform.position = transform.position + anOffset;
        Destroy(explosionGO, explosionGO.particleSystem.duration);

        // Super generic audio calling something within 3 seconds..
        Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + Random.Range(1, 5), gameObject);

        Scripts.levelScript.AddCameraShake(transform.position);
    }
}
