/*
 * Drives an enemy that closes in on the player, fires four-shot bursts from alternating hand bones
 * at mid range, and runs in for a melee strike up close. SpecificFloatUpdate dispatches on pState
 * each frame, choosing transitions by comparing pDistToPlayerSQR against the melee and ranged
 * ranges and by whether the player is visible or dead. Base-class callbacks for blocked paths,
 * finished evasion, reached targets and death feed back into the same state machine. Shots and
 * melee hits come from countdown timers: a Prepare method starts a clip and sets its timer, and
 * the frame on which the timer crosses a precomputed time triggers the actual shot or hit.
 * SpecificFloatStart must run before any firing, because it converts those time tables and finds
 * the hand bones.
 */
using UnityEngine;

public class CandyAppleCripScript : EnemyFloatScript
{
	public enum STATE
	{
		IDLE,
		INITMOVE,
		WALKTOPLAYER,
		WALKANDFIRE,
		IDLEANDFIRE,
		RUNTOPLAYER,
		MELEEATTACK,
		EVADE,
		HIT,
		DYING,
		DEAD
	}

	/// <summary>
	/// Read and written by the update and by every transition helper; PrepareFireGun also reads it
	/// to pick the walking or standing fire clip.
	/// </summary>
	public STATE pState;
	
	/// <summary>
	/// Seconds until the next burst may start; it counts down in both firing states. Transitions
	/// reset it to zero, so a burst begins a couple of frames after a firing state is re-entered.
	/// </summary>
	float pFireUziCooldown;
	/// <summary>
	/// Seconds left in the current fire clip; a negative value means no burst is playing, and only
	/// then are non-hit state changes considered.
	/// </summary>
	float pFireUziAnimTimer;
	
	float pConstFireWalkAnim = 1.0f;
	/// <summary>
	/// Shot times as offsets from the clip start. SpecificFloatStart rewrites them as remaining
	/// time, so they can be compared with the countdown timer.
	/// </summary>
	float[] pFireWalkAnimTime = {0.165f, 0.363f, 0.495f, 0.627f};
	
	float pConstFireAnim = 1.0f;  
	float[] pFireIdleAnimTime = {0.165f, 0.297f, 0.495f, 0.627f};
	
	Transform pRightHand;
	Transform pLeftHand;
	
	/// <summary>
	/// Counts down in MELEEATTACK; a new swing starts once it goes below zero.
	/// </summary>
	float pMeleeAttackCooldown;
	float pMeleeAnimTimer;
	
