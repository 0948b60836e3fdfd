/*
 * Runs this enemy as a per-frame state machine on top of EnemyFloatScript. Each frame,
 * SpecificFloatUpdate switches on pState, checks the hit signal, whether the player is visible and
 * alive, and the squared distance to the player against the melee and ranged ranges. From that it
 * moves between walking, running, firing, melee and hit states. Both attacks are split in two: a
 * Prepare step starts the animation and a countdown, and an Actual step runs when that countdown
 * crosses a release point. The base-class callbacks for a blocked path, finished evasion, reached
 * target and death feed back into the same decisions, with CannotSeePlayerOrPlayerDead as the
 * common fallback.
 */
using UnityEngine;

using System;



public class HuggyBearScript : EnemyFloatScript {

	
	public enum STATE
	{
		IDLE,
		INITMOVE,
		WALKTOPLAYER,
		IDLEANDFIRE,
		RUNTOPLAYER,
		MELEEATTACK,
		EVADE,
		HIT,	
		DYING,
		DEAD
	}
	
	public HuggyBearScript.STATE pState;
	
	
	
	/// <summary>
	/// Counts down every frame while it is not negative. A throw is allowed only once it is below
	/// zero, and PrepareThrowBerry resets it to pWeaponCooldown.
	/// </summary>
	float pFireCooldown = 0;
	/// <summary>
	/// Counts down from pConstFireAnim during the Fire animation. A negative value means no throw
	/// animation is running.
	/// </summary>
	float pFireAnimTimer = 0;
	float pConstFireAnim = 1;
	/// <summary>
	/// Starts as an offset and is turned into a timer value in SpecificFloatStart. For example,
	/// with a 2 s Fire clip and a multiplier of 1, pConstFireAnim = 1.75 and the release point =
	/// 1.2, which is 0.55 s into the animation.
	/// </summary>
	float pFireAnimTime = 0.55f;
	
	Transform pRightHand;
	
	/// <summary>
	/// Used only in MELEEATTACK: a new swing starts once this drops below zero, and
	/// PrepareMeleeAttack sets it back to 1.5 s.
	/// </summary>
	float pMeleeAttackCooldown = 0;
	float pMeleeAnimTimer = 0;
	float pConstMeleeAnim = 1;
	/// <summary>
	/// Converted in the same way as pFireAnimTime: the hit lands 0.3 s after the Melee animation
	/// starts.
	/// </summary>
	float pMeleeAnimAttackTime = 0.3f;

	
	
	
	/// <summary>
	/// Looks up this enemy's property table by name in the shared data. A zero-length walk point
	/// (squared magnitude up to 0.1) is not stored, so a zero vector means no initial walk.
	/// </summary>
	public override void Init( string anEnemy, Vector3 aWalkToPos )
	{
		pEnemyType = "HuggyBear";
		pProps = Data.Shared["Enemies"].d[anEnemy].d;
		
		if(aWalkToPos.sqrMagnitude > 0.1f) {
			pInitialMoveToPoint = aWalkToPos;
		}
	}
	
	
	
	
	protected override void SpecificFloatStart()
	{
		// These clips play once and do not loop, so a death pose or stagger ends instead of
		// repeating.
		pAnimMesh.animation[ "DieFront" ].wrapMode = WrapMode.Once;
		pAnimMesh.animation[ "DieBack" ].wrapMode = WrapMode.Once;
		pAnimMesh.animation[ "DieHeadShot" ].wrapMode = WrapMode.Once;
		for (int i = 1; i <= 3; ++i){
			pAnimMesh.animation[ "Hit"+i ].wrapMode = WrapMode.Once;
		}
		
		pAnimMesh.animation[ "Run" ].speed = 1.1f;
		// Turns clip lengths into countdown start values, then turns the release offsets into the
		// timer values at which the throw and the hit happen.
		pConstFireAnim = pAnimMesh.animation[ "Fire" ].length - 0.25f*ANIMSPEEDMULTIPLIER;
		pFireAnimTime = pConstFireAnim - pFireAnimTime;
		pConstMeleeAnim = pAnimMesh.animation[ "Melee" ].length - 0.25f*ANIMSPEEDMULTIPLIER;
		pMeleeAnimAttackTime = pConstMeleeAnim - pMeleeAnimAttackTime;
		
		// This bone is where berries spawn and aim from. Transform.Find returns null if this
		// hierarchy path does not match the model.
		pRightHand = pAnimMesh.transform.Find("HuggyBearRoot/HuggyBearBip/HuggyBearBip Pelvis/HuggyBearBip Spine/HuggyBearBip Neck/HuggyBearBip R Clavicle/HuggyBearBip R UpperArm/HuggyBearBip R Forearm/HuggyBearBip R Hand");
	
		// set our initial action to be walking if we've been given a walk to point
		if(pInitialMoveToPoint.y > -998) {
			MoveToPoint(pInitialMoveToPoint, pMoveSpeed);
			pAnimMesh.animation.Play( "Walk" );
			pState = STATE.INITMOVE;	
			
		} else if(!pPatrolling) {
			
			pAnimMesh.animation.Play("Idle");
		} else {
			pAnimMesh.animation.Play("Walk");
		}
	}
	
