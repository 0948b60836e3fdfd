/*
 * Drives a leprechaun enemy on top of EnemyFloatScript. Each frame SpecificFloatUpdate runs one
 * branch of a state machine keyed by pState, and the base-class hooks overridden here (path
 * blocked, evasion complete, target reached, die) feed back into the same states. Sensing fields
 * such as pCanSeePlayer, pDistToPlayerSQR and pHitSignal are read but never written here. Cookie
 * throws and melee blows are split into two steps. A Prepare step starts the animation and timers,
 * and an Actual step fires when a countdown crosses a set point mid-animation, so the effect lands
 * with the animation rather than at its start.
 */
using UnityEngine;

public class LeprechaunScript : EnemyFloatScript {

	public enum STATE {
		IDLE,
		INITMOVE,
		WALKTOPLAYER,
		WALKANDTHROW,
		IDLEANDTHROW,
		RUNTOPLAYER,
		MELEEATTACK,
		EVADE,
		HIT,
		DYING,
		DEAD
	};
	public STATE pState;

	/// <summary>
	/// These three start as seconds from the start of the animation to the release or strike.
	/// SpecificFloatStart turns them into countdown values, so that conversion has to happen
	/// exactly once per instance.
	/// </summary>
	float pFireWalkAnimThrowTime = 0.8f;
	float pFireAnimThrowTime = 0.6f;
	float pMeleeAnimAttackTime = 0.3f;
	
	/// <summary>
	/// Overwritten in SpecificFloatStart with the clip length minus 0.25*ANIMSPEEDMULTIPLIER, and
	/// used as the starting value of the matching countdown.
	/// </summary>
	float pConstFireWalkAnim = 1.0f;
	float pConstFireAnim = 1.0f;
	float pConstMeleeAnim = 1.0f;
	
	Transform pRightHand;

	/// <summary>
	/// Cooldowns must drop below zero before the next Prepare call. Anim timers are at or above
	/// zero while an attack animation plays and negative once it has finished.
	/// </summary>
	float pThrowCookieCooldown;
	float pThrowCookieAnimTimer;

	float pMeleeAttackCooldown;
	float pMeleeAnimTimer;
	
	public override void Init(string anEnemy, Vector3 aWalkToPos) {
		pEnemyType = "Leprechaun";
		pProps = Data.Shared["Enemies"].d[anEnemy].d;
		
		// A walk-to point is stored only when its squared length exceeds 0.1, so passing
		// Vector3.zero keeps whatever pInitialMoveToPoint already holds.
		if(aWalkToPos.sqrMagnitude > 0.1f) {
			pInitialMoveToPoint = aWalkToPos;
		}
	}

	protected override void SpecificFloatStart() {
		// Death and hit clips are set to play once instead of looping.
		pAnimMesh.animation["DieFront"].wrapMode = WrapMode.Once;
		pAnimMesh.animation["DieBack"].wrapMode = WrapMode.Once;
		pAnimMesh.animation["DieHeadShot"].wrapMode = WrapMode.Once;
		
		for(int i = 1; i <= 3; ++i) {
			pAnimMesh.animation["Hit" + i].wrapMode = WrapMode.Once;
		}
		
		// Example: a 2.0 s FireWalk clip with ANIMSPEEDMULTIPLIER 1 gives pConstFireWalkAnim 1.75
		// and pFireWalkAnimThrowTime 1.75 - 0.8 = 0.95. The countdown starts at 1.75 and crosses
		// 0.95, releasing the cookie 0.8 s into the throw.
		pConstFireWalkAnim = pAnimMesh.animation["FireWalk"].length - 0.25f*ANIMSPEEDMULTIPLIER;
		pFireWalkAnimThrowTime = pConstFireWalkAnim - pFireWalkAnimThrowTime;
		
		pConstFireAnim = pAnimMesh.animation["Fire"].length - 0.25f*ANIMSPEEDMULTIPLIER;
		pFireAnimThrowTime = pConstFireAnim - pFireAnimThrowTime;
		
		pConstMeleeAnim = pAnimMesh.animation["Melee"].length - 0.25f*ANIMSPEEDMULTIPLIER;
		pMeleeAnimAttackTime = pConstMeleeAnim - pMeleeAnimAttackTime;
		
		// ActualThrowCookie reads this bone's position as the cookie spawn point, so the model
		// must contain this exact hierarchy path.
		pRightHand = pAnimMesh.transform.Find("LeprechaunRoot/LeprechaunBip/LeprechaunBip Pelvis/LeprechaunBip Spine/LeprechaunBip Neck/LeprechaunBip R Clavicle/LeprechaunBip R UpperArm/LeprechaunBip R Forearm/LeprechaunBip R Hand");
		
		// An initial walk starts only when pInitialMoveToPoint.y is above -998. Otherwise the
		// leprechaun idles or walks depending on pPatrolling and stays in its default IDLE state.
		if(pInitialMoveToPoint.y > -998.0f) {
			MoveToPoint(pInitialMoveToPoint, pMoveSpeed);
			pAnimMesh.animation.Play("Walk");
			pState = STATE.INITMOVE;				
		}
		else if(!pPatrolling) {
			pAnimMesh.animation.Play("Idle");
		}
		else {
			pAnimMesh.animation.Play("Walk");
		}
	}

