/*
 * Drives a melee enemy that walks toward the player, switches to a jump-then-roll charge once
 * within ranged range, and blows itself up next to the player. SpecificFloatUpdate switches on
 * pState, while ReEvaluateState, CannotSeePlayerOrPlayerDead, SpecificFloatPathBlocked and
 * SpecificFloatEvasionComplete choose the next state. One AudioSource made in Init is reused for
 * the roll sound, and the hit, lost-player, blocked-path and death handlers each stop and disable
 * it. Death always gibs and calls Explode, which damages the player by distance and destroys the
 * object.
 */
using UnityEngine;

public class CreampuffScript : EnemyFloatScript {
    public enum STATE { IDLE, INITMOVE, WALK, JUMPROLL, ROLL, EVADE, HIT, DYING, DEAD };
    public STATE pState = STATE.IDLE;

	/// <summary>
	/// Created in Init, then kept stopped and disabled until a charge plays it.
	/// </summary>
	AudioSource pRollSound;
	
	float pConstJumpRollAnim;
    /// <summary>
    /// Negative means the jump phase has not started. JUMPROLL loads it on its first frame and
    /// moves to ROLL when it falls below zero, which leaves it negative for the next charge.
    /// </summary>
    float pJumpToRollTimer = -1f;
	
	public override void Init(string anEnemy, Vector3 aWalkToPos)
    {
        pEnemyType = "Creampuff";
		pProps = Data.Shared["Enemies"].d[anEnemy].d;

		pRollSound = Scripts.audioManager.PlaySFX( "Creampuff", "CreampuffApproach", 1f, -1, gameObject );
		// Stopped and disabled at once, so the source exists for later Play calls without sounding
		// now.
		pRollSound.Stop();
		pRollSound.enabled = false;
    }

    protected override void SpecificFloatStart() {
        pAnimMesh.animation["JumpRoll"].wrapMode = WrapMode.ClampForever;
        // Shortens the clip by .25 times ANIMSPEEDMULTIPLIER; a 1.5 s clip with a multiplier of 1
        // gives a 1.25 s jump before rolling.
        pConstJumpRollAnim = pAnimMesh.animation["JumpRoll"].length - .25f * EnemyFloatScript.ANIMSPEEDMULTIPLIER;

        pAnimMesh.animation.Play( "Idle" );
        if( pInitialMoveToPoint.y > -998f ) {
            MoveToPoint( pInitialMoveToPoint, pMoveSpeed );
            pAnimMesh.animation.Play("Walk");
            pState = STATE.INITMOVE;
        }
        else {
            if( !pPatrolling ) {
				pAnimMesh.animation.Play( "Idle" );
			}
            else
                pAnimMesh.animation.Play("Walk");
        }
    }

    void ReEvaluateState( bool aSetState ) {
        if( pHitSignal ) {
            ToHitState();
            return;
        }

        if( pCanSeePlayer && !pIsPlayerDead ) {
            if( pDistToPlayerSQR <= pRangedRangeSQR ) {
                // Within ranged range the charge starts at pMeleeRunSpeed. The roll sound is
                // enabled here only on first detection from IDLE, but Play is called in both
                // cases.
                if( MoveToGameObject(pPlayerGO, pMeleeRunSpeed) ) {
                    if( !aSetState  ) {
						pRollSound.enabled = true;
                    }
					
					pRollSound.Play();
					
                    pAnimMesh.animation.CrossFade( "JumpRoll", .2f );
                    pState = STATE.JUMPROLL;
                }
                else SpecificFloatPathBlocked();
            }
            else if( MoveToGameObject(pPlayerGO, pMeleeRunSpeed) ) {
                if( !aSetState ) {
                    // Detection line variant 1 to 6.
                    Scripts.levelScript.EnemyTalk( "Creampuff", "CreampuffDetection" + Random.Range( 1, 7 ), gameObject );
                }

                pAnimMesh.animation.CrossFade( "Walk", .2f );
                pState = STATE.WALK;
            }
            else SpecificFloatPathBlocked();
        }
        else if( aSetState ) {
            CannotSeePlayerOrPlayerDead();
        }
    }

