/*
 * Drives a flying ranged enemy through a per-frame state machine. SpecificFloatUpdate switches on
 * pState, while ReEvaluateState, CannotSeePlayerOrPlayerDead, SpecificFloatPathBlocked and
 * SpecificFloatEvasionComplete pick the next state from visibility, squared distance to the player
 * and the fire cooldown. Firing happens in two steps: PrepareFireArrow starts the animation, the
 * timer and the cooldown, and the IDLEANDFIRE branch later calls ActualFireArrow when the timer
 * passes the release point. Hits send every non-dying state into HIT through ToHitState, and
 * SpecificFloatDie hands off to DYING.
 */
using UnityEngine;

public class CherubScript : EnemyFloatScript {
    public enum STATE { IDLE, INITMOVE, FLYTOPLAYER, IDLEANDFIRE, EVADE, HIT, DYING, DEAD };
    public STATE pState = STATE.IDLE;

    /// <summary>
    /// Counts down each frame while non-negative; any negative value means a new shot may start.
    /// </summary>
    float pFireCooldown;
    /// <summary>
    /// Remaining time of the current firing sequence; negative when none is running.
    /// </summary>
    float pFireAnimTimer;

    /// <summary>
    /// Full length of one firing sequence in seconds, recomputed from the Fire clip in
    /// SpecificFloatStart.
    /// </summary>
    float pConstFireAnim = 1.0f;
    /// <summary>
    /// Holds the delay before release until SpecificFloatStart turns it into the timer value at
    /// which the arrow leaves.
    /// </summary>
    float pFireAnimTime = 0.7f;

    /// <summary>
    /// Spawn point and aim origin for arrows, found by bone path in SpecificFloatStart.
    /// </summary>
    Transform pRightHand;

	/// <summary>
	/// Loads this enemy's properties by name from shared enemy data. A walk target with squared
	/// length up to 0.1 is ignored, so a zero vector leaves pInitialMoveToPoint as it was.
	/// </summary>
	public override void Init(string anEnemy, Vector3 aWalkToPos)
	{
        pEnemyType = "Cherub";
        pProps = Data.Shared["Enemies"].d[anEnemy].d;
        if( aWalkToPos.sqrMagnitude > .1f ) {
            pInitialMoveToPoint = aWalkToPos;
        }
    }

    protected override void SpecificFloatStart() {
        // Death and hit clips hold their last frame instead of looping or snapping back.
        pAnimMesh.animation["DieFront"].wrapMode = WrapMode.ClampForever;
        pAnimMesh.animation["DieBack"].wrapMode = WrapMode.ClampForever;
        pAnimMesh.animation["DieHeadShot"].wrapMode = WrapMode.ClampForever;

        for (int i = 1; i <= 3; i++) {
            pAnimMesh.animation["Hit" + i].wrapMode = WrapMode.ClampForever;
        }
        
        // By precedence, .75 times ANIMSPEEDMULTIPLIER is subtracted from the clip length; a 2 s
        // clip with a multiplier of 1 gives 1.25.
        pConstFireAnim = pAnimMesh.animation["Fire"].length - .75f * EnemyFloatScript.ANIMSPEEDMULTIPLIER;
        // Turns the 0.7 s delay into a countdown threshold: 1.25 - 0.7 = 0.55, so the arrow leaves
        // 0.7 s after the sequence starts. This relies on the field still holding 0.7, so it must
        // run once per instance.
        pFireAnimTime = pConstFireAnim - pFireAnimTime;

        // Find returns null if the rig lacks this exact path, and ActualFireArrow then has no hand
        // to read.
        pRightHand = pAnimMesh.transform.Find( "CherubRoot/CherubBip/CherubBip Pelvis/CherubBip Spine/CherubBip Neck/CherubBip R Clavicle/CherubBip R UpperArm/CherubBip R Forearm/CherubBip R Hand" );

        // Only a y above -998 is treated as a real initial target.
        if( pInitialMoveToPoint.y > -998f ) {
            MoveToPoint( pInitialMoveToPoint, pMoveSpeed );
            pAnimMesh.animation.Play("Fly");
            pState = STATE.INITMOVE;
        }
        else {
            if( !pPatrolling )
                pAnimMesh.animation.Play( "Idle" );
            else
                pAnimMesh.animation.Play("Fly");
        }
    }

