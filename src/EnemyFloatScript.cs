/*
 * Drives a hovering enemy body. SpecificStart loads the animated mesh, shadow plane, light and
 * shadow materials and an optional four-point patrol, then calls the subclass start hook.
 * FixedUpdate holds the body above the ground with a spring force, samples the lightmap under it
 * now and then, and steers velocity toward one target in priority order: evasive position, then a
 * followed GameObject or a fixed point, with patrol steering after that. Damage only adds hits
 * into accumulators; SpecificUpdate applies them once per frame, and Die reads the same totals to
 * choose a gib, a head shot or a plain death before they are cleared. Targets count as unset when
 * their y is -998 or lower, which is what the INVALIDPOINT checks rely on.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyFloatScript : EnemyScript
{
    //Constants
    protected const float pConstMeleeAttackRangeSQR = 3.0f;
    /// <summary>
    /// FixedUpdate resets its counter to this value after a sample and counts down only on steps
    /// whose ground ray hits. Sampling therefore happens once every 31 such steps.
    /// </summary>
    private const int SAMPLE_LIGHTMAP_FRAMES = 30;
    /// <summary>
    /// Cached in SpecificStart and used to scale the hover force in FixedUpdate.
    /// </summary>
    private float pGravityMagnitude;

    //Constants set in unity
    private static float WALKABLEANGLE = 60;
    /// <summary>
    /// Applied to every animation state in SpecificStart. The two death clips are then overridden
    /// with the death multiplier.
    /// </summary>
    protected static float ANIMSPEEDMULTIPLIER = 1.5f;
    protected static float DEATHANIMSPEEDMULTIPLIER = 2.0f;
    protected static float HITLENGTH = 0.1f;
    protected static float MINHITSOUNDLENGTH = 0.2f;

    //Member variables
    protected Transform pNeckBone;
    protected Transform pHeadBone;
    /// <summary>
    /// When true, FixedUpdate turns to face the player after the movement facing is set, so this
    /// facing wins.
    /// </summary>
    protected bool pOrientToPlayer = false;
    /// <summary>
    /// A distance of -1 marks that the last hover ray found no ground within pFloatDist * 2.
    /// </summary>
    protected RaycastHit pLastRayHit;
    /// <summary>
    /// Same mask plus the water layer. It is used only by the ground probes, so water can be hit
    /// and then rejected by collider name.
    /// </summary>
    private int pDefaultBuildingWaterLayerMask;
    private int pLightMapSampleFrames;

    //MoveToGameObject member variables
    private GameObject pMoveToGO;
    /// <summary>
    /// Sideways offset chosen once in MoveToGameObject and added to the followed object's position
    /// on every step.
    /// </summary>
    private Vector3 pMoveOffsetXZ = Vector3.zero;
    public float pCurMoveSpeed = 2.0f;
    /// <summary>
    /// Estimated from commanded speed, not measured displacement. CanMoveForward resets it, and
    /// FixedUpdate re-checks the path once it reaches 1.8.
    /// </summary>
    private float pMovedDistSinceMoveCheck = 0;
    protected LevelScript.GroundType pGroundType;

    //MoveToPoint member variables
    private Vector3 pMoveToPoint = EnemyScript.INVALIDPOINT;

    //Evasive action member variables
    protected Vector3 pEvasivePosition;
    /// <summary>
    /// Seconds spent on the current evasion. The evasion is abandoned after 1.5.
    /// </summary>
    protected float pEvasionTime;

    //Death member variabkes
    protected float pTimer;
    private bool pSpawnedDeathBlood = false;

    //Patrol member variabkes
    protected bool pPatrolling = false;
    /// <summary>
    /// Index into pPatrolPoints. PickNewPatrolPoint keeps it in 0..3, so patrol needs all four
    /// points.
    /// </summary>
    protected int pPatrolIndex;
    protected Vector3 pPatrolCenter = Vector3.zero;
    protected List<Vector3> pPatrolPoints;

    //Stuck member variables
    private float pStuckTime = 0;
    private Vector3 pLastStuckPos = Vector3.zero;

    //Animation member variables
    protected GameObject pAnimMesh;
    protected Material pInLightMaterial;
    protected Material pInShadowMaterial;
    /// <summary>
    /// Written by the lightmap sample in FixedUpdate and turned into a material swap in
    /// SpecificUpdate.
    /// </summary>
    private bool pInShadow;

    //Shadow member variabels
    protected GameObject pShadowPlane;

    //Damage member variabkes
    protected float pAccumulatedDamage = 0;
    protected float pAccumulatedHeadDamage = 0;
    protected Vector3 pLastDamageDirection = Vector3.zero;
    protected float pHitTime = 0;
    protected bool pHitSignal = false;
    protected int pNextHitAnim;

    //Audio member variables
    protected float pPlayerLastHitSound;
    
	//Specific float functions
	protected virtual void SpecificFloatStart() {}
	protected virtual void SpecificFloatUpdate() {}
    /// <summary>
    /// Called from FixedUpdate after the move target and velocity have already been cleared.
    /// </summary>
    protected virtual void SpecificFloatPathBlocked() { Debug.LogWarning("There is no specific path blocked function for this enemy."); }
	protected virtual void SpecificFloatEvasionComplete() { Debug.LogWarning("There is no specific evasion complete function for this enemy."); }
    /// <summary>
    /// Called on every physics step while within reach of the target, because reaching it does not
    /// clear the target.
    /// </summary>
    protected virtual void SpecificFloatTargetReached() { Debug.LogWarning("There is no specific target reached complete function for this enemy."); }
	/// <summary>
	/// Called once from Die, with the second argument false on a head shot.
	/// </summary>
	protected virtual void SpecificFloatDie(bool aGibbed, bool aDeathSound) { Debug.LogWarning("There is no specific die for this enemy."); }

	protected override void SpecificStart()
	{
        // The whole body, including the mesh and shadow parented below, scales uniformly by
        // pScale.
        transform.localScale = new Vector3(pScale, pScale, pScale);
        pGravityMagnitude = Physics.gravity.magnitude;
        // Shift binds tighter than OR, so this adds the water layer bit to the existing mask.
        pDefaultBuildingWaterLayerMask = pDefaultBuildingLayerMask | 1 << GameData.waterLayer;
        pEvasivePosition = EnemyScript.INVALIDPOINT;
        // Physics never rotates the body. Only the code sets its yaw.
        rigidbody.freezeRotation = true;

        //Load animated mesh
        pAnimMesh = Loader.LoadGameObject(pEnemyType, pProps["Model"].s + "_Prefab");
        // The prefab's own y offset is kept as a local offset once the mesh is parented.
        float y = pAnimMesh.transform.position.y;
        pAnimMesh.transform.parent = transform;
        pAnimMesh.transform.localPosition = new Vector3(0, y, 0);
        // The mesh faces backward relative to the body. Die restores this same rotation.
        pAnimMesh.transform.localRotation = Quaternion.Euler(0, 180, 0);
        pAnimMesh.transform.localScale = Vector3.one;
        pAnimMesh.animation.wrapMode = WrapMode.Loop;
        pAnimMesh.animation.Play("Idle");
        pNeckBone = GenericFunctionsScript.Search(pAnimMesh.transform, pEnemyType + "Bip Neck");
        // The head is found under the neck. LateUpdate scales it to zero on a head shot.
        pHeadBone = GenericFunctionsScript.Search(pNeckBone, pEnemyType + "Bip Head");

        foreach (AnimationState state in pAnimMesh.animation)
        {
            state.speed = ANIMSPEEDMULTIPLIER;
        }
        // Either death clip may be absent, so each is checked before its speed is changed.
        if (pAnimMesh.animation["DieFront"] != null)
            pAnimMesh.animation["DieFront"].speed = DEATHANIMSPEEDMULTIPLIER;
        if (pAnimMesh.animation["DieBack"] != null)
            pAnimMesh.animation["DieBack"].speed = DEATHANIMSPEEDMULTIPLIER;

        //Load shadow plane.
        pShadowPlane = Loader.LoadGameObject("Shared", "Characters/EnemyShadow_Prefab");
        pShadowPlane.transform.position = pAnimMesh.transform.position + new Vector3(0, 0.05f, 0);
        // The shadow's local scale is saved before parenting and then restored, so the body's
        // scale applies on top of it.
        Vector3 scale = pShadowPlane.transform.localScale;
        pShadowPlane.transform.parent = transform;
        pShadowPlane.transform.localScale = scale;
        
        //Load materials
        string materialName = pEnemyType;
        // A material name of "None" means the enemy type alone forms the base name. Either way
        // "_Material" and "InShadow_Material" are appended.
        if (pMaterialName != "None")
            materialName += pMaterialName;
        pInLightMaterial = Loader.LoadMaterial(pEnemyType, materialName + "_Material");
        pInShadowMaterial = Loader.LoadMaterial(pEnemyType, materialName + "InShadow_Material");
        pAnimMesh.renderer.material = pInLightMaterial;

        pLastRayHit = new RaycastHit();
        // A distance of -1 marks no ground hit yet.
        pLastRayHit.distance = -1;

        //Random patrol
        if (pInitialMoveToPoint.y <= -998 && pPatrol)
        {
            pPatrolCenter = transform.position;
            pPatrolPoints = new List<Vector3>();
            RaycastHit patrolHit;
            int mask = 1 << GameData.defaultLayer | 1 << GameData.buildingsLayer;
            // Candidate points lie 2 units north, south, west and east. Each is kept only if a ray
            // cast from 1 unit above it finds default or building ground within 3 units.
            Vector3 patrolPoint = pPatrolCenter + Vector3.forward * 2;
            Debug.DrawLine(patrolPoint + Vector3.up, patrolPoint + Vector3.down * 2, Color.red, 1);
            if (Physics.Raycast(patrolPoint + Vector3.up, Vector3.down, out patrolHit, 3, mask))
            {
                pPatrolPoints.Add(patrolPoint);
            }
            patrolPoint = pPatrolCenter + Vector3.back * 2;
            if (Physics.Raycast(patrolPoint + Vector3.up, Vector3.down, out patrolHit, 3, mask))
            {
                pPatrolPoints.Add(patrolPoint);
            }
            patrolPoint = pPatrolCenter + Vector3.left * 2;
            if (Physics.Raycast(patrolPoint + Vector3.up, Vector3.down, out patrolHit, 3, mask))
            {
                pPatrolPoints.Add(patrolPoint);
            }
            patrolPoint = pPatrolCenter + Vector3.right * 2;
            if (Physics.Raycast(patrolPoint + Vector3.up, Vector3.down, out patrolHit, 3, mask))
            {
                pPatrolPoints.Add(patrolPoint);
            }
            // Patrol starts only when all four points exist, because the index wraps modulo 4.
            if (pPatrolPoints.Count == 4)
            {
                pPatrolling = true;
                PickNewPatrolPoint();
            }
        }

        // The subclass start runs last, after all shared state is ready.
        SpecificFloatStart();
	}
	protected override void SpecificUpdate()
	{
        if (!pDead)
        {
            //Check in light or shadow and update material.
            if (pInShadow)
                pAnimMesh.renderer.material = pInShadowMaterial;
            else
                pAnimMesh.renderer.material = pInLightMaterial;

            //Apply damage
            if (pAccumulatedDamage > 0)
            {
                pHealth -= pAccumulatedDamage;
                if (pHealth <= 0)
                {
                    Die(true);
                }
                else
                {
                    // A hit that does not kill raises the notice range to 1000 (squared
                    // 1,000,000), so the enemy reacts from almost anywhere.
                    pNoticeRange = 1000.0f;
                    pNoticeRangeSQR = pNoticeRange * pNoticeRange;
                    // This is true only for frames in which damage landed without killing.
                    pHitSignal = true;
                }
            }
            else
            {
                pHitSignal = false;
            }

            // A body that falls far below the level dies with score applied.
            if (transform.position.y < -50.0f)
            {
                Debug.LogWarning("Enemy killed due to being below y-position -50");
                Die(true);
            }
        }
        // The subclass update runs even when dead, and before the accumulators are cleared, so it
        // can still read this frame's damage.
        SpecificFloatUpdate();

        pAccumulatedDamage = 0;
        pAccumulatedHeadDamage = 0;
	}

    /// <summary>
    /// Runs after the frame's animation, so the zero head scale overrides the animated pose every
    /// frame. It is skipped on a full gib because Gib destroys the mesh that holds the bone.
    /// </summary>
    private void LateUpdate()
    {
        if (!pGibbed && pHeadShot)
            pHeadBone.localScale = Vector3.zero;
    }

    //Sink into the ground and remove the body after death
    protected void UpdateDeath()
    {
        if (pTimer > 0)
        {
            pTimer -= Time.deltaTime;
        }
        if (pTimer <= 2.0f)
        {
            transform.position -= new Vector3(0, Time.deltaTime, 0);
            if (pTimer <= 0)
            {
                Destroy(gameObject);
            }
        }
        else if (!pSpawnedDeathBlood && pTimer < 4.0f)
        {
            pSpawnedDeathBlood = true;
            PlaceBloodPoolDecal(GenericFunctionsScript.Search(pAnimMesh.transform, pEnemyType + "Bip Neck").position);
        }
    }
   
    //Return true if can move forward to enemy
    protected bool CanMoveForward(Vector3 aPosition)
    {
        // Resetting here makes FixedUpdate's next periodic path check come 1.8 units of travel
        // later.
        pMovedDistSinceMoveCheck = 0;

        //Check if blocked with raycast
        RaycastHit rayHit;
        Vector3 from = aPosition - transform.position;
        // Height difference is dropped so the probe runs level.
        from.y = 0;
        from.Normalize();
        if (Physics.Raycast(transform.position + pRayCastHeightOffset, from, out rayHit, 2, pDefaultBuildingLayerMask))
        {
            //End move
            return false;
        }
        
        //Check if walkable with ground
        Vector3 rayCastPoint = transform.position + pRayCastHeightOffset + from * 2;
        if (Physics.Raycast(rayCastPoint, Vector3.down, out rayHit, 3, pDefaultBuildingWaterLayerMask))
        {
            if (Vector3.Angle(Vector3.up, rayHit.normal) < WALKABLEANGLE)
            {
                if (rayHit.collider.name.Contains("Water"))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        return false;
    }

    //Return true if can do evasive action
    protected bool DoEvasiveAction(Vector3 aForwardXZ)
    {
        pCurMoveSpeed = pMoveSpeed;
        RaycastHit rayHit;
        Vector3 right = Vector3.Cross(aForwardXZ, Vector3.up);
        Vector3 left = -right;

        List<Vector3> options = new List<Vector3>();
        options.Add(right);
        options.Add(left);
        // The loop runs backward so RemoveAt does not skip the next entry.
        for (int i = options.Count - 1; i >= 0; i--)
        {
            bool move = true;
            Vector3 from = options[i];

            //Check if blocked with raycast
            if (Physics.Raycast(transform.position + pRayCastHeightOffset, from, out rayHit, 2, pDefaultBuildingLayerMask))
            {
                move = false;
            }
            else
            {
                //Check if walkable with ground
                Vector3 rayCastPoint = transform.position + pRayCastHeightOffset + from * 2;
                if (Physics.Raycast(rayCastPoint, Vector3.down, out rayHit, 3, pDefaultBuildingWaterLayerMask))
                {
                    if (Vector3.Angle(Vector3.up, rayHit.normal) < WALKABLEANGLE)
                    {
                        if (rayHit.collider.name.Contains("Water"))
                        {
                            move = false;
                        }
                    }
                    else
                    {
                        move = false;
                    }
                }
                else
                {
                    move = false;
                }
            }

            if (!move)
            {
                options.RemoveAt(i);
            }
        }

        if (options.Count == 0)
        {
            return false;
        }
        pEvasivePosition = transform.position + options[UnityEngine.Random.Range(0, options.Count)];

        pEvasionTime = 0;
        // Unfreezes horizontal motion that StopMovement may have frozen.
        rigidbody.constraints &= ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
        return true;
    }

    //Return false if can't move to GameObject
    protected bool MoveToGameObject(GameObject aGameObject, float aMoveSpeed)
    {
        pStuckTime = 0;
        Vector3 toPos = aGameObject.transform.position;

        if (CanMoveForward(toPos))
        {
            rigidbody.constraints &= ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);

            pMoveToGO = aGameObject;
            Vector3 toBase = aGameObject.transform.position - transform.position;
            toBase.y = 0;
            // The sideways spread grows with squared distance, capped at 100 and divided by 50.
            // For example, a target 5 units away gives 25 / 50 = 0.5, so the offset is a random 0
            // to 0.5 units to either side. Beyond 10 units it is at most 2.
            float offsetMagnitude = toBase.sqrMagnitude;
            if (offsetMagnitude > 100.0f) offsetMagnitude = 100.0f;
            offsetMagnitude /= 50.0f; //How close we want to the gameobject * this value
            toBase.Normalize();
            // This is the horizontal direction rotated 90 degrees, so the offset is perpendicular
            // to the approach.
            pMoveOffsetXZ = new Vector3(toBase.z, 0, -toBase.x);
            pMoveOffsetXZ *= UnityEngine.Random.Range(-offsetMagnitude, offsetMagnitude);
            pMoveToPoint = EnemyScript.INVALIDPOINT;
            pCurMoveSpeed = aMoveSpeed;
            return true;
        }
        else
        {
            return false;
        }
    }

    //Move towards a point
    protected void MoveToPoint(Vector3 aMoveToPoint, float aMoveSpeed)
    {
        rigidbody.constraints &= ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
        
        pStuckTime = 0;
        pMoveToGO = null;
        pMoveToPoint = aMoveToPoint;
        pCurMoveSpeed = aMoveSpeed;
    }

    //Stop moving
    protected void StopMovement()
    {
        // Vertical velocity is kept so the hover force keeps working while horizontal position is
        // frozen.
        rigidbody.velocity = new Vector3(0, rigidbody.velocity.y, 0);
        rigidbody.constraints |= RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        
        pMoveToGO = null;
        pMoveToPoint = EnemyScript.INVALIDPOINT;
        pStuckTime = 0;
    }

    //Random patrol
    protected void PickNewPatrolPoint()
    {
        // Adding 1 to 3 (the integer Range excludes 4) and wrapping modulo 4 always picks a
        // different index. For example, index 2 plus 3 gives 5 % 4 = 1.
        pPatrolIndex = (pPatrolIndex + UnityEngine.Random.Range(1, 4)) % 4;
    }

    private void FixedUpdate()
    {
		//Perform ground check and float
		RaycastHit rayHit;
        // Die sets health to -1 and destroys the rigidbody, so nothing here runs after death.
        if (pHealth <= 0) return;
        Vector3 rayTo = transform.position + new Vector3(0, 0.2f, 0); //Make sure we are not inside the ground

		// The ray starts 0.2 units up, so the measured distance includes that lift.
		if (Physics.Raycast(rayTo, Vector3.down, out rayHit, pFloatDist * 2, pDefaultBuildingLayerMask))
		{
			pLastRayHit = rayHit;
			float dist = pFloatDist - rayHit.distance;
			// This is a spring on the height error plus damping on vertical speed. With pFloatDist
			// 1, a hit at 1.2 and no vertical speed, dist becomes -2 and the force is zero. If the
			// body is falling at 2 per second, dist becomes -1 and the force is one gravity's
			// worth upward.
			dist = dist * 10 + 0.5f * -rigidbody.velocity.y;
			Vector3 force = Vector3.up * ((2 + dist) * pGravityMagnitude * rigidbody.mass);
			rigidbody.AddForce(force);

            if (pLightMapSampleFrames == 0)
            {
                pLightMapSampleFrames = SAMPLE_LIGHTMAP_FRAMES;
                if (rayHit.collider.gameObject.layer == GameData.defaultLayer)
                {
                    // The first UV picks the ground type, and the second UV indexes the lightmap.
                    // A red channel of 0.75 or less counts as shadow. Ground type updates only on
                    // the default layer.
                    pGroundType = LevelScript.GroundTypeUV(rayHit.textureCoord.x);
                    int x = (int)(rayHit.textureCoord2.x * LevelScript.lightMapGroundTexture.width);
                    int y = (int)(rayHit.textureCoord2.y * LevelScript.lightMapGroundTexture.height);
                    pInShadow = LevelScript.lightMapGroundTexture.GetPixel(x, y).r <= 0.75f;
                }
                else if (rayHit.collider.gameObject.layer == GameData.buildingsLayer)
                {
                    int x = (int)(rayHit.textureCoord2.x * LevelScript.lightMapBuildingTexture.width);
                    int y = (int)(rayHit.textureCoord2.y * LevelScript.lightMapBuildingTexture.height);
                    pInShadow = LevelScript.lightMapBuildingTexture.GetPixel(x, y).r <= 0.75f;
                }
            }
            else
            {
                pLightMapSampleFrames--;
            }
            // The shadow plane's forward axis is aligned with the ground normal.
            pShadowPlane.transform.rotation = Quaternion.LookRotation(rayHit.normal);
		}
        else
        {
            pLastRayHit.distance = -1;
        }

        if (pEvasivePosition.y > -998)
        {
            Vector3 toPos = pEvasivePosition - transform.position;
            toPos.y = 0;

            // Evasion ends once within about 0.32 units (square root of 0.1) or after 1.5 seconds,
            // whichever comes first.
            if (toPos.sqrMagnitude >= 0.1f && pEvasionTime <= 1.5f)
            {
                // Moves 10% of the way toward the desired velocity each step. The vertical
                // component is kept for the hover force.
                Vector3 toVel = Vector3.Lerp(rigidbody.velocity, toPos.normalized * pCurMoveSpeed, 0.1f);
                toVel.y = rigidbody.velocity.y;
                rigidbody.velocity = toVel;
                pEvasionTime += Time.fixedDeltaTime;
            }
            else
            {
                pEvasivePosition = EnemyScript.INVALIDPOINT;
                // The base visibility update runs before the subclass hook, so the hook sees fresh
                // visibility.
                UpdateCanSeePlayer();
                SpecificFloatEvasionComplete();
            }
        }
        else if (pMoveToGO != null || pMoveToPoint.y > -998)
        {
            Vector3 toPos = pMoveToGO != null ? pMoveToGO.transform.position + pMoveOffsetXZ : pMoveToPoint;
            Vector3 toBase = toPos - transform.position;
            toBase.y = 0;
            // Within about 0.32 units the target counts as reached, and the hook fires instead of
            // steering.
            if (toBase.sqrMagnitude >= 0.1f)
            {
                Vector3 toVel = Vector3.Lerp(rigidbody.velocity, toBase.normalized * pCurMoveSpeed, 0.1f);
                toVel.y = rigidbody.velocity.y;
                rigidbody.velocity = toVel;

                //Check path blocked
                pMovedDistSinceMoveCheck += pCurMoveSpeed * Time.fixedDeltaTime;
                if (pMovedDistSinceMoveCheck >= 1.8f)
                {
                    if (!CanMoveForward(toPos))
                    {
                        pMoveToGO = null;
                        pMoveToPoint = EnemyScript.INVALIDPOINT;
                        // Vertical velocity is zeroed too, leaving only the hover force to restore
                        // height.
                        rigidbody.velocity = Vector3.zero;
                        SpecificFloatPathBlocked();
                    }
                }
            }
            else
            {
                SpecificFloatTargetReached();
            }

            //Check if enemy is stuck
            if ((pLastStuckPos - transform.position).sqrMagnitude < 0.0005)
            {
                pStuckTime += Time.fixedDeltaTime;
                if (pStuckTime >= 1.0f)
                {
                    rigidbody.velocity = Vector3.zero;
                    Unstuck();
                    pStuckTime = 0;
                }
            }
            pLastStuckPos = transform.position;

            // Yaw is the unsigned angle from world forward, made negative when the target lies
            // toward negative x. For example, toBase (-1, 0, 1) gives -45 degrees.
            float angle = Vector3.Angle(Vector3.forward, toBase);
            if (toBase.x < 0)
            {
                angle = -angle;
            }
            transform.rotation = Quaternion.Euler(0, angle, 0);
        }
        if (pOrientToPlayer)
        {
            Vector3 toPos = pPlayerGO.transform.position - transform.position;
            toPos.y = 0;
            float angle = Vector3.Angle(Vector3.forward, toPos);
            if (toPos.x < 0)
            {
                angle = -angle;
            }
            transform.rotation = Quaternion.Euler(0, angle, 0);
        }
        // Patrol sets velocity directly, without the lerp, and turns at most 5 degrees per step
        // toward the point. The point counts as reached within about 0.71 units (square root of
        // 0.5), and then a new one is picked.
        if (pPatrolling)
        {
            Vector3 toPos = pPatrolPoints[pPatrolIndex];
            Vector3 toBase = toPos - transform.position;
            toBase.y = 0;
            if (toBase.sqrMagnitude > 0.5f)
            {
                rigidbody.velocity = transform.forward * pMoveSpeed;
                if (Vector3.Angle(toBase, transform.forward) > 5)
                {
                    if (Vector3.Dot(toBase, transform.right) > 0)
                    {
                        transform.rotation = transform.rotation * Quaternion.Euler(0, 5, 0);
                    }
                    else
                    {
                        transform.rotation = transform.rotation * Quaternion.Euler(0, -5, 0);
                    }
                }
            }
            else
            {
                PickNewPatrolPoint();
            }
        }
    }

    /// <summary>
    /// Only accumulates. The finishing checks compare health against the sum that already includes
    /// this hit.
    /// </summary>
    protected void Damage(DamageInfo aDamageInfo)
	{
        pAccumulatedDamage += aDamageInfo.damage;
        pLastDamageDirection = aDamageInfo.direction;
        if (aDamageInfo.colliderName.Contains("Head"))
        {
            pAccumulatedHeadDamage += aDamageInfo.damage;
            // A killing submachine gun head hit adds 1000 head damage. Die gibs when total minus
            // head damage exceeds 10, so this pushes the result toward a head shot.
            if (aDamageInfo.type == "SubMachineGun" && pHealth - pAccumulatedDamage <= 0)
            {
                pAccumulatedHeadDamage += 1000;
            }
        }

        //Very close SMG bullet to kill
        if (aDamageInfo.type == "SubMachineGun")
        {
            // A killing submachine gun hit within 7 units (squared 49) adds 100 to total damage
            // only. A body hit then gives total minus head above 10, which produces a full gib. A
            // head hit also gets the 1000 head bonus, which still yields a head shot: (d + 100) -
            // (d + 1000) = -900.
            if ((transform.position - pPlayerGO.transform.position).sqrMagnitude < 49 && pHealth - pAccumulatedDamage <= 0)
            {
                pAccumulatedDamage += 100;
            }
        }
	}

    //Unstuck algorithm, makes enemy rotate past 90 degrees and re roll for movePoint
    private void Unstuck()
    {
        Vector3 from = transform.forward;
        from.y = 0;
        Quaternion rightRot = Quaternion.LookRotation(transform.forward) * Quaternion.Euler(0, -45, 0);
        Vector3 right = rightRot * Vector3.forward;
        Quaternion leftRot = Quaternion.LookRotation(transform.forward) * Quaternion.Euler(0, 45, 0);
        Vector3 left = leftRot * Vector3.forward;

        RaycastHit rayHit;
        bool rightHit = false;
        if (Physics.Raycast(transform.position + pRayCastHeightOffset - from, right, out rayHit, 3, pDefaultBuildingLayerMask))
        {
            rightHit = true;
        }
        RaycastHit rayHit2;
        bool leftHit = false;
        if (Physics.Raycast(transform.position + pRayCastHeightOffset - from, left, out rayHit2, 3, pDefaultBuildingLayerMask))
        {
            leftHit = true;
        }

        bool moveRight;
        if (rightHit && leftHit)
        {
            moveRight = rayHit.distance > rayHit2.distance;
        }
        else if (rightHit)
        {
            moveRight = false;
        }
        else if (leftHit)
        {
            moveRight = true;
        }
        else
        {
            moveRight = UnityEngine.Random.value < 0.5f; //50% chans heller
        }
        if (moveRight)
        {
            MoveToPoint(transform.position + right * 2 - from * 4, pCurMoveSpeed);
        }
        else
        {
            MoveToPoint(transform.position + left * 2 - from * 4, pCurMoveSpeed);
        }
    }

    //Death functions
    protected void Die(bool anApplyScore)
    {
        if (!pDead)
        {
            AudioSource[] sources = gameObject.GetComponents<AudioSource>();
            foreach (AudioSource source in sources)
            {
                Destroy(source);
            }

            pHealth = -1;
            pDead = true;

            Scripts.interfaceScript.DestroyMapIcon(this.gameObject);
            Destroy(rigidbody);
            Collider[] cols = gameObject.GetComponentsInChildren<Collider>();
            foreach (Collider col in cols)
            {
                Destroy(col);
            }

            pAnimMesh.transform.localRotation = Quaternion.Euler(0, 180, 0);
            pTimer = 5.0f;

            // Non-head damage above 10 in this frame gives a full gib. Otherwise head damage above
            // 10 gives a head shot. A lighter kill leaves the body whole for UpdateDeath to sink.
            if (pAccumulatedDamage - pAccumulatedHeadDamage > 10f) //Gib
            {
                pGibbed = true;
                // Marked as spawned so UpdateDeath does not place a second blood pool.
                pSpawnedDeathBlood = true;
                PlaceBloodPoolDecal(GenericFunctionsScript.Search(pAnimMesh.transform, pEnemyType + "Bip Neck").position);
                Gib(false);
                // The integer Range(1, 3) yields 1 or 2.
                Scripts.audioManager.PlaySFX("Misc/Gib" + UnityEngine.Random.Range(1, 3), gameObject);
            }
            else if (pAccumulatedHeadDamage > 10f) //Head shot
            {
                pHeadShot = true;

                //Spawn blood
                GameObject blood = Loader.LoadGameObject("Shared", "Effects/BloodHeadShot1");
                blood.transform.parent = pNeckBone;
                blood.transform.localPosition = Vector3.zero;
                blood.transform.localRotation = Quaternion.Euler(0, -90, 0);
                Destroy(blood, blood.particleSystem.duration);
               
                Gib(true);
                Scripts.audioManager.PlaySFX("Misc/Gib" + UnityEngine.Random.Range(1, 3), gameObject);
            }
              
            // The head shot flag is passed with the score.
            if (anApplyScore)
            {
                Scripts.levelScript.EnemyKilled(pScore, pHeadShot);
            }
            else
            {
                Scripts.levelScript.EnemyKilledNoScore();
            }

            SpecificFloatDie(pGibbed, !pHeadShot);

            //Taunt
            if (!pHeadShot)
            {
                bool canSay = true;
                // No taunt plays while any of PlayerTaunt1 to PlayerTaunt7 is found as a current
                // sound.
                for (int i = 1; i < 8; i++)
                {
                    if (Scripts.audioManager.GetSound("PlayerTaunt" + i + "") != null)
                    {
                        canSay = false;
                        break;
                    }
                }

                // Range(0, 101) yields 0 to 100, so a TauntChance of 30 passes for 31 of 101
                // values. Only scored kills outside cutscenes can taunt.
                if (canSay && !GameData.InCutScene && UnityEngine.Random.Range(0, 101) <= Data.Shared["Misc"].d["TauntChance"].f && anApplyScore)
                {
                    Scripts.audioManager.PlaySFX("Player/PlayerTaunt" + UnityEngine.Random.Range(1, 8) + "");
                }
            }
        }
    }

    /// <summary>
    /// Casts down up to 6 units and places the decal 0.04 units off the surface along its normal.
    /// It is removed after 4 seconds. No hit means no decal.
    /// </summary>
    private void PlaceBloodPoolDecal(Vector3 aPosition)
    {
        RaycastHit rayHit;
        if (Physics.Raycast(aPosition, Vector3.down, out rayHit, 6, pDefaultBuildingLayerMask))
        {
            GameObject decal = Loader.LoadGameObject("Shared", "Effects/BloodDecal" + UnityEngine.Random.Range(1, 3));
            decal.transform.position = rayHit.point + rayHit.normal * 0.04f;
            decal.transform.rotation = Quaternion.LookRotation(rayHit.normal);
            decal.transform.parent = LevelScript.effectGroup.transform;
            decal.AddComponent<ScalerScript>().Initialize(1.25f, 1.0f);
            Destroy(decal, 4);
        }
    }

    /// <summary>
    /// Spawns the gib prefab at the mesh pose. A head-only gib keeps only pieces whose names
    /// contain "Head", and a full gib also destroys the mesh and shadow. If the prefab is missing,
    /// only that destruction step runs.
    /// </summary>
    protected void Gib(bool aHeadOnly)
    {
        GameObject gibs = Loader.LoadGameObject(pEnemyType, pEnemyType + "Gibs_Prefab");
        if (gibs != null)
        {
            gibs.transform.position = pAnimMesh.transform.position;
            gibs.transform.rotation = pAnimMesh.transform.rotation * Quaternion.Euler(-90, 180, 0);
            gibs.transform.localScale = new Vector3(pScale, pScale, pScale);
            foreach (Transform child in gibs.transform)
            {
                if (aHeadOnly && !child.name.Contains("Head"))
                {
                    Destroy(child.gameObject);
                }
                else
                {
                    // Pieces take the mesh's current material, so they match its light or shadow
                    // look.
                    child.renderer.sharedMaterial = pAnimMesh.renderer.material;
                    child.gameObject.layer = GameData.gibsLayer;
                    // Velocity combines 12 along the last damage direction, 6 times the piece's
                    // offset from the center, 2 up and up to 2 at random. For example, a piece 0.5
                    // units out gets 3 extra outward.
                    child.rigidbody.velocity = pLastDamageDirection * 12 + (child.position - gibs.transform.position) * 6 + Vector3.up * 2 + UnityEngine.Random.onUnitSphere * 2;
                    child.rigidbody.angularVelocity = UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(5.0f, 15.0f);
                    child.rigidbody.angularDrag = 0.7f;
                    child.rigidbody.drag = 0.7f;
                    child.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                    child.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");
                    // The collider goes 2 to 2.5 seconds after spawning, and the whole gib object
                    // is destroyed at 3 seconds.
                    Destroy(child.collider, 2.0f + UnityEngine.Random.Range(0.0f, 0.5f));

                    GameObject blood = Loader.LoadGameObject("Shared", "Effects/BloodGib1");
                    blood.transform.parent = child;
                    blood.transform.localPosition = Vector3.zero;
                    Destroy(blood, blood.particleSystem.duration);
                    
                    if (aHeadOnly && child.name == pEnemyType + "HeadGib1")
                    {
                        GameObject headBlood = Loader.LoadGameObject("Shared", "Effects/BloodHeadHit1");
                        headBlood.transform.parent = child;
                        headBlood.transform.rotation = Quaternion.LookRotation(pLastDamageDirection);
                        headBlood.transform.localPosition = Vector3.zero;
                    }
                }
            }

            Destroy(gibs, 3);
        }

        if (!aHeadOnly)
        {
            Destroy(pAnimMesh);
            Destroy(pShadowPlane);
        }
    }
}
