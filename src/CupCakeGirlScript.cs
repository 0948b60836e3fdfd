/*
 * Drives one ranged-and-melee enemy as a per-frame state machine. SpecificFloatUpdate switches on
 * pState, and the hit, path-blocked, evasion-complete and target-reached callbacks choose the next
 * state from the shared flags pCanSeePlayer, pIsPlayerDead, pHitSignal and pDistToPlayerSQR.
 * Shooting and melee each run in two steps: a Prepare method starts the animation and a countdown,
 * and an Actual method lands the shot or blow when the countdown passes a set moment in the clip.
 * Init must run before SpecificFloatStart, because Init loads pProps and may set the walk-to point
 * that SpecificFloatStart reads.
 */
using UnityEngine;

public class CupCakeGirlScript : EnemyFloatScript {
    public enum STATE {
        IDLE, INITMOVE, WALKTOPLAYER, IDLEANDFIRE, RUNTOPLAYER, MELEEATTACK, EVADE, HIT, DYING, DEAD
    }

    /// <summary>
    /// Public so other code can read it, but the state machine in this class assumes only its own
    /// methods assign it.
    /// </summary>
    public STATE pState;
    
    // weapon
    private GameObject pWeapon;
    /// <summary>
    /// Counts down only while it is zero or above, so a negative value means the gun is ready;
    /// PrepareFireGun resets it to pWeaponCooldown.
    /// </summary>
    private float pFireCooldown = 0.0f;
    
    /// <summary>
    /// Countdown through the current Fire animation; a negative value means no shot animation is
    /// playing.
    /// </summary>
    private float pFireAnimTimer = 0.0f;
    /// <summary>
    /// Placeholder values here and below: SpecificFloatStart replaces them from the clip lengths.
    /// </summary>
    private float pConstFireAnim = 1.000f;
    /// <summary>
    /// Starts as the 0.1 second delay from the start of Fire to the shot, and SpecificFloatStart
    /// turns it into the countdown value at which the shot is made.
    /// </summary>
    private float pFireAnimTime = 0.100f;
    
    /// <summary>
    /// Found in SpecificFloatStart; it carries the weapon and is the spawn point for projectiles.
    /// </summary>
    private Transform pRightHand;
    
    // melee attack
    private float pMeleeAttackCooldown = 0.0f;
    
    /// <summary>
    /// Same scheme as the fire timer, but for the Melee clip, with the blow landing 0.3 seconds in.
    /// </summary>
    private float pMeleeAnimTimer = 0.0f;
    private float pConstMeleeAnim = 1.000f;
    private float pMeleeAnimAttackTime = 0.300f;
    
    /// <summary>
    /// Only a walk-to point with squared length above 0.1 is stored, so passing the zero vector
    /// leaves pInitialMoveToPoint at whatever value it already had.
    /// </summary>
    public override void Init( string anEnemy, Vector3 aWalkToPos )
    {
        pEnemyType = "CupCakeGirl";
        // pProps is the entry for anEnemy in the shared enemy data table.
        pProps = Data.Shared["Enemies"].d[anEnemy].d;
        
        if( aWalkToPos.sqrMagnitude > 0.1f ) {
            pInitialMoveToPoint = aWalkToPos;
        }
    }
    
