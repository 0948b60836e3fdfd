/*
 * Runs a flying ranged enemy that hovers to an optional start point, turns to face the player and
 * fires arrows from its right hand. Damage reported through Damage is summed during a frame and
 * applied once in SpecificUpdate, which then raises a hit signal that the state machine turns into
 * a short hit reaction. SpecificUpdate owns state changes and animation, while FixedUpdate handles
 * physics: keeping the body upright, pushing it toward the start point and turning it toward the
 * player. SpecificStart must run before either, since both use the mesh, hand bone and cached
 * speed it sets up. Death spawns gibs and removes the mesh, rigidbody and colliders.
 */
using System;
using UnityEngine;
public class GiantCherubScript : EnemyScript
{
	/// <summary>
	/// IDLE, INITMOVE, AIMING, IDLEANDFIRE and HIT each react to a raised hit signal by entering
	/// the hit reaction.
	/// </summary>
	public enum STATE
	{
		IDLE,
		INITMOVE,
		MOVEINRANGE,
		AIMING,
		IDLEANDFIRE,
		HIT,
		DYING,
		DEAD
	}
	public GiantCherubScript.STATE pState;
	/// <summary>
	/// Applied to every animation clip in SpecificStart; the death clips are then set to
	/// DEATHANIMSPEEDMULTIPLIER instead.
	/// </summary>
	private static float ANIMSPEEDMULTIPLIER = 1.5f;
	private static float DEATHANIMSPEEDMULTIPLIER = 1f;
	private GameObject pAnimMesh;
	private float pFireCooldown;
	/// <summary>
	/// Overwritten in SpecificStart with the fire clip length minus 0.75 times ANIMSPEEDMULTIPLIER;
	/// it is the full countdown for one fire animation.
	/// </summary>
	private float pConstFireAnim = 1f;
	/// <summary>
	/// Starts as the 0.7 s delay after the fire animation begins at which the arrow is released,
	/// and SpecificStart turns it into the countdown value at which that happens.
	/// </summary>
	private float pFireAnimTime = 0.7f;
	/// <summary>
	/// Counts down from pConstFireAnim during a shot; a negative value means no fire animation is
	/// running.
	/// </summary>
	private float pFireAnimTimer;
	private bool pAimToPlayer = true;
	private Vector3 pDesiredVelocity = Vector3.zero;
	private Transform pRightHand;
	private bool pSawPlayerBefore;
	private Vector3 pLastDamageDirection = Vector3.zero;
	protected float pHitTime;
	protected static float HITLENGTH = 0.1f;
	protected bool pHitSignal;
	/// <summary>
	/// Index of the next hit clip, cycling 0, 1, 2 so Hit1, Hit2 and Hit3 play in turn.
	/// </summary>
	protected int pNextHitAnim;
	protected float pPlayerLastHitSound;
	/// <summary>
	/// Minimum real-time gap in seconds between hit sounds, so rapid hits do not stack audio.
	/// </summary>
	protected static float MINHITSOUNDLENGTH = 0.2f;
	/// <summary>
	/// Sum of damage received since the last SpecificUpdate; it is applied and cleared there once
	/// per frame.
	/// </summary>
	protected float pAccumulatedDamage;
	protected float pAccumulatedHeadDamage;
	/// <summary>
	/// Squared move speed, cached in SpecificStart so FixedUpdate can compare it with the squared
	/// velocity.
	/// </summary>
	private float pMoveSpeedSqr = 1f;
	protected float pTimer;
	private float pActualYawAngle;
	/// <summary>
	/// Loads the enemy's property table by name; a walk-to point with squared length 0.1 or less,
	/// such as Vector3.zero, leaves pInitialMoveToPoint as it was.
	/// </summary>
	public override void Init(string anEnemy, Vector3 aWalkToPos)
	{
		this.pEnemyType = "Cherub";
		this.pProps = Data.Shared["Enemies"].d[anEnemy].d;
		if (aWalkToPos.sqrMagnitude > 0.1f)
		{
			this.pInitialMoveToPoint = aWalkToPos;
		}
	}
	protected override void SpecificStart()
	{
		base.transform.localScale = new Vector3(this.pScale, this.pScale, this.pScale);
		base.rigidbody.useGravity = false;
		this.pAnimMesh = Loader.LoadGameObject(this.pEnemyType, this.pProps["Model"].s + "_Prefab");
		// The prefab's own height is kept as the local offset under this object, and the 180
		// degree yaw turns the mesh to face this transform's forward axis.
		float y = this.pAnimMesh.transform.position.y;
		this.pAnimMesh.transform.parent = base.transform;
		this.pAnimMesh.transform.localPosition = new Vector3(0f, y, 0f);
		this.pAnimMesh.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		this.pAnimMesh.transform.localScale = Vector3.one;
		this.pAnimMesh.animation.wrapMode = WrapMode.Loop;
		this.pAnimMesh.animation.Play("Idle");
		foreach (AnimationState animationState in this.pAnimMesh.animation)
		{
			animationState.speed = GiantCherubScript.ANIMSPEEDMULTIPLIER;
		}
		if (this.pAnimMesh.animation["DieFront"] != null)
		{
			this.pAnimMesh.animation["DieFront"].speed = GiantCherubScript.DEATHANIMSPEEDMULTIPLIER;
		}
		if (this.pAnimMesh.animation["DieBack"] != null)
		{
			this.pAnimMesh.animation["DieBack"].speed = GiantCherubScript.DEATHANIMSPEEDMULTIPLIER;
		}
		this.pAnimMesh.animation["DieFront"].wrapMode = WrapMode.Once;
		this.pAnimMesh.animation["DieBack"].wrapMode = WrapMode.Once;
		this.pAnimMesh.animation["DieHeadShot"].wrapMode = WrapMode.Once;
		for (int i = 1; i <= 3; i++)
		{
			this.pAnimMesh.animation["Hit" + i].wrapMode = WrapMode.Once;
		}
		// Example: a 3 s fire clip gives pConstFireAnim 3 - 1.125 = 1.875 and pFireAnimTime 1.875
		// - 0.7 = 1.175, so the arrow leaves 0.7 s after the timer starts and Idle returns after
		// 1.875 s. The next line depends on pFireAnimTime still holding its 0.7 initial value.
		this.pConstFireAnim = this.pAnimMesh.animation["Fire"].length - 0.75f * GiantCherubScript.ANIMSPEEDMULTIPLIER;
		this.pFireAnimTime = this.pConstFireAnim - this.pFireAnimTime;
		// Arrows spawn at this bone's position, so ActualFireArrow depends on this path matching
		// the model's hierarchy.
		this.pRightHand = this.pAnimMesh.transform.Find("CherubRoot/CherubBip/CherubBip Pelvis/CherubBip Spine/CherubBip Neck/CherubBip R Clavicle/CherubBip R UpperArm/CherubBip R Forearm/CherubBip R Hand");
		base.rigidbody.angularDrag = 1.5f;
		base.rigidbody.drag = 1f;
		// A start point above -998 means a walk-to target is in use; the enemy flies there in
		// INITMOVE while FixedUpdate pushes it toward the point.
		if (this.pInitialMoveToPoint.y > -998f)
		{
			this.pAnimMesh.animation.Play("Fly");
			this.pState = GiantCherubScript.STATE.INITMOVE;
		}
		else
		{
			this.pAnimMesh.animation.Play("Idle");
		}
		this.pMoveSpeedSqr = this.pMoveSpeed * this.pMoveSpeed;
	}
	/// <summary>
	/// Gives the signed horizontal angle in degrees from world forward to the player, negative when
	/// the player lies toward -x; a player offset of (-1, 0, 1) gives -45.
	/// </summary>
	private void CalculateActualAngles()
	{
		Vector3 toPlayer = this.pPlayerGO.transform.position - base.transform.position;
		Vector3 flatToPlayer = new Vector3(toPlayer.x, 0f, toPlayer.z);
		this.pActualYawAngle = Vector3.Angle(Vector3.forward, flatToPlayer);
		if (flatToPlayer.x < 0f)
		{
			this.pActualYawAngle = -this.pActualYawAngle;
		}
	}
	protected override void SpecificUpdate()
	{
		// A positive damage sum either kills the enemy or sets the notice range to 1000 and raises
		// the hit signal for the state switch below. Both sums are cleared each frame so damage is
		// not applied twice.
		if (!this.pDead)
		{
			if (this.pAccumulatedDamage > 0f)
			{
				this.pHealth -= this.pAccumulatedDamage;
				if (this.pHealth <= 0f)
				{
					this.Die(true);
				}
				else
				{
					this.pNoticeRange = 1000f;
					this.pNoticeRangeSQR = this.pNoticeRange * this.pNoticeRange;
					this.pHitSignal = true;
				}
			}
			else
			{
				this.pHitSignal = false;
			}
			this.pAccumulatedDamage = 0f;
			this.pAccumulatedHeadDamage = 0f;
		}
		// The cooldown keeps falling until it goes negative, which AIMING and IDLEANDFIRE read as
		// ready to fire.
		if (this.pFireCooldown >= 0f)
		{
			this.pFireCooldown -= Time.deltaTime;
		}
		switch (this.pState)
		{
		case GiantCherubScript.STATE.IDLE:
			if (this.pHitSignal)
			{
				this.ToHitState();
				return;
			}
			if (this.pCanSeePlayer)
			{
				if (!this.pSawPlayerBefore)
				{
					this.pSawPlayerBefore = true;
					Scripts.levelScript.EnemyTalk("Cherub", "CherubDetection" + UnityEngine.Random.Range(1, 4), base.gameObject);
				}
				// Attacks only when the squared distance lies between the melee and ranged squared
				// ranges, both ends included.
				if (this.pDistToPlayerSQR <= this.pRangedRangeSQR && this.pMeleeRangeSQR <= this.pDistToPlayerSQR)
				{
					this.pState = GiantCherubScript.STATE.AIMING;
					return;
				}
			}
			break;
		case GiantCherubScript.STATE.INITMOVE:
			if (this.pHitSignal)
			{
				this.ToHitState();
				return;
			}
			// Arrival within a squared distance of 2, about 1.41 units, ends the initial flight.
			if ((this.pInitialMoveToPoint - base.transform.position).sqrMagnitude <= 2f)
			{
				this.pState = GiantCherubScript.STATE.IDLE;
				return;
			}
			break;
		case GiantCherubScript.STATE.AIMING:
			if (this.pHitSignal)
			{
				this.ToHitState();
				return;
			}
			// Fires only once the cooldown is spent and the flat forward direction is within 1
			// degree of the player direction; FixedUpdate's yaw torque does the turning.
			if (this.pDistToPlayerSQR <= this.pRangedRangeSQR && this.pMeleeRangeSQR <= this.pDistToPlayerSQR && this.pFireCooldown <= 0f)
			{
				Vector3 toPlayer = this.pPlayerGO.transform.position - base.transform.position;
				Vector2 flatToPlayer = new Vector2(toPlayer.x, toPlayer.z);
				flatToPlayer.Normalize();
				Vector2 flatForward = new Vector2(base.transform.forward.x, base.transform.forward.z);
				float angle = Vector2.Angle(flatForward, flatToPlayer);
				if (angle < 1f)
				{
					this.pState = GiantCherubScript.STATE.IDLEANDFIRE;
					return;
				}
			}
			break;
		case GiantCherubScript.STATE.IDLEANDFIRE:
			if (this.pHitSignal)
			{
				this.ToHitState();
				return;
			}
			// With no animation running, a visible living player starts a new shot once the
			// cooldown goes negative; otherwise the enemy falls back to IDLE.
			if (this.pFireAnimTimer < 0f)
			{
				if (this.pCanSeePlayer && !this.pIsPlayerDead)
				{
					if (this.pFireCooldown >= 0f)
					{
						return;
					}
					this.PrepareFireArrow();
				}
				else
				{
					this.pState = GiantCherubScript.STATE.IDLE;
				}
			}
			if (this.pFireAnimTimer >= 0f)
			{
				// The arrow is released on the single frame where the countdown crosses
				// pFireAnimTime, comparing before and after the decrement so it fires once per
				// animation even with large frame steps.
				float lastFireAnimTimer = this.pFireAnimTimer;
				this.pFireAnimTimer -= Time.deltaTime;
				if (this.pFireAnimTimer < this.pFireAnimTime && this.pFireAnimTime < lastFireAnimTimer)
				{
					this.ActualFireArrow();
				}
				if (this.pFireAnimTimer < 0f)
				{
					this.pAnimMesh.animation.CrossFade("Idle", 0.2f);
				}
			}
			break;
		case GiantCherubScript.STATE.HIT:
			// A new hit restarts the reaction only in the last 0.05 s of the 0.1 s HITLENGTH;
			// either way the countdown pauses on frames with a hit.
			if (this.pHitSignal)
			{
				if (this.pHitTime < 0.05f)
				{
					this.ToHitState();
				}
				return;
			}
			this.pHitTime -= Time.deltaTime;
			if (this.pHitTime < 0f)
			{
				this.pAnimMesh.animation.CrossFade("Idle", 0.2f);
				this.pState = GiantCherubScript.STATE.IDLE;
				return;
			}
			break;
		case GiantCherubScript.STATE.DYING:
			// Removes the object once pTimer runs out; until then the mesh sinks 3 units per
			// second.
			this.pTimer -= Time.deltaTime;
			if (this.pTimer <= 0f)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			if (this.pAnimMesh != null)
			{
				this.pAnimMesh.transform.localPosition -= new Vector3(0f, 3f * Time.deltaTime, 0f);
				return;
			}
			break;
		case GiantCherubScript.STATE.DEAD:
			break;
		default:
			return;
		}
	}
	private void FixedUpdate()
	{
		if (this.pDead)
		{
			return;
		}
		// The cross product of the current up and world up is the axis that turns the body back
		// upright, so tilts over 1 degree get a corrective torque.
		if (Vector3.Angle(base.transform.up, Vector3.up) > 1f)
		{
			Vector3 torque = Vector3.Cross(base.transform.up, Vector3.up);
			base.rigidbody.AddTorque(torque * 2f);
		}
		if (this.pInitialMoveToPoint.y > -998f)
		{
			Vector3 toMovePoint = this.pInitialMoveToPoint - base.transform.position;
			// Force is added only while farther than about 1.41 units and slower than pMoveSpeed,
			// which caps the speed the push can build.
			if (toMovePoint.sqrMagnitude > 2f && base.rigidbody.velocity.sqrMagnitude < this.pMoveSpeedSqr)
			{
				base.rigidbody.AddForceAtPosition(toMovePoint.normalized * this.pMoveSpeed, base.rigidbody.worldCenterOfMass);
			}
			// Damps velocity within 5 units of the target, harder within 3 units.
			if (toMovePoint.sqrMagnitude < 25f)
			{
				if (toMovePoint.sqrMagnitude > 9f)
				{
					base.rigidbody.velocity *= 0.9f;
				}
				else
				{
					base.rigidbody.velocity *= 0.8f;
				}
			}
		}
		if (this.pAimToPlayer)
		{
			Vector3 toPlayer = this.pPlayerGO.transform.position - base.transform.position;
			Vector2 flatToPlayer = new Vector2(toPlayer.x, toPlayer.z);
			flatToPlayer.Normalize();
			Vector2 flatForward = new Vector2(base.transform.forward.x, base.transform.forward.z);
			float angle = Vector2.Angle(flatForward, flatToPlayer);
			// Within 1 degree no torque is applied; the sign of the dot with the flat right vector
			// picks the turning direction about world up. Beyond 5 degrees the torque is pScale,
			// and between 1 and 5 degrees it is pScale times the angle in degrees.
			if (angle > 1f)
			{
				Vector2 flatRight = new Vector2(base.transform.right.x, base.transform.right.z);
				if (Vector2.Dot(flatRight, flatToPlayer) > 0f)
				{
					if (angle > 5f)
					{
						base.rigidbody.AddTorque(Vector3.up * this.pScale);
					}
					else
					{
						base.rigidbody.AddTorque(Vector3.up * this.pScale * angle);
					}
				}
				else if (angle > 5f)
				{
					base.rigidbody.AddTorque(Vector3.down * this.pScale);
				}
				else
				{
					base.rigidbody.AddTorque(Vector3.down * this.pScale * angle);
				}
			}
		}
	}
	private void ToHitState()
	{
		if (Time.realtimeSinceStartup - this.pPlayerLastHitSound > GiantCherubScript.MINHITSOUNDLENGTH)
		{
			this.pPlayerLastHitSound = Time.realtimeSinceStartup;
			// Random.Range(1, 5) picks hit sound 1 to 4.
			Scripts.audioManager.PlaySFX("Cherub", "CherubHit" + UnityEngine.Random.Range(1, 5));
		}
		// pNextHitAnim is 0-based while the clips are named from 1, so index 0 plays Hit1.
		this.pAnimMesh.animation.CrossFade("Hit" + (this.pNextHitAnim + 1), 0.05f);
		this.pNextHitAnim = (this.pNextHitAnim + 1) % 3;
		this.pHitTime = GiantCherubScript.HITLENGTH;
		this.pState = GiantCherubScript.STATE.HIT;
	}
	private void PrepareFireArrow()
	{
		// Starts the countdown that SpecificUpdate uses to time the arrow release and the return
		// to Idle, and resets the cooldown to the weapon's value.
		this.pAnimMesh.animation.CrossFade("Fire", 0.2f);
		this.pFireAnimTimer = this.pConstFireAnim;
		this.pFireCooldown = this.pWeaponCooldown;
	}
	private void ActualFireArrow()
	{
		Scripts.levelScript.EnemyTalk("Cherub", "CherubFire", base.gameObject, true);
		GameObject arrow = Loader.LoadGameObject("Shared", "Projectiles/Projectile_ArrowBig_Prefab");
		arrow.layer = LayerMask.NameToLayer("Throwable");
		arrow.transform.position = this.pRightHand.position;
		// Aims one unit above the player's position; when a random value exceeds pFireAccuracy the
		// direction is nudged by a random vector of length 0.01 to 0.05 and not renormalized.
		Vector3 aimDirection = this.pPlayerGO.transform.position + Vector3.up - this.pRightHand.position;
		aimDirection.Normalize();
		if (UnityEngine.Random.value > this.pFireAccuracy)
		{
			aimDirection += UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.01f, 0.05f);
		}
		// The extra 90 degree turn about local x makes the arrow's up axis point along the aim,
		// which is why ArrowScript gets transform.up as its direction.
		arrow.transform.rotation = Quaternion.LookRotation(aimDirection) * Quaternion.Euler(90f, 0f, 0f);
		arrow.AddComponent<ArrowScript>().Initialize(this.pRangedDamage, arrow.transform.up, this.pProjectile);
	}
	public override void PlayTauntSound()
	{
		Scripts.audioManager.PlaySFX("Cherub", "CherubTaunt", base.gameObject);
	}
	protected void Damage(DamageInfo aDamageInfo)
	{
		// Only accumulates; SpecificUpdate applies the sum. The lethal checks below use health
		// minus the damage summed so far this frame.
		this.pAccumulatedDamage += aDamageInfo.damage;
		this.pLastDamageDirection = aDamageInfo.direction;
		if (aDamageInfo.colliderName.Contains("Head"))
		{
			this.pAccumulatedHeadDamage += aDamageInfo.damage;
			// A killing submachine gun hit on a head collider adds 1000 extra head damage.
			if (aDamageInfo.type == "SubMachineGun" && this.pHealth - this.pAccumulatedDamage <= 0f)
			{
				this.pAccumulatedHeadDamage += 1000f;
			}
		}
		if (aDamageInfo.type == "SubMachineGun")
		{
			float sqrMagnitude = (base.transform.position - this.pPlayerGO.transform.position).sqrMagnitude;
			// A killing submachine gun hit within 7 units (squared 49) adds 100 extra damage.
			if (sqrMagnitude < 49f && this.pHealth - this.pAccumulatedDamage <= 0f)
			{
				this.pAccumulatedDamage += 100f;
			}
		}
	}
	public override EnemyScript.BulletHitType SpecificBulletHit(DamageInfo aDamageInfo)
	{
		return EnemyScript.BulletHitType.FLESH;
	}
	private void Die(bool anApplyScore)
	{
		// Guards against running death twice if more damage arrives.
		if (this.pDead)
		{
			return;
		}
		this.pHealth = -1f;
		this.pDead = true;
		Scripts.interfaceScript.DestroyMapIcon(base.gameObject);
		GameObject gibs = Loader.LoadGameObject("Cherub", "CherubGibs_Prefab");
		if (gibs != null)
		{
			gibs.transform.position = this.pAnimMesh.transform.position;
			gibs.transform.rotation = this.pAnimMesh.transform.rotation * Quaternion.Euler(-90f, 180f, 0f);
			gibs.transform.localScale = new Vector3(this.pScale, this.pScale, this.pScale);
			// Each gib flies outward at six times its offset from the gib root, plus a small
			// upward push and random jitter, and loses its collider after 2 to 2.5 s; the whole
			// set is removed after 3 s.
			foreach (Transform gib in gibs.transform)
			{
				gib.gameObject.layer = GameData.gibsLayer;
				gib.rigidbody.velocity = (gib.position - gibs.transform.position) * 6f + Vector3.up * 1f + UnityEngine.Random.onUnitSphere * 2f;
				gib.rigidbody.angularVelocity = UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(2f, 10f);
				gib.rigidbody.angularDrag = 0.7f;
				gib.rigidbody.drag = 0.7f;
				gib.gameObject.AddComponent<ConstantForce>().force = Vector3.down * 300f;
				gib.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				gib.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");
				UnityEngine.Object.Destroy(gib.collider, 2f + UnityEngine.Random.Range(0f, 0.5f));
				GameObject blood = Loader.LoadGameObject("Shared", "Effects/BloodGibBig1");
				blood.transform.parent = gib;
				blood.transform.localPosition = Vector3.zero;
				UnityEngine.Object.Destroy(blood, blood.particleSystem.duration);
			}
			UnityEngine.Object.Destroy(gibs, 3f);
		}
		// Removing the mesh, rigidbody and every collider in children stops further hits and
		// physics; FixedUpdate already returns once pDead is set.
		UnityEngine.Object.Destroy(this.pAnimMesh);
		UnityEngine.Object.Destroy(base.rigidbody);
		Collider[] colliders = base.gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider proxyCollider in colliders)
		{
			UnityEngine.Object.Destroy(proxyCollider);
		}
		// Random.Range(1, 3) picks gib sound 1 or 2.
		Scripts.audioManager.PlaySFX("Misc/Gib" + UnityEngine.Random.Range(1, 3));
		if (anApplyScore)
		{
			// Score goes to the level only when anApplyScore is true.
			Scripts.levelScript.EnemyKilled(this.pScore, this.pHeadShot);
		}
		this.pState = GiantCherubScript.STATE.DYING;
	}
}