	/* Idle   -> RunToPlayer or IdleAndFire or WalkToPlayer
	 * Init   -> RunToPlayer or IdleAndFire or Idle or WalkToPlayer
	 * Walk   -> RunToPlayer or IdleAndFire or WalkToPlayer or Idle
	 * Fire   -> Idle RunToPlayer WalkToPlayer
	 * Run    -> IdleAndFire MeleeAttack WalkToPlayer RunToPlayer
	 * Evade  -> same as init
	*/
	void ReEvaluateState( bool aSetState )
	{
		// took a hit while not currently in an animation state
		if( pHitSignal )
		{
			ToHitState();
		}
		else if( pCanSeePlayer && !pIsPlayerDead ) {
			
			// Ranges are compared squared. Inside melee range the enemy runs at the player;
			// between melee and ranged range it throws if the cooldown is ready and walks
			// otherwise; beyond ranged range it walks.
			if( pDistToPlayerSQR <= pRangedRangeSQR )
			{
				if( pDistToPlayerSQR <= pMeleeRangeSQR )
				{
					
					if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) )
					{
						// Voice lines play only when aSetState is false, which is the per-frame
						// call from IDLE. Random.Range with ints excludes the maximum, so this
						// picks 1 or 2.
						if( !aSetState ) Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearApproach"+UnityEngine.Random.Range(1,3),gameObject);
						pAnimMesh.animation.CrossFade( "Run", 0.2f );
						pState = STATE.RUNTOPLAYER;
					}
					else
					{
						SpecificFloatPathBlocked();
						
					}
				}
				else
				{
					if( pFireCooldown < 0 )
					{
						if( !aSetState ) Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearDetection"+UnityEngine.Random.Range(1,4),gameObject);
						StopMovement();
						PrepareThrowBerry();
						pOrientToPlayer = true;
						pState = STATE.IDLEANDFIRE;
					}
					else
					{
						if( MoveToGameObject( pPlayerGO, pMoveSpeed ) )
						{						
							if( !aSetState ) Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearDetection"+UnityEngine.Random.Range(1,4),gameObject);
							pAnimMesh.animation.CrossFade( "Walk", 0.2f );
							pState = STATE.WALKTOPLAYER;
						}
						else
						{
							
							SpecificFloatPathBlocked();
						}
					}
				}
			}
			else
			{
				if( MoveToGameObject( pPlayerGO, pMoveSpeed ) )
				{					
					if( !aSetState ) Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearDetection"+UnityEngine.Random.Range(1,4),gameObject);
					
					pAnimMesh.animation.CrossFade( "Walk", 0.2f );
					pState = STATE.WALKTOPLAYER;
				}
				else
				{					
					SpecificFloatPathBlocked();
				}
			}
		}
		else if (aSetState)
		{			
			// When called from IDLE (aSetState false) and the player is not seen, nothing changes
			// and the enemy stays idle.
			CannotSeePlayerOrPlayerDead();
		}
	}
	
	
	
	protected override void SpecificFloatUpdate()
	{
		// Ticks in every state, so the cooldown also runs down during hits and movement.
		if( pFireCooldown >= 0 ) pFireCooldown -= Time.deltaTime;
		
		switch (pState) {
		case STATE.IDLE:
			
			ReEvaluateState( false );
			
			// Leaving IDLE for any reason ends patrolling.
			if( pState != STATE.IDLE ) pPatrolling = false;
			
			break;
		
		case STATE.WALKTOPLAYER:
			
			if( pHitSignal )
			{
				ToHitState();
			}
			else if( pCanSeePlayer && !pIsPlayerDead ) {
				
				if( pDistToPlayerSQR <= pRangedRangeSQR) {
					
					
					if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
						
						if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) )
						{						
							Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearApproach"+UnityEngine.Random.Range(1,3),gameObject);
							pAnimMesh.animation.CrossFade( "Run", 0.2f );
							pState = STATE.RUNTOPLAYER;
						}
						else
						{
							// Blocked in melee range: switches to IDLEANDFIRE without preparing a
							// throw, so that state's next decision picks the action.
							StopMovement();
							pOrientToPlayer = true;
							pState = STATE.IDLEANDFIRE;
						}
					}
					else
					{						
						// If the cooldown is not ready, or the player is beyond ranged range,
						// there is no branch and the walk continues.
						if( pFireCooldown < 0 )
						{					
							StopMovement();
							PrepareThrowBerry();
							pOrientToPlayer = true;
							pState = STATE.IDLEANDFIRE;
						}
					}
				}
			}
			else
			{
				CannotSeePlayerOrPlayerDead();
			}
			break;
		
		case STATE.IDLEANDFIRE:
			
			if( pHitSignal )
			{
				ToHitState();
			}
			else
			{
				// Decisions are made only when no throw animation is playing. A throw prepared
				// below sets the timer, so the countdown under it starts on the same frame.
				if( pFireAnimTimer < 0 )
				{
					if( pCanSeePlayer && !pIsPlayerDead ) {
						
						// While the cooldown is still running the enemy repositions; once it is
						// ready the else branch throws again without moving.
						if( pFireCooldown >= 0 )
						{					
							
							if( pDistToPlayerSQR > pRangedRangeSQR) {
								
								
								if( MoveToGameObject( pPlayerGO, pMoveSpeed ) )
								{	
									pAnimMesh.animation.CrossFade( "Walk", 0.2f );
									pOrientToPlayer = false;
									pState = STATE.WALKTOPLAYER;
								}
								else
								{
									SpecificFloatPathBlocked();
								}
							}
							else if ( pDistToPlayerSQR <= pMeleeRangeSQR)
							{
								if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) )
								{						
									Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearApproach"+UnityEngine.Random.Range(1,3),gameObject);
									pAnimMesh.animation.CrossFade( "Run", 0.2f );
									pOrientToPlayer = false;
									pState = STATE.RUNTOPLAYER;
								}
							}
							else
							{							
								if( MoveToGameObject( pPlayerGO, pMoveSpeed ) )
								{	
									pAnimMesh.animation.CrossFade( "Walk", 0.2f );
									pOrientToPlayer = false;
									pState = STATE.WALKTOPLAYER;
								}
								else
								{
									SpecificFloatPathBlocked();
								}
							}
						}
						else
						{
							// don't move while throwing the berry
							PrepareThrowBerry();
						}
					}
					else
					{		
						CannotSeePlayerOrPlayerDead();
					}
				}
				if( pFireAnimTimer >= 0 )
				{
					float oldTime = pFireAnimTimer;
					pFireAnimTimer -= Time.deltaTime;
					// Fires exactly once, on the frame the timer passes the release point. For
					// example, with a release point of 1.2, a step from 1.22 to 1.19 throws, and
					// the next step from 1.19 to 1.16 does not.
					if( pFireAnimTimer < pFireAnimTime && pFireAnimTime < oldTime )
					{
						ActualThrowBerry();
					}
					if( pFireAnimTimer < 0 )
					{
						pAnimMesh.animation.CrossFade( "Idle", 0.2f );
					}
				}
				
			}
			break;
		
		case STATE.RUNTOPLAYER:
			
			if( pHitSignal )
			{
				ToHitState();
			}
			else if( pCanSeePlayer && !pIsPlayerDead ) {
				
				// Within attack range the enemy stops to swing. Between attack range and melee
				// range, or beyond ranged range, no branch matches and it keeps running.
				if( pDistToPlayerSQR <= pConstMeleeAttackRangeSQR )
				{
					StopMovement();
					pOrientToPlayer = true;
					// The first swing starts once pMeleeAttackCooldown is below zero. Entering
					// with a value of 0, it ticks one frame first and then swings.
					pState = STATE.MELEEATTACK;
					
				}
				else if( pDistToPlayerSQR > pMeleeRangeSQR && pDistToPlayerSQR <= pRangedRangeSQR )
				{	
					if( pFireCooldown < 0 )
					{
						StopMovement();
						PrepareThrowBerry();
						pOrientToPlayer = true;
						pState = STATE.IDLEANDFIRE;
					}
					else
					{					
						if( MoveToGameObject( pPlayerGO, pMoveSpeed ) )
						{	
							pAnimMesh.animation.CrossFade( "Walk", 0.2f );
							pState = STATE.WALKTOPLAYER;
						}
						else
						{
							SpecificFloatPathBlocked();
						}
					}				
				}
			}
			else
			{
				
				CannotSeePlayerOrPlayerDead();
			}
			break;
		
		case STATE.MELEEATTACK:
			
			if( pHitSignal )
			{
				ToHitState();
			}
			else
			{
				if( pMeleeAnimTimer < 0 )
				{
					if( !pIsPlayerDead )
					{					
						// The literal 4 is a squared distance, which is 2 units. Closer than that,
						// swings continue whether or not the player is visible.
						if( pDistToPlayerSQR > 4 )
						{
							if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) )
							{
								// Zeroing this makes the next MELEEATTACK start its first swing
								// after one frame.
								pMeleeAttackCooldown = 0;
								pOrientToPlayer = false;
								Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearApproach"+UnityEngine.Random.Range(1,3),gameObject);
								pAnimMesh.animation.CrossFade( "Run", 0.2f );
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
				if( pMeleeAnimTimer >= 0 )
				{
					float oldTime = pMeleeAnimTimer;
					pMeleeAnimTimer -= Time.deltaTime;
					// Same single-crossing check as the berry release, so damage is applied once
					// per swing.
					if( pMeleeAnimTimer < pMeleeAnimAttackTime && pMeleeAnimAttackTime < oldTime )
					{
						ActualMeleeAttack();
					}
					if( pMeleeAnimTimer < 0 )
					{
						pAnimMesh.animation.CrossFade( "Idle", 0.2f );
					}
				}
				if( pMeleeAttackCooldown < 0 )
				{
					PrepareMeleeAttack();
				}
				else
				{
					pMeleeAttackCooldown -= Time.deltaTime;
				}
			}
			break;
		
		case STATE.INITMOVE:
		// Only hits are handled here. These states end through ToHitState or the overridden
		// callbacks below, such as SpecificFloatTargetReached and SpecificFloatEvasionComplete.
		case STATE.EVADE:
			
			if( pHitSignal )
			{
				ToHitState();
			}
			break;
		
		case STATE.HIT:
			if( pHitSignal )
			{
				// A new hit restarts the stagger only when less than 0.05 s of it remains. While
				// the signal is set, pHitTime does not count down.
				if( pHitTime < 0.05f )
				{
					ToHitState(); // resets hit anim
				}
			}
			else
			{
				pHitTime -= Time.deltaTime;
				if( pHitTime < 0 )
				{
					ReEvaluateState( true );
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
	/// Only starts the animation and arms the timers. The berry itself is launched later by
	/// ActualThrowBerry.
	/// </summary>
	void PrepareThrowBerry()
	{		
		pAnimMesh.animation.CrossFade( "Fire", 0.2f );
		pFireAnimTimer = pConstFireAnim;
		pFireCooldown =  pWeaponCooldown;
	}
	
	void ActualThrowBerry()
	{
		Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearFire"+UnityEngine.Random.Range(1,4),gameObject,true);
		Scripts.audioManager.PlaySFX("HuggyBear","HuggyBearFireEffect",gameObject);
		GameObject berry = Loader.LoadGameObject("Shared","Projectiles/Projectile_Berry_Prefab");
		

		berry.layer = LayerMask.NameToLayer("Throwable");
		berry.transform.position = pRightHand.position;
		
		// Aims one unit above the player's pivot, starting from the hand.
		Vector3 dir = pPlayerGO.transform.position + Vector3.up - pRightHand.position;
		dir.Normalize();
		
		// pFireAccuracy is the chance of a straight shot. For example, at 0.8 about one throw in
		// five adds a random offset of length 0.01 to 0.05 to the unit direction.
		if( UnityEngine.Random.value > pFireAccuracy )
		{
			dir += UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.01f,0.05f );
		}
		
		berry.transform.rotation = Quaternion.LookRotation(dir);
		BerryScript berryScript = berry.AddComponent<BerryScript>();
		
		
		// After LookRotation, forward equals the normalised, possibly offset, direction.
		berryScript.Initialize( pRangedDamage, berry.transform.forward, pProjectile );
	}
	
	void PrepareMeleeAttack()
	{		
		pAnimMesh.animation.CrossFade( "Melee", 0.2f );
		pMeleeAnimTimer = pConstMeleeAnim;
		// The gap between swings is a fixed 1.5 s, whatever the length of the animation.
		pMeleeAttackCooldown = 1.5f;
		Scripts.audioManager.PlaySFX("HuggyBear","HuggyBearMelee"+UnityEngine.Random.Range(1,3),gameObject );
		
	}
	
	void ActualMeleeAttack()
	{
		// only damage if position is close to this enemy
		if( pDistToPlayerSQR <= pConstMeleeAttackRangeSQR )
		{
			float yDiff = pPlayerGO.transform.position.y - transform.position.y;
			// With pScale 1, the player must be between 1.7 units below and 2 units above this
			// enemy.
			if( yDiff > -1.7f && yDiff < 2*pScale )
			{
				// DontRequireReceiver means no error if nothing on the player handles Damage.
				pPlayerGO.BroadcastMessage("Damage",pMeleeDamage,SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	
	
	
	/// <summary>
	/// If the player is dead the enemy goes idle. If the player is within notice range, the enemy
	/// walks toward them even when unseen. Otherwise it goes idle.
	/// </summary>
	void CannotSeePlayerOrPlayerDead()
	{
		if( pIsPlayerDead )
		{
			StopMovement();
			pAnimMesh.animation.CrossFade( "Idle", 0.2f );
			pState = STATE.IDLE;
		}
		else if( pDistToPlayerSQR <= pNoticeRangeSQR )
		{
			if( MoveToGameObject( pPlayerGO, pMoveSpeed ) )
			{	
				pAnimMesh.animation.CrossFade( "Walk", 0.2f );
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
			pAnimMesh.animation.CrossFade( "Idle", 0.2f );
			pState = STATE.IDLE;
		}
	}
	
	void ToHitState()
	{		
		// Hit voice lines are rate-limited by real time, which does not scale with Time.timeScale.
		if( Time.realtimeSinceStartup - pPlayerLastHitSound > MINHITSOUNDLENGTH )
		{
			pPlayerLastHitSound = Time.realtimeSinceStartup;
			Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearHit"+(pNextHitAnim+1),gameObject);
		}
		StopMovement();
		pAnimMesh.animation.CrossFade( "Hit"+(pNextHitAnim+1), 0.05f );
		// Cycles through 0, 1, 2, so Hit1 to Hit3 play in turn. For example, a value of 2 plays
		// Hit3 and then wraps to 0.
		pNextHitAnim = (pNextHitAnim += 1)%3;
		pHitTime = HITLENGTH;
		
		pState = STATE.HIT;
	}
	
	/// <summary>
	/// If the player is seen and within ranged range, the enemy stands and throws when the cooldown
	/// is ready, or idles facing the player. Otherwise it tries an evasive move, and idles if that
	/// also fails.
	/// </summary>
	protected override void SpecificFloatPathBlocked()
	{
		if( pCanSeePlayer && pDistToPlayerSQR <= pRangedRangeSQR) {
		
			if( pFireCooldown < 0 )
			{					
				StopMovement();
				PrepareThrowBerry();				
				
			}
			else
			{
				pAnimMesh.animation.CrossFade( "Idle", 0.2f );
			}
			pOrientToPlayer = true;
			pState = STATE.IDLEANDFIRE;
			return;
		}

		if( DoEvasiveAction( transform.forward ) )
		{
			Vector3 evasiveOffset = pEvasivePosition - transform.position;
			evasiveOffset.y = 0;
			// Flattening the offset and taking its sign along the right axis picks the strafe
			// clip. A negative result means the evasive point is to the left.
			if( Vector3.Dot(transform.right, evasiveOffset) < 0 )
			{
				pAnimMesh.animation.CrossFade( "StrafeLeft", 0.2f );
			}
			else
			{
				pAnimMesh.animation.CrossFade( "StrafeRight", 0.2f );
			}
			pState = STATE.EVADE;
		}
		else
		{
			StopMovement();
			pAnimMesh.animation.CrossFade( "Idle", 0.2f );
			pState = STATE.IDLE;
		}
	}
	
	/// <summary>
	/// Uses the same range logic as ReEvaluateState, with two differences. Approach lines always
	/// play. A blocked walk within ranged range idles facing the player instead of calling the
	/// blocked-path handler.
	/// </summary>
	protected override void SpecificFloatEvasionComplete()
	{
		if( pCanSeePlayer && !pIsPlayerDead ) {
			
			if( pDistToPlayerSQR <= pRangedRangeSQR) {
				
				if( pDistToPlayerSQR <= pMeleeRangeSQR ) {
					
					if( MoveToGameObject( pPlayerGO, pMeleeRunSpeed ) )
					{						
						Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearApproach"+UnityEngine.Random.Range(1,3),gameObject);
						pAnimMesh.animation.CrossFade( "Run", 0.2f );
						pState = STATE.RUNTOPLAYER;
					}
					else
					{
						SpecificFloatPathBlocked();
					}
				}
				else
				{
					if( pFireCooldown < 0 )
					{						
						StopMovement();
						PrepareThrowBerry();
						pOrientToPlayer = true;
						pState = STATE.IDLEANDFIRE;
					}
					else
					{						
						if( MoveToGameObject( pPlayerGO, pMoveSpeed ) )
						{	
							pAnimMesh.animation.CrossFade( "Walk", 0.2f );
							pState = STATE.WALKTOPLAYER;
						}
						else
						{
							StopMovement();
							pAnimMesh.animation.CrossFade( "Idle", 0.2f );
							pOrientToPlayer = true;
							pState = STATE.IDLEANDFIRE;
						}
					}
				}
			}
			else
			{
				if( MoveToGameObject( pPlayerGO, pMoveSpeed ) )
				{	
					pAnimMesh.animation.CrossFade( "Walk", 0.2f );
					pState = STATE.WALKTOPLAYER;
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
	
	/// <summary>
	/// Reaching a move target, such as the initial walk point, hands control back to the state
	/// evaluation.
	/// </summary>
	protected override void SpecificFloatTargetReached()
	{
		ReEvaluateState( true );
	}
	
	
	protected override void SpecificFloatDie( bool aGibbed, bool aDeathSound )
	{
		// A gibbed death skips the death animation. Otherwise a headshot gets its own clip, and
		// other deaths pick front or back with even odds.
		if( !aGibbed ) {
			if( pHeadShot )
			{
				pAnimMesh.animation.CrossFade( "DieHeadShot", 0.1f );
			}
			else
			{
				pAnimMesh.animation.CrossFade( UnityEngine.Random.value < 0.5f ? "DieFront" : "DieBack", 0.2f );
			}
		}
		if( aDeathSound ) Scripts.levelScript.EnemyTalk("HuggyBear","HuggyBearDeath"+UnityEngine.Random.Range(1,4),gameObject,true);
		pState = STATE.DYING;

	}
	
	public override void PlayTauntSound()
	{
		// Int Range(1,5) picks taunts 1 to 4.
		Scripts.audioManager.PlaySFX("HuggyBear","HuggyBearTaunt"+UnityEngine.Random.Range(1,5),gameObject);
	}
	
	
}