    protected override void SpecificFloatUpdate() {

        switch( pState ) {
            case STATE.IDLE:
                ReEvaluateState( false );
                if( pState != STATE.IDLE ) {
                    pPatrolling = false;
                }
                break;
            case STATE.WALK:
                if( pHitSignal ) {
                    ToHitState();
                    break;
                }

                if( pCanSeePlayer && !pIsPlayerDead ) {
                    if( pDistToPlayerSQR <= pRangedRangeSQR ) {
                        if( MoveToGameObject(pPlayerGO, pMeleeRunSpeed) ) {
                            pAnimMesh.animation.CrossFade( "JumpRoll", .2f );
                            pState = STATE.JUMPROLL;
                        }
                        else SpecificFloatPathBlocked();
                    }
                }
                else CannotSeePlayerOrPlayerDead();
                break;
            case STATE.JUMPROLL:
                // The first JUMPROLL frame only loads the timer; hits and visibility are not
                // checked in this state at all.
                if( pJumpToRollTimer < 0 ) {
                    pJumpToRollTimer = pConstJumpRollAnim;
                }
                else {
                    pJumpToRollTimer -= Time.deltaTime;
                    if( pJumpToRollTimer < 0 ) {
                        pAnimMesh.animation.CrossFade("Roll", .1f);
						pRollSound.enabled = true;
						pRollSound.Play();
                        pState = STATE.ROLL;
                    }
                }
				break;
            case STATE.ROLL:
                // 9 is 3 squared. Within 3 units and under 2 units of height difference, the
                // charge ends by setting the accumulated damage to 1000 and calling Die. ROLL has
                // no other exit and ignores hits.
                if( pDistToPlayerSQR < 9f ) {// close enough
                    if( Mathf.Abs( pPlayerGO.transform.position.y - transform.position.y ) < 2f ) {
                        pAccumulatedDamage = 1000f;
                        Die( false );
                    }
                }
                break;
            case STATE.INITMOVE:
            case STATE.EVADE:
                if( pHitSignal ) {
                    ToHitState();
                    break;
                }
                break;
            case STATE.HIT:
                if( pHitSignal ) {// if we are hit during this time re-hit again
                    // Hits during HIT pause the countdown and restart it only when under 0.05 s
                    // remain.
                    if( pHitTime < .05f ) {
                        ToHitState();
                    }
                    break;
                }
                pHitTime -= Time.deltaTime;
                if( pHitTime < 0 ) {
                    // Passing true re-picks the state without a detection line.
                    ReEvaluateState( true );
                }
                break;
            case STATE.DYING:
                break;
            case STATE.DEAD:
                break;
        }
    }