    protected override void SpecificFloatStart()
    {
        // ClampForever holds the last frame of death and hit clips instead of looping or snapping
        // back.
        pAnimMesh.animation["DieFront"].wrapMode = WrapMode.ClampForever;
        pAnimMesh.animation["DieBack"].wrapMode = WrapMode.ClampForever;
        pAnimMesh.animation["DieHeadShot"].wrapMode = WrapMode.ClampForever;
        for( int i = 1; i <= 3; ++ i ) {
            pAnimMesh.animation["Hit"+i].wrapMode = WrapMode.ClampForever;
        }
        
        // Precedence makes this the clip length minus 0.75 times ANIMSPEEDMULTIPLIER. Example:
        // with a 2.0 second clip and a multiplier of 1, pConstFireAnim is 1.25, and the next line
        // makes pFireAnimTime 1.15, so the shot is made 0.1 seconds after the countdown starts.
        pConstFireAnim = pAnimMesh.animation["Fire"].length - 1 * 0.75f * ANIMSPEEDMULTIPLIER;
        // Each of these two lines subtracts from its own earlier value, so this method must run
        // only once per instance or the moments would drift.
        pFireAnimTime = pConstFireAnim - pFireAnimTime;
        pConstMeleeAnim = pAnimMesh.animation["Melee"].length - 1 * 0.25f * ANIMSPEEDMULTIPLIER;
        pMeleeAnimAttackTime = pConstMeleeAnim - pMeleeAnimAttackTime;

        // Transform.Find returns null if this bone path is not in the model, and the weapon and
        // projectile code below both use this transform.
        pRightHand = pAnimMesh.transform.Find( "CupCakeGirlRoot/CupCakeGirlBip/CupCakeGirlBip Pelvis/CupCakeGirlBip Spine/CupCakeGirlBip Neck/CupCakeGirlBip R Clavicle/CupCakeGirlBip R UpperArm/CupCakeGirlBip R Forearm/CupCakeGirlBip R Hand" );

        pWeapon = Loader.LoadGameObject( "CupCakeGirl", "CupCakeGirlWeapon_Prefab" );
        pWeapon.transform.parent = pRightHand;
        // The offset and rotation seat the weapon in the hand; the muzzle flash in ActualFireGun
        // is placed relative to this same weapon transform.
        pWeapon.transform.localPosition = new Vector3( -0.100f, 0.100f, 0.000f );
        pWeapon.transform.localRotation = Quaternion.Euler( 90.000f, 0.000f, 0.000f );

        if( pInitialMoveToPoint.y > -998.0f ) { // -999 is a magic no!
            MoveToPoint( pInitialMoveToPoint, pMoveSpeed );
            pAnimMesh.animation.Play( "Walk" );
            pState = STATE.INITMOVE;
        } else if( !pPatrolling ) {
            pAnimMesh.animation.Play( "Idle" );
        } else {
            pAnimMesh.animation.Play( "Walk" );
        }
    }
    