	/// <summary>
	/// Picks the next state from sight and distance: within melee range it runs at the player,
	/// within ranged range it walks and throws (or stands and throws if there is no path), and
	/// beyond that it walks closer. With aSetState false, the idle check, it voices a detection
	/// line and does nothing when the player is unseen. With true, used after a hit or on reaching
	/// a target, it voices an approach line when closing to melee and falls back to
	/// CannotSeePlayerOrPlayerDead.
	/// </summary>
	void ReEvaluateState(bool aSetState) {
		if(pHitSignal) {
			ToHitState();
		
		} else if(pCanSeePlayer && !pIsPlayerDead) {
			if(pDistToPlayerSQR <= pRangedRangeSQR) {
				if(pDistToPlayerSQR <= pMeleeRangeSQR) {
					if(MoveToGameObject(pPlayerGO, pMeleeRunSpeed)) {
						if(!aSetState) {
							// Random.Range with integer bounds excludes the upper one, so this
							// picks LeprechaunDetection1 to 3.
							Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunDetection" + Random.Range(1, 4), gameObject);
						}
						else {
							Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunApproach" + Random.Range(1, 5), gameObject);
						}
						pAnimMesh.animation.CrossFade("Run", 0.2f);
						pState = STATE.RUNTOPLAYER;
					}
					else {
						SpecificFloatPathBlocked();
					}
				}
				else {
					if(!aSetState) {
						Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunDetection" + Random.Range(1, 4), gameObject);
					}
					if(MoveToGameObject(pPlayerGO, pMoveSpeed)) {
						pAnimMesh.animation.CrossFade("Walk", 0.2f);
						pState = STATE.WALKANDTHROW;
					}
					else {
						StopMovement();
						pAnimMesh.animation.CrossFade("Idle", 0.2f);
						pOrientToPlayer = true;
						pState = STATE.IDLEANDTHROW;
					}
				}
			}
			else {
				if(MoveToGameObject(pPlayerGO, pMoveSpeed)) {
					if(!aSetState) {
						Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunDetection" + Random.Range(1, 4), gameObject);
					}
					pAnimMesh.animation.CrossFade("Walk", 0.2f);
					pState = STATE.WALKTOPLAYER;
				}
				else {
					SpecificFloatPathBlocked();
				}
			}
		}
		else if(aSetState) {
			CannotSeePlayerOrPlayerDead();
		}
	}
	