    void CannotSeePlayerOrPlayerDead() {
		if( pRollSound.enabled ) {
			pRollSound.Stop();
			pRollSound.enabled = false;
		}
		
        if( pIsPlayerDead ) {
            StopMovement();
            pAnimMesh.animation.CrossFade( "Idle", .2f );
            pState = STATE.IDLE;
        }
        else if( pDistToPlayerSQR <= pNoticeRangeSQR ) {
            if( MoveToGameObject(pPlayerGO, pCurMoveSpeed) ) {
                pAnimMesh.animation.CrossFade( "Walk", .2f );
                pOrientToPlayer = false;
                pState = STATE.WALK;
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
		if( pRollSound.enabled ) {
			pRollSound.Stop();
			pRollSound.enabled = false;
		}
		
        if( Time.realtimeSinceStartup - pPlayerLastHitSound > EnemyFloatScript.MINHITSOUNDLENGTH ) {
            pPlayerLastHitSound = Time.realtimeSinceStartup;
            // The sound index follows pNextHitAnim, so hit sounds 1 to 3 play in turn, though the
            // counter advances even when the sound is skipped.
            Scripts.audioManager.PlaySFX( "Creampuff", "CreampuffHit" + ( pNextHitAnim + 1 ), gameObject );
        }

        StopMovement();
        // Wraps 0, 1, 2; no hit clip is played for this enemy.
        pNextHitAnim = ( pNextHitAnim += 1 ) % 3;
        pHitTime = EnemyFloatScript.HITLENGTH;
        pState = STATE.HIT;
    }

    void Explode() {
        // if close enough to player
        float vDist = ( pPlayerGO.transform.position - transform.position ).magnitude;
        // The factor falls 0.2 per unit of distance. At 2 units it is 0.6, giving full damage; at
        // 4 units it is 0.2, giving half; beyond 5 units it is negative and no damage is sent.
        // Full damage stops at 3.5 units.
        float vDamageMultiplier = ( 5f - vDist ) * .2f;
        if( vDamageMultiplier >= 0 ) {
            if( vDamageMultiplier > .3f ) vDamageMultiplier = 1f;
            else vDamageMultiplier = .5f;

            // DontRequireReceiver keeps BroadcastMessage from raising an error when nothing on the
            // player handles Damage.
            pPlayerGO.BroadcastMessage( "Damage", pMeleeDamage * vDamageMultiplier, SendMessageOptions.DontRequireReceiver );
        }

        GameObject go = Loader.LoadGameObject( "Creampuff", "CreampuffExplosion_Prefab" );
        go.transform.position = transform.position + Vector3.up;
        // The effect object lives for its particle system's duration.
        Destroy( go, go.particleSystem.duration );
        Scripts.levelScript.AddCameraShake( transform.position );
        // Destroy takes effect at the end of the frame, so SpecificFloatDie still finishes its
        // remaining steps after this call.
        Destroy( gameObject );
    }

    protected override void SpecificFloatPathBlocked() {
		if( pRollSound.enabled ) {
			pRollSound.Stop();
			pRollSound.enabled = false;
		}
		
        if( DoEvasiveAction(transform.forward) ) {
            Vector3 vDir = ( pEvasivePosition - transform.position );
            vDir.y = 0f;

            // A negative dot product puts the evasion point left of the facing direction, which
            // picks the matching strafe clip.
            if( Vector3.Dot( transform.right, vDir ) < 0f ) {
                pAnimMesh.animation.CrossFade( "StrafeLeft", .2f );
            }
            else {
                pAnimMesh.animation.CrossFade( "StrafeRight", .2f );
            }
            pState = STATE.EVADE;
        }
        else {
            StopMovement();
            pAnimMesh.animation.CrossFade( "Idle", .2f );
            pState = STATE.IDLE;
        }
    }

    /// <summary>
    /// Makes the same choice as ReEvaluateState, without speech and without enabling the roll
    /// sound.
    /// </summary>
    protected override void SpecificFloatEvasionComplete() {
        if( pCanSeePlayer && !pIsPlayerDead ) {
            if( pDistToPlayerSQR <= pRangedRangeSQR ) {
                if( MoveToGameObject(pPlayerGO, pMeleeRunSpeed) ) {
                    pAnimMesh.animation.CrossFade( "JumpRoll", .2f );
                    pState = STATE.JUMPROLL;
                }
                else SpecificFloatPathBlocked();
            }
            else if( MoveToGameObject(pPlayerGO, pMeleeRunSpeed) ) {
                pAnimMesh.animation.CrossFade( "Walk", .2f );
                pState = STATE.WALK;
            }
            else SpecificFloatPathBlocked();
        }
        else CannotSeePlayerOrPlayerDead();
    }

    protected override void SpecificFloatTargetReached() {
        ReEvaluateState( true );
    }

    protected override void SpecificFloatDie( bool aGibbed, bool aDeathSound ) {
		// The null check covers a death before Init has assigned the source.
		if( pRollSound != null && pRollSound.enabled ) {
			pRollSound.Stop();
			pRollSound.enabled = false;
		}
		
        // Non-gibbed deaths are gibbed here, so every death ends in pieces and an explosion.
        if( !aGibbed ) {
            Gib( false );
            pGibbed = true;
        }

        Explode();

        if( aDeathSound ) {
            Scripts.levelScript.EnemyTalk( "Creampuff", "CreampuffDeath" + ( Random.Range( 1, 4 ) ), gameObject, true );
        }

        // DYING does nothing per frame, because Explode has already scheduled the object for
        // destruction.
        pState = STATE.DYING;
    }

    public override void PlayTauntSound() {
        Scripts.audioManager.PlaySFX( "Creampuff", "CreampuffTaunt" + ( Random.Range( 1, 3 ) ), gameObject );
    }
}