    /// <summary>
    /// Chooses a state from scratch. aSetState is false only for first detection from IDLE, which
    /// is when a detection line (variant 1 to 3) is spoken. When it is true and the player is lost,
    /// control falls to CannotSeePlayerOrPlayerDead; from IDLE the cherub just stays idle.
    /// </summary>
    void ReEvaluateState( bool aSetState ) {
        if( pHitSignal ) {
            ToHitState();
            return;
        }

        if( pCanSeePlayer && !pIsPlayerDead ) {
            if( pDistToPlayerSQR <= pRangedRangeSQR ) {
                // Inside melee range it hovers without starting a shot; IDLEANDFIRE starts one
                // once the cooldown runs out.
                if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
                    if( !aSetState ) {
                        Scripts.levelScript.EnemyTalk( "Cherub", "CherubDetection" + ( Random.Range( 1, 4 ) ), gameObject );
                    }

                    StopMovement();
                    pAnimMesh.animation.CrossFade( "Idle", .2f );
                    pOrientToPlayer = true;
                    pState = STATE.IDLEANDFIRE;
                }
                else if( pFireCooldown < 0 ) {
                    if( !aSetState ) {
                        Scripts.levelScript.EnemyTalk( "Cherub", "CherubDetection" + ( Random.Range( 1, 4 ) ), gameObject );
                    }

                    StopMovement();
                    PrepareFireArrow();
                    pOrientToPlayer = true;
                    pState = STATE.IDLEANDFIRE;
                }
                else if( MoveToGameObject(pPlayerGO, pMoveSpeed) ) {
                    if( !aSetState ) {
                        Scripts.levelScript.EnemyTalk( "Cherub", "CherubDetection" + ( Random.Range( 1, 4 ) ), gameObject );
                    }

                    pAnimMesh.animation.CrossFade( "Fly", .2f );
                    pState = STATE.FLYTOPLAYER;
                }
                else SpecificFloatPathBlocked();
            }
            else if( MoveToGameObject(pPlayerGO, pMoveSpeed) ) {
                if( !aSetState ) {
                    Scripts.levelScript.EnemyTalk( "Cherub", "CherubDetection" + ( Random.Range( 1, 4 ) ), gameObject );
                }
                
                pAnimMesh.animation.CrossFade( "Fly", .2f );
                pState = STATE.FLYTOPLAYER;
            }
            else SpecificFloatPathBlocked();
        }
        else if( aSetState ) {
            CannotSeePlayerOrPlayerDead();
        }
    }

    protected override void SpecificFloatUpdate() {
        // Stops once negative, so the value stays just below zero until PrepareFireArrow reloads
        // it.
        if( pFireCooldown >= 0 )
            pFireCooldown -= Time.deltaTime;

        if( pLastRayHit.distance >= 0f && pShadowPlane != null ) {
            // Lifts the shadow 0.025 along the surface normal so it sits just off the ground under
            // the last ray hit.
            pShadowPlane.transform.position = pLastRayHit.point + pLastRayHit.normal * .025f;
        }

        switch( pState ) {
            case STATE.IDLE:
                ReEvaluateState( false );
                if( pState != STATE.IDLE ) {
                    pPatrolling = false;
                }
                break;
            case STATE.FLYTOPLAYER:
                if( pHitSignal ) {
                    ToHitState();
                    break;
                }

                if( pCanSeePlayer && !pIsPlayerDead ) {
                    if( pDistToPlayerSQR <= pRangedRangeSQR ) {
                        // Reaching melee range, or ranged range with the cooldown ready, ends the
                        // approach; otherwise the current move keeps running.
                        if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
                            StopMovement();
                            pAnimMesh.animation.CrossFade( "Idle", .2f );
                            pOrientToPlayer = true;
                            pState = STATE.IDLEANDFIRE;
                        }
                        else if( pFireCooldown < 0 ) {
                            StopMovement();
                            PrepareFireArrow();
                            pOrientToPlayer = true;
                            pState = STATE.IDLEANDFIRE;
                        }
                    }
                }
                else CannotSeePlayerOrPlayerDead();
                break;
            case STATE.IDLEANDFIRE:
                if( pHitSignal ) {
                    ToHitState();
                    break;
                }

                //start a firing sequence
                if( pFireAnimTimer < 0f ) {
                    if( pCanSeePlayer && !pIsPlayerDead ) {
                        // The else after the inner chain belongs to this cooldown test, so a ready
                        // cooldown starts a new shot even inside melee range. While the cooldown
                        // runs, the cherub re-approaches a player beyond melee range and stays put
                        // inside it.
                        if( pFireCooldown >= 0 )
                            if( pDistToPlayerSQR > pRangedRangeSQR ) {
                                if( MoveToGameObject(pPlayerGO, pMoveSpeed) ) {
                                    pAnimMesh.animation.CrossFade( "Fly", .2f );
                                    pOrientToPlayer = false;
                                    pState = STATE.FLYTOPLAYER;
                                }
                                else SpecificFloatPathBlocked();
                                break;
                            }
                            else if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
                                break;
                            }
                            else if( MoveToGameObject(pPlayerGO, pMoveSpeed) ) {
                                pAnimMesh.animation.CrossFade( "Fly", .2f );
                                pOrientToPlayer = false;
                                pState = STATE.FLYTOPLAYER;
                            }
                            else SpecificFloatPathBlocked();
                        else
                            PrepareFireArrow();
                    }
                    else CannotSeePlayerOrPlayerDead();
                }

                //if there's a firing sequence doing it's thing
                if( pFireAnimTimer >= 0f ) {
                    // A sequence cut short by a hit keeps its remaining time and resumes the next
                    // time this state runs, unless PrepareFireArrow restarts it.
                    float oFireAnimTimer = pFireAnimTimer;

                    pFireAnimTimer -= Time.deltaTime;
                    // Fires only on the frame the timer crosses pFireAnimTime, so one sequence
                    // releases one arrow at any frame rate. For example, with a threshold of 0.55
                    // a step from 0.57 to 0.54 fires, and the next step from 0.54 does not.
                    if( pFireAnimTimer < pFireAnimTime && pFireAnimTime < oFireAnimTimer ) {
                        ActualFireArrow();
                    }
                    if( pFireAnimTimer < 0f ) {
                        pAnimMesh.animation.CrossFade( "Idle", .2f );
                    }
                }
                
                break;
            case STATE.INITMOVE:
            // These states only react to hits here; the running move or evasion is left to finish.
            case STATE.EVADE:
                if( pHitSignal ) {
                    ToHitState();
                    break;
                }
                break;
            case STATE.HIT:
                if( pHitSignal ) {// if we are hit during this time re-hit again
                    // While the signal stays set the countdown below is skipped, and a fresh
                    // reaction starts only once under 0.05 s remain.
                    if( pHitTime < .05f ) {
                        ToHitState();
                    }
                    break;
                }
                pHitTime -= Time.deltaTime;
                if( pHitTime < 0 ) {
                    // Passing true means no detection line, and a lost player is handled by
                    // CannotSeePlayerOrPlayerDead.
                    ReEvaluateState( true );
                }
                break;
            case STATE.DYING:
                if( pTimer > 4.0f && pAnimMesh != null ) {
                    // Mathf.Lerp clamps its factor to 0..1, so local y runs between 0 at pTimer 5
                    // and -pFloatDist + .05 at pTimer 4. For example, pTimer 4.5 with pFloatDist
                    // 1.05 gives -0.5.
                    float vNewAnimValue = Mathf.Lerp( 0f, -pFloatDist + .05f, 5f - pTimer );
                    pAnimMesh.transform.localPosition = new Vector3( 0f, vNewAnimValue, 0f );
                }
                UpdateDeath();
                break;
            case STATE.DEAD:
                break;
        }
    }

    /// <summary>
    /// Animation and cooldown start together, so the cooldown counts from the start of the
    /// animation, not from the release.
    /// </summary>
    void PrepareFireArrow() {
        pAnimMesh.animation.CrossFade( "Fire", .2f );
        pFireAnimTimer = pConstFireAnim;
        pFireCooldown = pWeaponCooldown;
    }

    void ActualFireArrow() {
        Scripts.levelScript.EnemyTalk( "Cherub", "CherubFire", gameObject, true );
        Scripts.audioManager.PlaySFX( "Cherub", "CherubFireEffect", gameObject );

        GameObject go = Loader.LoadGameObject( "Shared", "Projectiles/Projectile_Arrow_Prefab" );
        go.layer = LayerMask.NameToLayer( "Throwable" );

        go.transform.position = pRightHand.position;
        // Aims one unit above the player's origin.
        Vector3 vTargetPosition = pPlayerGO.transform.position + Vector3.up - pRightHand.position;
        vTargetPosition.Normalize();

        // With pFireAccuracy 0.8, about one shot in five gets a random offset of length 0.01 to
        // 0.05 added to the unit direction.
        if( Random.value > pFireAccuracy ) {
            vTargetPosition += Random.onUnitSphere * Random.Range( .01f, .05f );
        }

        // The extra 90 degree turn about local X points the arrow's up axis along the aim, and
        // that axis is what Initialize receives.
        go.transform.rotation = Quaternion.LookRotation( vTargetPosition ) * Quaternion.Euler( 90f, 0f, 0f );

        ArrowScript vArrow = go.AddComponent<ArrowScript>();
        vArrow.Initialize( pRangedDamage, go.transform.up, pProjectile );
    }

    /// <summary>
    /// Moves toward a hidden living player only inside notice range, using pCurMoveSpeed rather
    /// than pMoveSpeed; otherwise it idles.
    /// </summary>
    void CannotSeePlayerOrPlayerDead() {
        if( pIsPlayerDead ) {
            StopMovement();
            pAnimMesh.animation.CrossFade( "Idle", .2f );
            pState = STATE.IDLE;
        }
        else if( pDistToPlayerSQR <= pNoticeRangeSQR ) {
            if( MoveToGameObject(pPlayerGO, pCurMoveSpeed) ) {
                pAnimMesh.animation.CrossFade( "Fly", .2f );
                pOrientToPlayer = false;
                pState = STATE.FLYTOPLAYER;
            }
            else SpecificFloatPathBlocked();
        }
        else {
            StopMovement();
            pAnimMesh.animation.CrossFade( "Idle", .2f );
            pState = STATE.IDLE;
        }
    }

    void ToHitState() {
        // Real time since startup ignores time scale, so hit sounds stay at least
        // MINHITSOUNDLENGTH apart.
        if( Time.realtimeSinceStartup - pPlayerLastHitSound > EnemyFloatScript.MINHITSOUNDLENGTH ) {
            pPlayerLastHitSound = Time.realtimeSinceStartup;
            Scripts.audioManager.PlaySFX( "Cherub", "CherubHit" + ( Random.Range( 1, 5 ) ), gameObject );
        }

        StopMovement();
        pAnimMesh.animation.CrossFade( "Hit" + (pNextHitAnim + 1), .05f );
        // Cycles 0, 1, 2 so hits play Hit1, Hit2 and Hit3 in turn; from 2 it plays Hit3 and wraps
        // to 0.
        pNextHitAnim = ( pNextHitAnim += 1 ) % 3;
        pHitTime = EnemyFloatScript.HITLENGTH;
        pState = STATE.HIT;
    }

    /// <summary>
    /// A blocked path within ranged range of a visible player becomes a hover-and-fire stand;
    /// otherwise the cherub tries to evade and idles if that fails. Player death is not checked
    /// here.
    /// </summary>
    protected override void SpecificFloatPathBlocked() {
        if( pCanSeePlayer && pDistToPlayerSQR <= pRangedRangeSQR ) {
            StopMovement();

            if( pFireCooldown < 0 ) {
                PrepareFireArrow();
            }
            else {
                pAnimMesh.animation.CrossFade( "Idle", .2f );
            }
            pOrientToPlayer = true;
            pState = STATE.IDLEANDFIRE;
        }
        else if( DoEvasiveAction(transform.forward) ) {
            Vector3 vDir = ( pEvasivePosition - transform.position );
            vDir.y = 0f;
                
            pAnimMesh.animation.CrossFade( "Fly", .2f );
            pState = STATE.EVADE;
        }
        else {
            StopMovement();
            pAnimMesh.animation.CrossFade( "Idle", .2f );
            pState = STATE.IDLE;
        }
    }

    /// <summary>
    /// Makes the same choice as ReEvaluateState without speech, except that a blocked approach
    /// within ranged range hovers in IDLEANDFIRE instead of calling SpecificFloatPathBlocked.
    /// </summary>
    protected override void SpecificFloatEvasionComplete() {
        if( pCanSeePlayer && !pIsPlayerDead ) {
            if( pDistToPlayerSQR <= pRangedRangeSQR ) {
                if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
                    StopMovement();
                    pAnimMesh.animation.CrossFade( "Idle", .2f );
                    pOrientToPlayer = true;
                    pState = STATE.IDLEANDFIRE;
                }
                else if( pFireCooldown < 0 ) {
                    StopMovement();
                    PrepareFireArrow();
                    pOrientToPlayer = true;
                    pState = STATE.IDLEANDFIRE;
                }
                else if( MoveToGameObject(pPlayerGO, pMoveSpeed) ) {
                    pAnimMesh.animation.CrossFade( "Fly", .2f );
                    pState = STATE.FLYTOPLAYER;
                }
                else {
                    StopMovement();
                    pAnimMesh.animation.CrossFade( "Idle", .2f );
                    pOrientToPlayer = true;
                    pState = STATE.IDLEANDFIRE;
                }
            }
            else if( MoveToGameObject(pPlayerGO, pMoveSpeed) ) {
                pAnimMesh.animation.CrossFade( "Fly", .2f );
                pState = STATE.FLYTOPLAYER;
            }
            else SpecificFloatPathBlocked();
        }
        else CannotSeePlayerOrPlayerDead();
    }

    protected override void SpecificFloatTargetReached() {
        // Passing true re-picks the state without a detection line.
        ReEvaluateState( true );
    }

    protected override void SpecificFloatDie( bool aGibbed, bool aDeathSound ) {
        if( !aGibbed ) {
            // Head shots get their own clip with a quicker blend; other non-gibbed deaths pick
            // front or back with equal odds.
            if( pHeadShot ) {
                pAnimMesh.animation.CrossFade( "DieHeadShot", .1f );
            }
            else {
                pAnimMesh.animation.CrossFade( Random.value < .5f ? "DieFront" : "DieBack", .2f );
            }
        }
        
        if( aDeathSound ) {
            Scripts.levelScript.EnemyTalk( "Cherub", "CherubDeath" + ( Random.Range( 1, 5 ) ), gameObject, true );
        }

        // From here the DYING branch lowers the mesh and calls UpdateDeath each frame.
        pState = STATE.DYING;
    }

    public override void PlayTauntSound() {
        Scripts.audioManager.PlaySFX( "Cherub", "CherubTaunt", gameObject );
    }
}