	protected override void SpecificFloatUpdate() {
		switch(pState) {
			case STATE.IDLE: {
				ReEvaluateState(false);
				if(pState != STATE.IDLE) {
					// Leaving idle for any reason ends patrolling, and nothing in this class sets
					// it back.
					pPatrolling = false;
				}
			}
			break;
			
			case STATE.WALKTOPLAYER: {
				if(pHitSignal) {
					ToHitState();
				}
				else if(pCanSeePlayer && !pIsPlayerDead) {
					// Only entering ranged range changes state here; while farther away, the walk
					// set by the last MoveToGameObject simply continues.
					if(pDistToPlayerSQR <= pRangedRangeSQR) {
						if(MoveToGameObject(pPlayerGO, pMoveSpeed)) {
							pAnimMesh.animation.CrossFade("Walk", 0.2f);
							pState = STATE.WALKANDTHROW;
						}
						else {
							StopMovement();
							pAnimMesh.animation.CrossFade("Idle", 0.2f);
							pOrientToPlayer = true;	
							pState = STATE.IDLEANDTHROW;
						}
					}
				}
				else {
					CannotSeePlayerOrPlayerDead();
				}
				
			}
			break;
			
			case STATE.WALKANDTHROW: {
				if(pHitSignal) {
					ToHitState();
				}
				else {
					// State changes are only considered between throws, when the timer is
					// negative, so barring a hit a started throw plays out before the behaviour
					// switches.
					if(pThrowCookieAnimTimer < 0.0f) {
						if(pCanSeePlayer && !pIsPlayerDead) {
							if(pDistToPlayerSQR > pRangedRangeSQR) {
								// Zeroing the cooldown lets the next throw start soon after
								// re-entering a throw state. Because 0 is not below 0, it is
								// decremented once, and PrepareThrowCookie runs on the following
								// update there.
								pThrowCookieCooldown = 0.0f;
								if(MoveToGameObject(pPlayerGO, pMoveSpeed)) {
									pAnimMesh.animation.CrossFade("Walk", 0.2f);
									pState = STATE.WALKTOPLAYER;
								}
								else {
									SpecificFloatPathBlocked();
								}
							}
							else if(pDistToPlayerSQR <= pMeleeRangeSQR) {
								pThrowCookieCooldown = 0.0f;
								if(MoveToGameObject(pPlayerGO, pMeleeRunSpeed)) {
									Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunApproach" + Random.Range(1, 5), gameObject);
									pAnimMesh.animation.CrossFade("Run", 0.2f);
									pState = STATE.RUNTOPLAYER;
								}
								else {
									StopMovement();
									pOrientToPlayer = true;	
									pState = STATE.IDLEANDTHROW;
								}
							}
						}
						else {
							pThrowCookieCooldown = 0.0f;
							CannotSeePlayerOrPlayerDead();
						}
					}
					
					if(pThrowCookieAnimTimer >= 0.0f) {
						float aPrevTime = pThrowCookieAnimTimer;
						pThrowCookieAnimTimer -= Time.deltaTime;
						// Fires only on the frame the countdown crosses the release point, so each
						// throw spawns one cookie; for example, a timer going from 1.00 to 0.93
						// crosses 0.95.
						if(pThrowCookieAnimTimer < pFireWalkAnimThrowTime && pFireWalkAnimThrowTime < aPrevTime) {
							ActualThrowCookie();
						}
						if(pThrowCookieAnimTimer < 0.0f) {
							pAnimMesh.animation.CrossFade("Walk", 0.2f);
						}						
					}
					
					// This still runs on a frame that just changed state; every transition above
					// zeroes the cooldown, which keeps PrepareThrowCookie from firing in that same
					// frame.
					if(pThrowCookieCooldown < 0.0f) {
						PrepareThrowCookie();				
					}
					else {
						pThrowCookieCooldown -= Time.deltaTime;
					}
				}
			}
			break;
			
			case STATE.IDLEANDTHROW: {
				if(pHitSignal) {
					ToHitState();
				}
				else {
					if(pThrowCookieAnimTimer < 0.0f) {
						if(pCanSeePlayer && !pIsPlayerDead) {
							if(pDistToPlayerSQR > pRangedRangeSQR) {
								pThrowCookieCooldown = 0.0f;
								if(MoveToGameObject(pPlayerGO, pMoveSpeed)) {
									pAnimMesh.animation.CrossFade("Walk", 0.2f);
									pOrientToPlayer = false;
									pState = STATE.WALKTOPLAYER;
								}
								else {
									SpecificFloatPathBlocked();
								}
							}
							else if(pDistToPlayerSQR <= pMeleeRangeSQR) {
								if(MoveToGameObject(pPlayerGO, pMeleeRunSpeed)) {
									pThrowCookieCooldown = 0.0f;
									Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunApproach" + Random.Range(1, 5), gameObject);
									pAnimMesh.animation.CrossFade("Run", 0.2f);
									pOrientToPlayer = false;
									pState = STATE.RUNTOPLAYER;
								}
							}
							else {
								if(MoveToGameObject(pPlayerGO, pMoveSpeed)) {
									pAnimMesh.animation.CrossFade("Walk", 0.2f);
									pOrientToPlayer = false;
									pState = STATE.WALKANDTHROW;
								}
							}
						}
						else {
							pThrowCookieCooldown = 0.0f;
							CannotSeePlayerOrPlayerDead();
						}
					}
					
					if(pThrowCookieAnimTimer >= 0.0f) {
						float aPrevTime = pThrowCookieAnimTimer;
						pThrowCookieAnimTimer -= Time.deltaTime;
						if(pThrowCookieAnimTimer < pFireAnimThrowTime && pFireAnimThrowTime < aPrevTime) {
							ActualThrowCookie();
						}
						if(pThrowCookieAnimTimer < 0.0f) {
							pAnimMesh.animation.CrossFade("Idle", 0.2f);
						}						
					}
					
					if(pThrowCookieCooldown < 0.0f) {
						PrepareThrowCookie();				
					}
					else {
						pThrowCookieCooldown -= Time.deltaTime;
					}
				}
			}
			break;
			
			case STATE.RUNTOPLAYER: {
				if(pHitSignal) {
					ToHitState();
				}
				else if(pCanSeePlayer && !pIsPlayerDead) {
					// Inside the attack range it stops and turns to face the player; between that
					// range and pMeleeRangeSQR it keeps running.
					if(pDistToPlayerSQR <= pConstMeleeAttackRangeSQR) {
						StopMovement();
						pOrientToPlayer = true;						
						pState = STATE.MELEEATTACK;
					}
					else if(pDistToPlayerSQR > pMeleeRangeSQR) {
						if(pDistToPlayerSQR <= pRangedRangeSQR) {
							if(MoveToGameObject(pPlayerGO, pMoveSpeed)) {
								pAnimMesh.animation.CrossFade("Walk", 0.2f);
								pState = STATE.WALKANDTHROW;
							}
							else {
								SpecificFloatPathBlocked();
							}
						}
						else {
							// Beyond ranged range it keeps the current path but drops to walking
							// speed rather than requesting a new path.
							pCurMoveSpeed = pMoveSpeed;
							pAnimMesh.animation.CrossFade("Walk", 0.2f);
							pOrientToPlayer = false;
							pState = STATE.WALKTOPLAYER;
						}
					}
				}
				else {
					CannotSeePlayerOrPlayerDead();
				}
				
			}
			break;
			
			case STATE.MELEEATTACK: {
				if(pHitSignal) {
					ToHitState();
				}
				else {
					if(pMeleeAnimTimer < 0.0f) {
						if(!pIsPlayerDead) {
							// A squared distance of 4.0 means more than 2 units away; only then
							// does it chase again. Sight is not checked here, so a living player
							// within 2 units keeps it swinging.
							if(pDistToPlayerSQR > 4.0f) {
								if(MoveToGameObject(pPlayerGO, pMeleeRunSpeed)) {
									Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunApproach" + Random.Range(1, 5), gameObject);
									pAnimMesh.animation.CrossFade("Run", 0.2f);
									pMeleeAttackCooldown = 0.0f;
									pOrientToPlayer = false;
									pState = STATE.RUNTOPLAYER;
								}
								else {
									SpecificFloatPathBlocked();
								}
							}
						}
						else {
							CannotSeePlayerOrPlayerDead();
						}
					}
					
					if(pMeleeAnimTimer >= 0.0f) {
						float aPrevTime = pMeleeAnimTimer;
						pMeleeAnimTimer -= Time.deltaTime;
						// Uses the same crossing test as the throws; with the default offset the
						// strike lands 0.3 s after PrepareMeleeAttack starts the countdown.
						if(pMeleeAnimTimer < pMeleeAnimAttackTime && pMeleeAnimAttackTime < aPrevTime) {
							ActualMeleeAttack();
						}
						if(pMeleeAnimTimer < 0.0f) {
							pAnimMesh.animation.CrossFade("Idle", 0.2f);						
						}
					}
					
					if(pMeleeAttackCooldown < 0.0f) {
						PrepareMeleeAttack();						
					}
					else {
						pMeleeAttackCooldown -= Time.deltaTime;
					}
				}
			}
			break;
			
			case STATE.INITMOVE:
			// In these states nothing in this switch changes pState except a hit.
			case STATE.EVADE: {
				if(pHitSignal) {
					ToHitState();
				}
			}
			break;
			
			case STATE.HIT: {
				if(pHitSignal) {
					// A fresh hit restarts the reaction only in its last 0.05 s. Before that the
					// hit is ignored and the timer is held, because it counts down only while no
					// hit signal is pending.
					if(pHitTime < 0.05f) {
						ToHitState();
					}
				}
				else {
					pHitTime -= Time.deltaTime;
					if(pHitTime < 0.0f) {
						ReEvaluateState(true);
					}
				}
			}
			break;
			
			case STATE.DYING: {
				UpdateDeath();
			}	
			break;
		}
	}