    /// <summary>
    /// Picks the next state from sight, distance and fire cooldown. aSetState is false when called
    /// from IDLE, where spotting the player plays a Detection line; when it is true (after a hit or
    /// reaching a target), the melee branch plays an Approach line instead, and losing the player
    /// hands over to CannotSeePlayerOrPlayerDead.
    /// </summary>
    private void ReEvaluateState( bool aSetState )
    {
        if( pHitSignal ) {
            ToHitState();
        } else {
            if( pCanSeePlayer && !pIsPlayerDead ) {
                // Distances are compared squared. The melee check is nested inside the ranged one,
                // so it only has effect when the melee range is within the ranged range.
                if( pDistToPlayerSQR <= pRangedRangeSQR ) {
                    if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
                        if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) ) {
                            if( !aSetState ) {
                                Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Detection"+Random.Range(1,4), gameObject );
                            } else {
                                Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Approach"+Random.Range(1,5), gameObject );
                            }
                            pAnimMesh.animation.CrossFade( "Run", 0.200f );
                            pOrientToPlayer = false;
                            pState = STATE.RUNTOPLAYER;
                        } else {
                            // Every branch that fails to find a path falls back to
                            // SpecificFloatPathBlocked, which may shoot, evade or idle.
                            SpecificFloatPathBlocked();
                        }
                        
                    } else {
                        // In the band between melee and ranged range she shoots if the gun is
                        // ready and otherwise keeps closing in at walking speed.
                        if( pFireCooldown < 0.0f ) {
                            if( !aSetState ) {
                                Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Detection"+Random.Range(1,4), gameObject );
                            }
                            StopMovement();
                            PrepareFireGun();
                            pOrientToPlayer = true;
                            pState = STATE.IDLEANDFIRE;
                        } else {
                            if( MoveToGameObject( pPlayerGO, pMoveSpeed ) ) {
                                if( !aSetState ) {
                                    Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Detection"+Random.Range(1,4), gameObject );
                                }
                                pAnimMesh.animation.CrossFade( "Walk", 0.200f );
                                pOrientToPlayer = false;
                                pState = STATE.WALKTOPLAYER;
                            } else {
                                SpecificFloatPathBlocked();
                            }
                        }
                    }
                } else {
                    if( MoveToGameObject( pPlayerGO, pMoveSpeed ) ) {
                        if( !aSetState ) {
                            Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Detection"+Random.Range(1,4), gameObject );
                        }
                        pAnimMesh.animation.CrossFade( "Walk", 0.200f );
                        pOrientToPlayer = false;
                        pState = STATE.WALKTOPLAYER;
                    } else {
                        SpecificFloatPathBlocked();
                    }
                }
            } else {
                if( aSetState ) CannotSeePlayerOrPlayerDead();
            }
        }
    }
    
    protected override void SpecificFloatUpdate()
    {
        // The decrement stops once the value is below zero, so it settles just under zero and
        // stays there until the next shot resets it.
        if( pFireCooldown >= 0.0f ) {
            pFireCooldown -= Time.deltaTime;
        }
        
        switch( pState ) {
        
        case STATE.IDLE:
            ReEvaluateState(false);
            if( pState != STATE.IDLE ) {
                // Patrolling ends for good once anything moves her out of IDLE.
                pPatrolling = false;
            }
            break;
            
        case STATE.WALKTOPLAYER:
            if( pHitSignal ) {
                ToHitState();
            } else {
                if( pCanSeePlayer && !pIsPlayerDead ) {
                    // Beyond ranged range, or in the ranged band with the gun still cooling, no
                    // branch is taken and the walk already in progress continues.
                    if( pDistToPlayerSQR <= pRangedRangeSQR ) {
                        
                        if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
                            if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) ) {
                                Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Approach"+Random.Range(1,5), gameObject );
                                pAnimMesh.animation.CrossFade( "Run", 0.200f );
                                pState = STATE.RUNTOPLAYER;
                            } else {
                                // Blocked at melee range: she stops and faces the player without
                                // starting a shot, and IDLEANDFIRE decides what to do once its
                                // fire timer is negative.
                                StopMovement();
                                pOrientToPlayer = true;
                                pState = STATE.IDLEANDFIRE;
                            }
                        } else {
                            if( pFireCooldown < 0.0f ) {
                                StopMovement();
                                PrepareFireGun();
                                pOrientToPlayer = true;
                                pState = STATE.IDLEANDFIRE;
                            }
                        }
                    }   
                } else {
                    CannotSeePlayerOrPlayerDead();
                }
            }
            break;
            
        case STATE.IDLEANDFIRE:
            if( pHitSignal ) {
                ToHitState();
            } else {
                // Decisions are only made between shots; while the Fire animation is still
                // counting down she stays put.
                if( pFireAnimTimer < 0.0f ) {
                    if( pCanSeePlayer && !pIsPlayerDead ) {
                        if( pFireCooldown >= 0.0f ) {
                            if( pDistToPlayerSQR > pRangedRangeSQR ) {
                                if( MoveToGameObject( pPlayerGO, pMoveSpeed ) ) {
                                    pAnimMesh.animation.CrossFade( "Walk", 0.200f );
                                    pOrientToPlayer = false;
                                    pState = STATE.WALKTOPLAYER;
                                } else {
                                    SpecificFloatPathBlocked();
                                }
                            } else if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
                                // If no path is found at melee range, nothing changes this frame
                                // and the check repeats on the next one.
                                if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) ) {
                                    Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Approach"+Random.Range(1,5), gameObject );
                                    pAnimMesh.animation.CrossFade( "Run", 0.200f );
                                    pOrientToPlayer = false;
                                    pState = STATE.RUNTOPLAYER;
                                }
                            } else {
                                if( MoveToGameObject( pPlayerGO, pMoveSpeed ) ) {
                                    pAnimMesh.animation.CrossFade( "Walk", 0.200f );
                                    pOrientToPlayer = false;
                                    pState = STATE.WALKTOPLAYER;
                                } else {
                                    SpecificFloatPathBlocked();
                                }
                            }
                        } else {
                            // The gun is ready again, so another shot starts at once without
                            // leaving this state.
                            PrepareFireGun();
                        }
                    } else {
                        CannotSeePlayerOrPlayerDead();
                    }
                }
                
                // This runs after the decision block, so a shot prepared this frame starts
                // counting immediately.
                if( pFireAnimTimer >= 0.0f ) {
                    float aOldTimer = pFireAnimTimer;
                    pFireAnimTimer -= Time.deltaTime;
                    
                    // Fires on the frame the countdown passes pFireAnimTime, comparing the old and
                    // new values, so the shot happens at most once per countdown whatever the
                    // frame rate.
                    if( pFireAnimTimer < pFireAnimTime && pFireAnimTime < aOldTimer ) {
                        ActualFireGun();
                    }
                    
                    if( pFireAnimTimer < 0.0f ) {
                        pAnimMesh.animation.CrossFade( "Idle", 0.200f );
                    }
                }
            }
            break;
            
        case STATE.RUNTOPLAYER:
            if( pHitSignal ) {
                ToHitState();
            } else {
                if( pCanSeePlayer && !pIsPlayerDead ) {
                    // pConstMeleeAttackRangeSQR is the range at which she actually swings,
                    // separate from pMeleeRangeSQR, which starts the run.
                    if( pDistToPlayerSQR <= pConstMeleeAttackRangeSQR ) {
                        StopMovement();
                        pOrientToPlayer = true;
                        pState = STATE.MELEEATTACK;
                    } else {
                        // If the player has moved back out into the ranged band she shoots or
                        // walks; inside melee range but out of swing range she keeps running.
                        if( pDistToPlayerSQR > pMeleeRangeSQR && pDistToPlayerSQR <= pRangedRangeSQR ) {
                            if( pFireCooldown < 0.0f ) {
                                StopMovement();
                                PrepareFireGun();
                                pOrientToPlayer = true;
                                pState = STATE.IDLEANDFIRE;
                            } else {
                                if( MoveToGameObject( pPlayerGO, pMoveSpeed ) ) {
                                    pAnimMesh.animation.CrossFade( "Walk", 0.200f );
                                    pState = STATE.WALKTOPLAYER;
                                } else {
                                    SpecificFloatPathBlocked();
                                }
                            }
                        }                       
                    }
                } else {
                    CannotSeePlayerOrPlayerDead();
                }
            }
            break;
            
        case STATE.MELEEATTACK:
            if( pHitSignal ) {
                ToHitState();
            } else {
                // Only once the Melee animation has finished does she check whether to chase. This
                // check uses pIsPlayerDead alone, not pCanSeePlayer.
                if( pMeleeAnimTimer < 0.0f ) {
                    if( !pIsPlayerDead ) {
                        // 4.0 is squared, so she chases once the player is more than 2 units away.
                        if( pDistToPlayerSQR > 4.000f ) {
                            if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) ) {
                                // Reset to zero; the cooldown step below then takes one frame from
                                // it in the same frame, leaving it just under zero, so the next
                                // visit to MELEEATTACK swings at once.
                                pMeleeAttackCooldown = 0.000f;
                                pOrientToPlayer = false;
                                Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Approach"+Random.Range(1,5), gameObject );
                                pAnimMesh.animation.CrossFade( "Run", 0.200f );
                                pState = STATE.RUNTOPLAYER;
                            } else {
                                SpecificFloatPathBlocked();
                            }
                        }
                    } else {
                        CannotSeePlayerOrPlayerDead();
                    }
                } 
                if( pMeleeAnimTimer >= 0.0f ) {
                    float aOldTimer = pMeleeAnimTimer;
                    pMeleeAnimTimer -= Time.deltaTime;
                    // Same crossing test as for the gun: the blow lands on the frame the countdown
                    // passes pMeleeAnimAttackTime, 0.3 seconds into the clip.
                    if( pMeleeAnimTimer < pMeleeAnimAttackTime && pMeleeAnimAttackTime < aOldTimer ) {
                        ActualMeleeAttack();
                    }
                    if( pMeleeAnimTimer < 0.0f ) {
                        pAnimMesh.animation.CrossFade( "Idle", 0.200f );
                    }
                }
                
                // This runs on every MELEEATTACK frame, even while a swing is animating, so swings
                // start every 1.5 seconds as set by PrepareMeleeAttack.
                if( pMeleeAttackCooldown < 0.000f ) {
                    PrepareMeleeAttack();
                } else {
                    pMeleeAttackCooldown -= Time.deltaTime;
                }
            }
            break;
            
        case STATE.INITMOVE:
        case STATE.EVADE:
            // Here only a hit interrupts. The other ways out of these states in this class are
            // SpecificFloatTargetReached and SpecificFloatEvasionComplete.
            if( pHitSignal ) {
                ToHitState();
            }
            break;
        
        case STATE.HIT:
            if( pHitSignal ) {
                // A new hit restarts the stagger only in its last 0.05 seconds. While the signal
                // is set, pHitTime does not count down.
                if( pHitTime < 0.050f ) {
                    ToHitState();
                }
            } else {
                pHitTime -= Time.deltaTime;
                if( pHitTime < 0.000f ) {
                    // Passing true lets losing sight of the player lead to
                    // CannotSeePlayerOrPlayerDead instead of staying in HIT.
                    ReEvaluateState(true);
                }
            }
            break;
            
        case STATE.DYING:
            UpdateDeath();
            break;
            
        case STATE.DEAD:
            break;
        }
    }
    
    private void PrepareFireGun()
    {
        pAnimMesh.animation.CrossFade( "Fire", 0.200f );
        // Starting both the animation countdown and the cooldown together keeps each shot tied to
        // exactly one Fire animation.
        pFireAnimTimer = pConstFireAnim;
        pFireCooldown = pWeaponCooldown;
    }
    
    private void ActualFireGun()
    {
        // do the sound magic
        if( pDistToPlayerSQR < 1600.000f ) {
            Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Fire"+Random.Range(1,4), gameObject, true );
            Scripts.audioManager.PlaySFX( pEnemyType, pEnemyType+"FireEffect", 0.500f, 0, gameObject );
        }
        
        // create the projectile
        GameObject aProjectile = Loader.LoadGameObject( "Shared", "Projectiles/Projectile_CupCakeGirlRocket_Prefab" );
        aProjectile.layer = LayerMask.NameToLayer( "Throwable" );
        aProjectile.transform.position = pRightHand.position;
        // Aims one unit above the player's position and not at the position itself.
        Vector3 aDir = pPlayerGO.transform.position + 1 * Vector3.up - pRightHand.position;
        aDir.Normalize();
        // Random.value lies in 0 to 1, so with pFireAccuracy 0.8 about one shot in five gets a
        // small random offset. The vector is not normalized again, but LookRotation only uses its
        // direction.
        if( Random.value > pFireAccuracy ) {
            aDir += Random.onUnitSphere * Random.Range( 0.010f, 0.050f );
        }

        aProjectile.transform.rotation = Quaternion.LookRotation( aDir );
        EnemyRocketScript aerScript = aProjectile.AddComponent<EnemyRocketScript>();
        // The rocket script is given the direction from the rotation just set, so the random
        // spread carries into its flight.
        aerScript.Initialize( pRangedDamage, aProjectile.transform.forward, pProjectile, pEnemyType );
        
        // Create the muzzle flash
        GameObject aMuzzleFlash = Loader.LoadGameObject( "Shared", "MuzzleFlash"+pEnemyType );
        // The flash sits one unit along the weapon's local down axis and is destroyed once the
        // duration of its first child's particle system has passed.
        aMuzzleFlash.transform.position = pWeapon.transform.TransformPoint( 1 * Vector3.down );
        aMuzzleFlash.transform.rotation = pWeapon.transform.rotation * Quaternion.Euler( 0.000f, 0.000f, -90.000f );
        Destroy( aMuzzleFlash, aMuzzleFlash.transform.GetChild(0).particleSystem.duration );
    }
    
    private void PrepareMeleeAttack()
    {
        pAnimMesh.animation.CrossFade( "Melee", 0.200f );
        pMeleeAnimTimer = pConstMeleeAnim;
        // Fixed 1.5 second gap between swings, which MELEEATTACK counts down.
        pMeleeAttackCooldown = 1.500f;
        
        Scripts.audioManager.PlaySFX( pEnemyType, pEnemyType+"Melee"+Random.Range(1,4), gameObject );
    }
    
    private void ActualMeleeAttack()
    {
        // Range and height are checked again when the blow lands, so a player who stepped away
        // during the windup takes no damage.
        if( pDistToPlayerSQR <= pConstMeleeAttackRangeSQR ) {
            float aDelatHeight = pPlayerGO.transform.position.y - transform.position.y;
            // The player must be between 1.7 units below and 2 times pScale above her. With pScale
            // 1, a player 1.8 above is hit and one 2.5 above is not.
            if( -1.700f < aDelatHeight && aDelatHeight < 2.000f * pScale ) {
                // DontRequireReceiver means no error is raised if no object in the player's
                // hierarchy handles Damage.
                pPlayerGO.BroadcastMessage( "Damage", pMeleeDamage, SendMessageOptions.DontRequireReceiver );
            }
        }
    }
    
    private void CannotSeePlayerOrPlayerDead()
    {
        if( pIsPlayerDead ) {
            StopMovement();
            pAnimMesh.animation.CrossFade( "Idle", 0.200f );
            pState = STATE.IDLE;
        } else {
            // Within notice range she keeps walking toward the player even without line of sight,
            // at pCurMoveSpeed; farther out she goes idle.
            if( pDistToPlayerSQR <= pNoticeRangeSQR ) {
                if( MoveToGameObject( pPlayerGO, pCurMoveSpeed ) ) {
                    pAnimMesh.animation.CrossFade( "Walk", 0.200f );
                    pOrientToPlayer = false;
                    pState = STATE.WALKTOPLAYER;
                } else {
                    SpecificFloatPathBlocked();
                }
            } else {
                StopMovement();
                pAnimMesh.animation.CrossFade( "Idle", 0.200f );
                pState = STATE.IDLE;
            }
        }
    }
    
    private void ToHitState()
    {
        // The hit sound is limited by real time, so rapid hits do not stack sounds; the animation
        // still restarts on every hit.
        if( Time.realtimeSinceStartup - pPlayerLastHitSound > MINHITSOUNDLENGTH ) {
            pPlayerLastHitSound = Time.realtimeSinceStartup;
            Scripts.audioManager.PlaySFX( pEnemyType, pEnemyType+"Hit"+(pNextHitAnim+1), gameObject );
        }
        StopMovement();
        pAnimMesh.animation.CrossFade( "Hit"+(pNextHitAnim+1), 0.050f );
        // Cycles the index 0, 1, 2, 0, so hits play Hit1, Hit2 and Hit3 in turn. For example, 2
        // becomes 3 and then wraps to 0.
        pNextHitAnim = (++pNextHitAnim)%3;
        pHitTime = HITLENGTH;
        pState = STATE.HIT;
    }
    
    protected override void SpecificFloatPathBlocked()
    {
        // With the player in sight and in range she stands and shoots. If the gun is still cooling
        // she idles in IDLEANDFIRE, which fires once the cooldown runs out.
        if( pCanSeePlayer && pDistToPlayerSQR <= pRangedRangeSQR ) {
            StopMovement();
            if( pFireCooldown < 0.0f ) {
                PrepareFireGun();
            } else {
                pAnimMesh.animation.CrossFade( "Idle", 0.200f );
            }
            pOrientToPlayer = true;
            pState = STATE.IDLEANDFIRE;
        } else if( DoEvasiveAction( transform.forward ) ) {
            // Height is zeroed so only the sideways offset picks the strafe clip: a negative dot
            // product with the right vector means the evasive point is to her left.
            Vector3 delta = pEvasivePosition - transform.position;
            delta.y = 0.000f;
            if( Vector3.Dot( transform.right, delta ) < 0.000f ) {
                pAnimMesh.animation.CrossFade( "StrafeLeft", 0.200f );
            } else {
                pAnimMesh.animation.CrossFade( "StrafeRight", 0.200f );
            }
            pState = STATE.EVADE;
        } else {
            StopMovement();
            pAnimMesh.animation.CrossFade( "Idle", 0.200f );
            pState = STATE.IDLE;
        }
    }
    
    /// <summary>
    /// Follows ReEvaluateState without the hit check or Detection lines. When no path is found in
    /// the ranged band, she stands in IDLEANDFIRE instead of calling SpecificFloatPathBlocked.
    /// </summary>
    protected override void SpecificFloatEvasionComplete()
    {
        if( pCanSeePlayer && !pIsPlayerDead ) {
            if( pDistToPlayerSQR <= pRangedRangeSQR ) {
                if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
                    if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) ) {
                        Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Approach"+Random.Range(1,5), gameObject );
                        pAnimMesh.animation.CrossFade( "Run", 0.200f );
                        pState = STATE.RUNTOPLAYER;
                    } else {
                        SpecificFloatPathBlocked();
                    }
                } else {
                    if( pFireCooldown < 0.0f ) {
                        StopMovement();
                        PrepareFireGun();
                        pOrientToPlayer = true;
                        pState = STATE.IDLEANDFIRE;
                    } else {
                        if( MoveToGameObject( pPlayerGO, pMoveSpeed ) ) {
                            pAnimMesh.animation.CrossFade( "Walk", 0.200f );
                            pState = STATE.WALKTOPLAYER;
                        } else {
                            StopMovement();
                            pAnimMesh.animation.CrossFade( "Idle", 0.200f );
                            pOrientToPlayer = true;
                            pState = STATE.IDLEANDFIRE;
                        }
                    }
                }
            } else {
                if( MoveToGameObject( pPlayerGO, pMoveSpeed ) ) {
                    pAnimMesh.animation.CrossFade( "Walk", 0.200f );
                    pState = STATE.WALKTOPLAYER;
                } else {
                    SpecificFloatPathBlocked();
                }
            }
        } else {
            CannotSeePlayerOrPlayerDead();
        }
    }
    
    protected override void SpecificFloatTargetReached()
    {
        // Passing true lets losing sight of the player lead to CannotSeePlayerOrPlayerDead.
        ReEvaluateState(true);
    }
    
    protected override void SpecificFloatDie( bool aGibbed, bool aDeathSound )
    {
        // Can always get gibbed
        if( !aGibbed ) {
            // A gibbed death plays no death clip. A headshot uses its own clip with a shorter
            // fade; any other death picks front or back at random.
            if( pHeadShot ) {
                pAnimMesh.animation.CrossFade( "DieHeadShot" ,0.100f );
            } else {
                pAnimMesh.animation.CrossFade( Random.value < 0.500f ? "DieFront" : "DieBack" ,0.200f );
            }
        }
        if( aDeathSound ) {
            Scripts.levelScript.EnemyTalk( pEnemyType, pEnemyType+"Death"+Random.Range(1,5), gameObject, true );
        }
        // From here SpecificFloatUpdate only calls UpdateDeath each frame.
        pState = STATE.DYING;
    }
    
    public override void PlayTauntSound()
    {
        // Picks taunt 1 to 5, since the int maximum of Random.Range is excluded.
        Scripts.audioManager.PlaySFX( pEnemyType, pEnemyType+"Taunt"+Random.Range(1,6), gameObject );
    }
}