	float pConstMeleeAnim = 1.0f;
	/// <summary>
	/// Offset into the melee clip at which the hit lands; it is converted to remaining time in
	/// SpecificFloatStart.
	/// </summary>
	float pMeleeAnimAttackTime = 0.3f;
	
	
	/// <summary>
	/// Loads this enemy's property table by name. The walk-to point is stored only if it is not
	/// near the origin (squared length over 0.1); otherwise pInitialMoveToPoint keeps its prior
	/// value, whose y component SpecificFloatStart checks.
	/// </summary>
	public override void Init(string anEnemy, Vector3 aWalkToPos)
	{
		pEnemyType = "CandyAppleCrip";
		pProps = Data.Shared["Enemies"].d[anEnemy].d;
		
		if (aWalkToPos.sqrMagnitude > 0.1f)
		{
			pInitialMoveToPoint = aWalkToPos;
		}
	}
	
  
	protected override void SpecificFloatStart()
	{
		// Clamping the death and hit clips holds the body in their last pose instead of looping.
		pAnimMesh.animation["DieFront"].wrapMode = WrapMode.ClampForever;
		pAnimMesh.animation["DieBack"].wrapMode = WrapMode.ClampForever;
		for (int aHitNum = 1; aHitNum <= 3; aHitNum++)
		{
			pAnimMesh.animation["Hit" + aHitNum].wrapMode = WrapMode.ClampForever;
		}
		
		// Each timer runs 0.25 * ANIMSPEEDMULTIPLIER shorter than its clip. If this works out to
		// 1.0, the fire-walk table becomes 0.835, 0.637, 0.505 and 0.373.
		pConstFireAnim = pAnimMesh.animation["Fire"].length - (0.25f * ANIMSPEEDMULTIPLIER);  
		pConstFireWalkAnim = pAnimMesh.animation["FireWalk"].length - (0.25f * ANIMSPEEDMULTIPLIER);
		// Turns each offset x into length - x. A second pass would restore the original offsets,
		// so this step assumes it runs once per instance.
		for (int aIndex = 0; aIndex < 4; aIndex++)
		{
			pFireIdleAnimTime[aIndex] = pConstFireAnim - pFireIdleAnimTime[aIndex];
			pFireWalkAnimTime[aIndex] = pConstFireWalkAnim - pFireWalkAnimTime[aIndex];
		}
		
		pConstMeleeAnim = pAnimMesh.animation["Melee"].length - (0.25f * ANIMSPEEDMULTIPLIER);
		pMeleeAnimAttackTime = pConstMeleeAnim - pMeleeAnimAttackTime;
		
		
		// Hand bones are found by fixed paths through the rig, so the paths must match its
		// hierarchy exactly; ActualFireGun uses them as muzzle points.
		pRightHand = pAnimMesh.transform.Find("CandyAppleCripRoot/CandyAppleCripBip/CandyAppleCripBip Pelvis/CandyAppleCripBip Spine/CandyAppleCripBip Neck/CandyAppleCripBip R Clavicle/CandyAppleCripBip R UpperArm/CandyAppleCripBip R Forearm/CandyAppleCripBip R Hand");
		pLeftHand = pAnimMesh.transform.Find("CandyAppleCripRoot/CandyAppleCripBip/CandyAppleCripBip Pelvis/CandyAppleCripBip Spine/CandyAppleCripBip Neck/CandyAppleCripBip L Clavicle/CandyAppleCripBip L UpperArm/CandyAppleCripBip L Forearm/CandyAppleCripBip L Hand");
		
		// With an initial point the enemy walks there in INITMOVE; otherwise it stays in the
		// default IDLE state, showing the idle or walk clip depending on patrolling.
		if (pInitialMoveToPoint.y > -998)
		{
			MoveToPoint(pInitialMoveToPoint, pMoveSpeed);
			pAnimMesh.animation.Play("Walk");
			pState = STATE.INITMOVE;
		}
		else if (!pPatrolling)
		{
			pAnimMesh.animation.Play("Idle");
		}
		else
		{
			pAnimMesh.animation.Play("Walk");
		}
	}
	
	
	/// <summary>
	/// Picks a state from scratch: a pending hit wins, then distance bands decide (melee range runs
	/// in, ranged range walks or stands and fires, farther walks). A true aSetState (after a hit or
	/// on reaching a target) mutes the voice lines and sends the unseen case to
	/// CannotSeePlayerOrPlayerDead. A false one, from IDLE every frame, leaves the state unchanged
	/// when the player is unseen.
	/// </summary>
	void ReEvaluateState(bool aSetState)
	{
		if (pHitSignal)
		{
			ToHitState();
			return;
		}
		
		if (pCanSeePlayer && !pIsPlayerDead)
		{
			if (pDistToPlayerSQR <= pRangedRangeSQR)
			{
				if (pDistToPlayerSQR <= pMeleeRangeSQR)
				{
					// A false return from MoveToGameObject is handled here as a blocked path.
					if (MoveToGameObject(pPlayerGO, pMeleeRunSpeed))
					{
						if (!aSetState)
						{
							Scripts.levelScript.EnemyTalk("CandyAppleCrip", "CandyAppleCripApproach" + Random.Range(1,4), gameObject);						
						}
						
						pAnimMesh.animation.CrossFade("Run", 0.2f);
						pState = STATE.RUNTOPLAYER;
					}
					else
					{
						SpecificFloatPathBlocked();
					}
				}
				else
				{
					if (!aSetState)
					{
						Scripts.levelScript.EnemyTalk("CandyAppleCrip", "CandyAppleCripDetection" + Random.Range(1,4), gameObject);						
					}
					
					if (MoveToGameObject(pPlayerGO, pMoveSpeed))
					{
						pAnimMesh.animation.CrossFade("Walk", 0.2f);
						pState = STATE.WALKANDFIRE;
					}
					else
					{
						StopMovement();
						pAnimMesh.animation.CrossFade("Idle", 0.2f);
						pOrientToPlayer = true;
						pState = STATE.IDLEANDFIRE;
					}
				}
			}
			else if (MoveToGameObject(pPlayerGO, pMoveSpeed))
			{
				if (!aSetState)
				{
					Scripts.levelScript.EnemyTalk("CandyAppleCrip", "CandyAppleCripDetection" + Random.Range(1,4), gameObject);					
				}
				
				pAnimMesh.animation.CrossFade("Walk", 0.2f);
				pState = STATE.WALKTOPLAYER;
			}
			else
			{
				SpecificFloatPathBlocked();
			}
		}
		else if (aSetState)
		{
			CannotSeePlayerOrPlayerDead();
		}
	}
	
	
	/// <summary>
	/// Nearly every active state checks pHitSignal first and returns at once, so a hit pre-empts
	/// any other transition that frame.
	/// </summary>
	protected override void SpecificFloatUpdate()
	{
    switch(pState)
		{
			case STATE.IDLE:
				ReEvaluateState(false);
				// Any reaction from IDLE ends patrolling for good.
				if (pState != STATE.IDLE)
				{
					pPatrolling = false;
				}
				break;
			
			case STATE.WALKTOPLAYER:
				if (pHitSignal)
				{
					ToHitState();
					return;
				}
				
				// Keeps walking until the player is inside ranged range. A failed path at that
				// point stands still and fires instead.
				if (pCanSeePlayer && !pIsPlayerDead)
				{
					if (pDistToPlayerSQR <= pRangedRangeSQR)
					{
						if (MoveToGameObject(pPlayerGO, pMoveSpeed))
						{
							pAnimMesh.animation.CrossFade("Walk", 0.2f);
							pState = STATE.WALKANDFIRE;
						}
						else
						{
							StopMovement();
							pAnimMesh.animation.CrossFade("Idle", 0.2f);
							pOrientToPlayer = true;
							pState = STATE.IDLEANDFIRE;
						}
					}
				}
				else
				{
					CannotSeePlayerOrPlayerDead();
				}
				
				break;
			
			case STATE.WALKANDFIRE:
				if (pHitSignal)
				{
					ToHitState();
					return;
				}
				
				// Range checks wait until the current burst has finished, so a started burst plays
				// out unless a hit interrupts it.
				if (pFireUziAnimTimer < 0.0f)
				{
					if (pCanSeePlayer && !pIsPlayerDead)
					{
						if (pDistToPlayerSQR > pRangedRangeSQR)
						{
							pFireUziCooldown = 0.0f;
							if (MoveToGameObject(pPlayerGO, pMoveSpeed))
							{
								pAnimMesh.animation.CrossFade("Walk", 0.2f);
								pState = STATE.WALKTOPLAYER;
							}
							else
							{
								SpecificFloatPathBlocked();
							}
						}
						else if (pDistToPlayerSQR <= pMeleeRangeSQR)
						{
							pFireUziCooldown = 0.0f;
							if (MoveToGameObject(pPlayerGO, pMeleeRunSpeed))
							{
								Scripts.levelScript.EnemyTalk("CandyAppleCrip", "CandyAppleCripApproach" + Random.Range(1,4), gameObject);						
								pAnimMesh.animation.CrossFade("Run", 0.2f);
								pState = STATE.RUNTOPLAYER;
							}
							else
							{
								StopMovement();
								pOrientToPlayer = true;
								pState = STATE.IDLEANDFIRE;
							}
						}
					}
					else
					{
						pFireUziCooldown = 0.0f;
						CannotSeePlayerOrPlayerDead();
					}
				}
				
				if (pFireUziAnimTimer >= 0.0f)
				{
					float aOldTimer = pFireUziAnimTimer;
					pFireUziAnimTimer -= Time.deltaTime;
					// Even indexes fire from the right hand and odd ones from the left, so one
					// burst goes R, L, R, L. Example: the timer drops from 0.85 to 0.82, crossing
					// 0.835, so shot 0 fires from the right hand.
					for (int aIndex = 0; aIndex < 4; aIndex++)
					{
						if (pFireUziAnimTimer < pFireWalkAnimTime[aIndex] && pFireWalkAnimTime[aIndex] < aOldTimer)
						{
							ActualFireGun(aIndex % 2 == 0);
						}
					}
					
					if (pFireUziAnimTimer < 0.0f)
					{
						pAnimMesh.animation.CrossFade("Walk", 0.2f);
					}
				}
				
				// The cooldown keeps counting during the burst, so pWeaponCooldown spans from one
				// burst start to the next.
				if (pFireUziCooldown < 0.0f)
				{
					PrepareFireGun();
				}
				else
				{
					pFireUziCooldown -= Time.deltaTime;
				}
				
				break;
			
			// Works like WALKANDFIRE, but when the player is between melee and ranged range and a
			// path exists, it resumes walking. pOrientToPlayer is cleared on every exit to
			// movement.
			case STATE.IDLEANDFIRE:
				if (pHitSignal)
				{
					ToHitState();
					return;
				}
				
				if (pFireUziAnimTimer < 0.0f)
				{
					if (pCanSeePlayer && !pIsPlayerDead)
					{
						if (pDistToPlayerSQR > pRangedRangeSQR)
						{
							pFireUziCooldown = 0.0f;
							if (MoveToGameObject(pPlayerGO, pMoveSpeed))
							{
								pAnimMesh.animation.CrossFade("Walk", 0.2f);
								pOrientToPlayer = false;
								pState = STATE.WALKTOPLAYER;
							}
							else
							{
								SpecificFloatPathBlocked();
							}
						}
						else if (pDistToPlayerSQR <= pMeleeRangeSQR)
						{
							// If no run path is found, the enemy keeps standing and firing.
							if (MoveToGameObject(pPlayerGO, pMeleeRunSpeed))
							{
								pFireUziCooldown = 0.0f;
								Scripts.levelScript.EnemyTalk("CandyAppleCrip", "CandyAppleCripApproach" + Random.Range(1,4), gameObject);						
								pAnimMesh.animation.CrossFade("Run", 0.2f);
								pOrientToPlayer = false;
								pState = STATE.RUNTOPLAYER;
							}
						}
						else
						{
							if (MoveToGameObject(pPlayerGO, pMoveSpeed))
							{
								pAnimMesh.animation.CrossFade("Walk", 0.2f);
								pOrientToPlayer = false;
								pState = STATE.WALKANDFIRE;
							}
						}
					}
					else
					{
						pFireUziCooldown = 0.0f;
						CannotSeePlayerOrPlayerDead();
					}
				}
				
				if (pFireUziAnimTimer >= 0.0f)
				{
					float aOldTimer = pFireUziAnimTimer;
					pFireUziAnimTimer -= Time.deltaTime;
					for (int aIndex = 0; aIndex < 4; aIndex++)
					{
						if (pFireUziAnimTimer < pFireIdleAnimTime[aIndex] && pFireIdleAnimTime[aIndex] < aOldTimer)
						{
							ActualFireGun(aIndex % 2 == 0);
						}
					}
					
					if (pFireUziAnimTimer < 0.0f)
					{
						pAnimMesh.animation.CrossFade("Idle", 0.2f);
					}
				}
				
				if (pFireUziCooldown < 0.0f)
				{
					PrepareFireGun();
				}
				else
				{
					pFireUziCooldown -= Time.deltaTime;
				}
				
				break;
			
			// Within attack range it stops for melee. Between attack range and melee range it
			// keeps running. Inside ranged range it walks and fires, and beyond that it returns to
			// WALKTOPLAYER with the Run clip.
			case STATE.RUNTOPLAYER:
				if (pHitSignal)
				{
					ToHitState();
					return;
				}
				
				if (pCanSeePlayer && !pIsPlayerDead)
				{
					if (pDistToPlayerSQR <= pConstMeleeAttackRangeSQR)
					{
						StopMovement();
						pOrientToPlayer = true;
						pState = STATE.MELEEATTACK;
					}
					else if (pDistToPlayerSQR > pMeleeRangeSQR)
					{
						if (pDistToPlayerSQR <= pRangedRangeSQR)
						{
							if (MoveToGameObject(pPlayerGO, pMoveSpeed))
							{
								pAnimMesh.animation.CrossFade("Walk", 0.2f);
								pState = STATE.WALKANDFIRE;
							}
							else
							{
								SpecificFloatPathBlocked();
							}
						}
						else
						{
							pAnimMesh.animation.CrossFade("Run", 0.2f);
							pOrientToPlayer = false;
							pState = STATE.WALKTOPLAYER;
						}
					}
				}
				else
				{
					CannotSeePlayerOrPlayerDead();
				}
				
				break;
			
			// Decides on the player's position only between swings. It chases again beyond a
			// squared distance of 4 (2 units) and does not check pCanSeePlayer here.
			case STATE.MELEEATTACK:
				if (pHitSignal)
				{
					ToHitState();
					return;
				}
				
				if (pMeleeAnimTimer < 0.0f)
				{
					if (!pIsPlayerDead)
					{
						if (pDistToPlayerSQR > 4.0f)
						{
							if (MoveToGameObject(pPlayerGO, pMeleeRunSpeed))
							{
								pAnimMesh.animation.CrossFade("Run", 0.2f);
								pMeleeAttackCooldown = 0.0f;
								pOrientToPlayer = false;
								pState = STATE.RUNTOPLAYER;
							}
							else
							{
								SpecificFloatPathBlocked();
							}
						}
					}
					else
					{
						CannotSeePlayerOrPlayerDead();
					}
				}
				
				if (pMeleeAnimTimer >= 0.0f)
				{
					float aOldTimer = pMeleeAnimTimer;
					pMeleeAnimTimer -= Time.deltaTime;
					// The hit lands once, on the frame the countdown crosses the attack time. With
					// a melee timer of 1.0, that is 0.3 s into the swing, at 0.7 remaining.
					if (pMeleeAnimTimer < pMeleeAnimAttackTime && pMeleeAnimAttackTime < aOldTimer)
					{
						ActualMeleeAttack();
					}
					
					if (pMeleeAnimTimer < 0.0f)
					{
						pAnimMesh.animation.CrossFade("Idle", 0.2f);
					}
				}
				
				// On entry the cooldown is zero, so the first swing starts two frames later.
				if (pMeleeAttackCooldown < 0.0f)
				{
					PrepareMeleeAttack();
				}
				else
				{
					pMeleeAttackCooldown -= Time.deltaTime;
				}
				
				break;
			
			// These states leave only through base-class callbacks (target reached, evasion
			// complete) or a hit.
			case STATE.INITMOVE:
			case STATE.EVADE:
				if (pHitSignal)
				{
					ToHitState();
					return;
				}
        break;
      
      // pHitTime does not count down while the hit signal is set. A new hit restarts the reaction
      // only once less than 0.05 s is left; otherwise the state is re-evaluated after the time
      // runs out.
      case STATE.HIT:
				if (pHitSignal)
				{
					if (pHitTime < 0.05f)
					{
						ToHitState();
						return;
					}
				}
				else
				{
					pHitTime -= Time.deltaTime;
					if (pHitTime < 0.0f)
					{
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
	
	
	
	/// <summary>
	/// The timer is set to the same shortened length that the shot table was converted against, so
	/// the table times line up with this clip.
	/// </summary>
	void PrepareFireGun()
	{
		if (pState == STATE.WALKANDFIRE)
		{
			pAnimMesh.animation.CrossFade("FireWalk", 0.2f);
			pFireUziAnimTimer = pConstFireWalkAnim;
		}
		else
		{
			pAnimMesh.animation.CrossFade("Fire", 0.2f);
			pFireUziAnimTimer = pConstFireAnim;
		}
		
		pFireUziCooldown = pWeaponCooldown;
		
  	Scripts.levelScript.EnemyTalk("CandyAppleCrip", "CandyAppleCripFire" + Random.Range(1,4), gameObject, true);
	}
	
	
	/// <summary>
	/// Each shot spawns a muzzle flash, parented to the chosen hand and destroyed after 0.3 s, and
	/// a bullet aimed at a point one unit above the player.
	/// </summary>
	void ActualFireGun(bool aRightGun)
	{
		GameObject aSubMachineGunMuzzles = Loader.LoadGameObject("Shared", "MuzzleFlashSubMachinegun");
		
		GameObject anUziBulletProp = Loader.LoadGameObject("Shared", "Projectiles/Projectile_UziBullet_Prefab");
		anUziBulletProp.layer = LayerMask.NameToLayer("Throwable");
		
		if (aRightGun)
		{			
			anUziBulletProp.transform.position = pRightHand.position;
			aSubMachineGunMuzzles.transform.parent = pRightHand;
		}
		else
		{
			anUziBulletProp.transform.position = pLeftHand.position;
			aSubMachineGunMuzzles.transform.parent = pLeftHand;			
		}
		
		aSubMachineGunMuzzles.transform.localPosition = new Vector3(-0.7775843f, -0.2270027f, -0.1656686f);
		aSubMachineGunMuzzles.transform.localRotation = Quaternion.Euler(21.75476f, -3.06293f, -171.5989f);
		Destroy(aSubMachineGunMuzzles, 0.3f);
		
		Vector3 aTargetPos = pPlayerGO.transform.position + Vector3.up - anUziBulletProp.transform.position;
		aTargetPos.Normalize();
		// When Random.value exceeds pFireAccuracy, the unit aim vector is nudged by 0.01 to 0.1 in
		// a random direction. An accuracy of 0.8 jitters about 20% of shots.
		if (Random.value > pFireAccuracy)
		{
			aTargetPos += Random.onUnitSphere * Random.Range(0.01f, 0.1f);
		}
		// The extra -90 degree X turn makes the bullet's -up axis point along the aim, and that
		// axis is what Initialize receives as the direction.
		anUziBulletProp.transform.rotation = Quaternion.LookRotation(aTargetPos) * Quaternion.Euler(-90.0f, 0.0f, 0.0f);
		
		anUziBulletProp.AddComponent<UziBulletScript>().Initialize(pRangedDamage, -anUziBulletProp.transform.up, pProjectile);
		
		Scripts.audioManager.PlaySFX("CandyAppleCrip", "CandyAppleCripUziShot", gameObject);
	}
	
	
	/// <summary>
	/// Starts a swing: the Melee clip, its timer, a fixed 1.5 s cooldown and one of two sounds.
	/// </summary>
	void PrepareMeleeAttack()
	{
		pAnimMesh.animation.CrossFade("Melee", 0.2f);
		
		pMeleeAnimTimer = pConstMeleeAnim;
		pMeleeAttackCooldown = 1.5f;
		
		Scripts.audioManager.PlaySFX("CandyAppleCrip", "CandyAppleCripMelee" + Random.Range(1,3), gameObject);
	}
	
	
	/// <summary>
	/// Distance is checked again at the moment of impact, so a player who stepped away during the
	/// windup takes no damage. The vertical window runs from 1.7 below to 2 * pScale above; with
	/// pScale 1, that is up to 2 above.
	/// </summary>
	void ActualMeleeAttack()
	{
		if (pDistToPlayerSQR <= pConstMeleeAttackRangeSQR)
		{
			float aHeightDiff = pPlayerGO.transform.position.y - transform.position.y;
			if (aHeightDiff > -1.7f && aHeightDiff < 2.0f*pScale)
			{
				pPlayerGO.BroadcastMessage("Damage", pMeleeDamage, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	/// <summary>
	/// A dead player sends the enemy to idle. An unseen player still within notice range is chased
	/// at the current move speed, and failing that the enemy goes idle.
	/// </summary>
	void CannotSeePlayerOrPlayerDead()
	{
		if (pIsPlayerDead)
		{
			StopMovement();
			pAnimMesh.animation.CrossFade("Idle", 0.2f);
			pState = STATE.IDLE;
		}
		else if (pDistToPlayerSQR <= pNoticeRangeSQR)
		{
			if (MoveToGameObject(pPlayerGO, pCurMoveSpeed))
			{
				pAnimMesh.animation.CrossFade("Run", 0.2f);
				pOrientToPlayer = false;
				pState = STATE.WALKTOPLAYER;
			}
			else
			{
				SpecificFloatPathBlocked();
			}
		}
		else
		{
			StopMovement();
			pAnimMesh.animation.CrossFade("Idle", 0.2f);
			pState = STATE.IDLE;
		}
	}
	
	
	/// <summary>
	/// The hit sound is throttled by real time, so time scaling does not affect it. pNextHitAnim
	/// cycles through 0, 1 and 2, playing Hit1, Hit2, Hit3, then Hit1 again.
	/// </summary>
	void ToHitState()
	{
		if (Time.realtimeSinceStartup - pPlayerLastHitSound > MINHITSOUNDLENGTH)
		{
			pPlayerLastHitSound = Time.realtimeSinceStartup;
			Scripts.audioManager.PlaySFX("CandyAppleCrip", "CandyAppleCripHit" + Random.Range(1,6), gameObject);
		}
		
		StopMovement();
		
		pAnimMesh.animation.CrossFade("Hit" + (pNextHitAnim+1), 0.05f);
		pNextHitAnim = ++pNextHitAnim % 3;
		
		pHitTime = HITLENGTH;
		pState = STATE.HIT;
	}
	
	
	/// <summary>
	/// With the player visible and in range, the enemy stands and fires. Otherwise it tries an
	/// evasive step and strafes left when the evasion point lies to its left (negative dot with
	/// transform.right); if no step is found it goes idle.
	/// </summary>
	protected override void SpecificFloatPathBlocked() 
	{
		if (pCanSeePlayer && pDistToPlayerSQR <= pRangedRangeSQR)
		{
			StopMovement();
			pOrientToPlayer = true;
			pState = STATE.IDLEANDFIRE;
		}
		else
		{
			if (DoEvasiveAction(transform.forward))
			{
				Vector3 aTempVec = pEvasivePosition - transform.position;
				aTempVec.y = 0.0f;
				if (Vector3.Dot(transform.right, aTempVec) < 0.0f)
				{
					pAnimMesh.animation.CrossFade("StrafeLeft", 0.2f);
				}
				else
				{
					pAnimMesh.animation.CrossFade("StrafeRight", 0.2f);
				}
				
				pState = STATE.EVADE;
			}
			else
			{
				StopMovement();
				pAnimMesh.animation.CrossFade("Idle", 0.2f);
				pState = STATE.IDLE;
			}
		}
	}
		
	
	/// <summary>
	/// Uses the same distance bands as ReEvaluateState, without the hit check or voice lines.
	/// </summary>
	protected override void SpecificFloatEvasionComplete()
	{
		if (pCanSeePlayer && !pIsPlayerDead)
		{
			if (pDistToPlayerSQR <= pRangedRangeSQR)
			{
				if (pDistToPlayerSQR <= pMeleeRangeSQR)
				{
					if (MoveToGameObject(pPlayerGO, pMeleeRunSpeed))
					{
						pAnimMesh.animation.CrossFade("Run", 0.2f);
						pState = STATE.RUNTOPLAYER;
					}
					else
					{
						SpecificFloatPathBlocked();
					}
				}
				else
				{
					if (MoveToGameObject(pPlayerGO, pMoveSpeed))
					{
						pAnimMesh.animation.CrossFade("Walk", 0.2f);
						pState = STATE.WALKANDFIRE;
					}
					else
					{
						StopMovement();
						pAnimMesh.animation.CrossFade("Idle", 0.2f);
						pOrientToPlayer = true;
						pState = STATE.IDLEANDFIRE;
					}
				}
			}
			else if (MoveToGameObject(pPlayerGO, pMoveSpeed))
			{
				pAnimMesh.animation.CrossFade("Walk", 0.2f);
				pState = STATE.WALKTOPLAYER;
			}
			else
			{
				SpecificFloatPathBlocked();
			}
		}
		else
		{
			CannotSeePlayerOrPlayerDead();
		}
	}
	
	
	/// <summary>
	/// Reaching the initial point or the player re-runs the full state choice.
	/// </summary>
	protected override void SpecificFloatTargetReached() 
	{
		ReEvaluateState(true);
	}
	
	
	/// <summary>
	/// A gibbed enemy skips the death clip. A head shot plays DieBack and places blood at the neck,
	/// 0.5 along the last damage direction; otherwise front or back is a 50/50 pick. DYING then
	/// runs UpdateDeath every frame.
	/// </summary>
	protected override void SpecificFloatDie(bool aGibbed, bool aDeathSound)
	{
		if (!aGibbed)
		{
			if (pHeadShot)
			{
				pAnimMesh.animation.CrossFade("DieBack", 0.1f);
				
				GameObject aBlood = Loader.LoadGameObject("Shared", "Effects/BloodHeadHit1");
				Transform aSpineTransform = pAnimMesh.transform.Find("CandyAppleCripRoot/CandyAppleCripBip/CandyAppleCripBip Pelvis/CandyAppleCripBip Spine/CandyAppleCripBip Neck");
				aBlood.transform.parent = aSpineTransform;			
				
				aBlood.transform.rotation = Quaternion.LookRotation(pLastDamageDirection);
				aBlood.transform.position = aSpineTransform.position + pLastDamageDirection * 0.5f;
			}
			else
			{
				pAnimMesh.animation.CrossFade(Random.value < 0.5f ? "DieFront" : "DieBack", 0.2f);
			}
		}
		
		if (aDeathSound)
		{
			Scripts.levelScript.EnemyTalk("CandyAppleCrip", "CandyAppleCripDeath" + Random.Range(1,4), gameObject, true);		
		}
		
		pState = STATE.DYING;
	}
	
	public override void PlayTauntSound()
	{
		// Picks taunt 1 to 4.
		Scripts.audioManager.PlaySFX("CandyAppleCrip", "CandyAppleCripTaunt" + Random.Range(1,5), gameObject);
	}
}