	/// <summary>
	/// Chooses the moving or standing throw clip from the current state and starts the countdown at
	/// that clip's full value. It also arms the cooldown from pWeaponCooldown, so throws repeat
	/// about every pWeaponCooldown seconds while the state holds.
	/// </summary>
	void PrepareThrowCookie() {
		if(pState == LeprechaunScript.STATE.WALKANDTHROW) {
			pAnimMesh.animation.CrossFade("FireWalk", 0.2f);
			pThrowCookieAnimTimer = pConstFireWalkAnim;						
		}
		else {
			pAnimMesh.animation.CrossFade("Fire", 0.2f);
			pThrowCookieAnimTimer = pConstFireAnim;						
		}
		
		pThrowCookieCooldown = pWeaponCooldown;
		
		Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunFire" + Random.Range(1, 6), gameObject, true);
	}

	void ActualThrowCookie() {
		Scripts.audioManager.PlaySFX("Leprechaun", "LeprechaunFireEffect", gameObject);
		GameObject aCookieGO = Loader.LoadGameObject("Shared", "Projectiles/Projectile_Cookie_Prefab");
		aCookieGO.layer = LayerMask.NameToLayer("Throwable");
		
		aCookieGO.transform.position = pRightHand.position;
		// Aims one unit above the player's origin. When Random.value exceeds pFireAccuracy (a
		// chance of 1 minus the accuracy), the unit direction is nudged by a random offset of
		// length 0.01 to 0.05.
		Vector3 aRelVector = pPlayerGO.transform.position + Vector3.up - pRightHand.position;
		aRelVector.Normalize();
		
		if(Random.value > pFireAccuracy) {
			aRelVector += Random.onUnitSphere*Random.Range(0.01f, 0.05f);
		}
		
		// The extra 90° turn about X makes the cookie's local up point along aRelVector, which is
		// why transform.up is passed as the flight direction.
		aCookieGO.transform.rotation = Quaternion.LookRotation(aRelVector)*Quaternion.Euler(90.0f, 0.0f, 0.0f);
		
		CookieScript aCookieScript = aCookieGO.AddComponent<CookieScript>();
		aCookieScript.Initialize(pRangedDamage, aCookieGO.transform.up, pProjectile);	
	}

	void PrepareMeleeAttack() {
		pAnimMesh.animation.CrossFade("Melee", 0.2f);
		
		pMeleeAnimTimer = pConstMeleeAnim;
		// A fixed 1.5 s separates melee swings, independent of pWeaponCooldown.
		pMeleeAttackCooldown = 1.5f;
		
		Scripts.audioManager.PlaySFX("Leprechaun", "LeprechaunMelee" + Random.Range(1, 4), gameObject);
	}

	void ActualMeleeAttack() {
		// Range and height are checked again at the strike frame. Leaving
		// pConstMeleeAttackRangeSQR during the wind-up avoids the damage, as does being 1.7 or
		// more below the leprechaun or at least 2*pScale above it.
		if(pDistToPlayerSQR <= pConstMeleeAttackRangeSQR) {
			float aYDiff = pPlayerGO.transform.position.y - transform.position.y;
			if(-1.7f < aYDiff && aYDiff < 2.0f*pScale) {
				pPlayerGO.BroadcastMessage("Damage", pMeleeDamage, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// A dead player sends it to idle. A hidden player within notice range is followed at
	/// pCurMoveSpeed, and one farther out is given up.
	/// </summary>
	void CannotSeePlayerOrPlayerDead() {
		if(pIsPlayerDead) {
			StopMovement();							
			pAnimMesh.animation.CrossFade("Idle", 0.2f);
			pState = STATE.IDLE;
		}
		else if(pDistToPlayerSQR <= pNoticeRangeSQR) {
			if(MoveToGameObject(pPlayerGO, pCurMoveSpeed)) {
				pAnimMesh.animation.CrossFade("Walk", 0.2f);
				pOrientToPlayer = false;
				pState = STATE.WALKTOPLAYER;
			}
			else {
				SpecificFloatPathBlocked();
			}
		}
		else {
			StopMovement();							
			pAnimMesh.animation.CrossFade("Idle", 0.2f);
			pState = STATE.IDLE;
		}
	}


	void ToHitState() {
		// Hit sounds use real time, so they stay at least MINHITSOUNDLENGTH apart even when game
		// time is scaled.
		if(Time.realtimeSinceStartup - pPlayerLastHitSound > MINHITSOUNDLENGTH) {
			pPlayerLastHitSound = Time.realtimeSinceStartup;
			Scripts.audioManager.PlaySFX("Leprechaun", "LeprechaunHit" + Random.Range(1,6), gameObject);
		}
		
		StopMovement();
		
		// Cycles Hit1, Hit2, Hit3: with pNextHitAnim at 2 this plays Hit3 and the index wraps to
		// 0.
		pAnimMesh.animation.CrossFade("Hit" + (pNextHitAnim+1), 0.05f);
		
		pNextHitAnim = ((++pNextHitAnim) % 3);
		

		pHitTime = HITLENGTH;
		
		pState = STATE.HIT;
	}

	protected override void SpecificFloatPathBlocked() {
		// In sight and within throwing range it stands and throws. Otherwise it tries a sidestep,
		// strafing toward the side of its right vector where pEvasivePosition lies, and if no
		// evasion is found it idles.
		if(pCanSeePlayer && pDistToPlayerSQR <= pRangedRangeSQR) {
			StopMovement();
			pOrientToPlayer = true;
			pState = STATE.IDLEANDTHROW;
		}
		else if(DoEvasiveAction(transform.forward)) {
			Vector3 aRelVector = pEvasivePosition - transform.position;
			aRelVector.y = 0.0f;
			if(Vector3.Dot(transform.right, aRelVector) < 0.0f) {
				pAnimMesh.animation.CrossFade("StrafeLeft", 0.2f);
			}
			else {
				pAnimMesh.animation.CrossFade("StrafeRight", 0.2f);
			}
			pState = STATE.EVADE;
		}
		else {
			StopMovement();
			pAnimMesh.animation.CrossFade("Idle", 0.2f);
			pState = STATE.IDLE;
		}
	}	

	protected override void SpecificFloatEvasionComplete() {
		// Mirrors ReEvaluateState(true) without the hit check at its start.
		if(pCanSeePlayer && !pIsPlayerDead) {
			if(pDistToPlayerSQR <= pRangedRangeSQR) {
				if(pDistToPlayerSQR <= pMeleeRangeSQR) {
					if(MoveToGameObject(pPlayerGO, pMeleeRunSpeed)) {
						Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunApproach" + Random.Range(1, 5), gameObject);
						pAnimMesh.animation.CrossFade("Run", 0.2f);
						pState = STATE.RUNTOPLAYER;
					}
					else {
						SpecificFloatPathBlocked();
					}
				}
				else {
					if(MoveToGameObject(pPlayerGO, pMoveSpeed)) {
						pAnimMesh.animation.CrossFade("Walk", 0.2f);
						pState = STATE.WALKANDTHROW;
					}
					else {
						StopMovement();
						pAnimMesh.animation.CrossFade("Idle", 0.2f);
						pOrientToPlayer = true;	
						pState = STATE.IDLEANDTHROW;
					}
				}
			}
			else {
				if(MoveToGameObject(pPlayerGO, pMoveSpeed)) {
					pAnimMesh.animation.CrossFade("Walk", 0.2f);
					pState = STATE.WALKTOPLAYER;
				}
				else {
					SpecificFloatPathBlocked();
				}
			}
		}
		else {
			CannotSeePlayerOrPlayerDead();
		}
	}
		
	
	protected override void SpecificFloatTargetReached() {
		ReEvaluateState(true);
	}

	protected override void SpecificFloatDie(bool aGibbed, bool aDeathSound) {
		// Gibbed deaths skip the death clip. Head shots cross-fade faster; otherwise front or back
		// is chosen 50/50. DYING then passes each update to UpdateDeath.
		if(!aGibbed) {
			if(pHeadShot) {
				pAnimMesh.animation.CrossFade("DieHeadShot", 0.1f);
			}
			else {
				pAnimMesh.animation.CrossFade(Random.value < 0.5f ? "DieFront" : "DieBack", 0.2f);
			}			
		}
		
		if(aDeathSound) {
			Scripts.levelScript.EnemyTalk("Leprechaun", "LeprechaunDeath" + Random.Range(1, 7), gameObject, true);			
		}
		
		pState = STATE.DYING;
	}
	
	public override void PlayTauntSound() {
		Scripts.audioManager.PlaySFX("Leprechaun", "LeprechaunTaunt" + Random.Range(1, 4), gameObject);
	}

}
