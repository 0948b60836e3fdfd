/*
 * Runs a stationary enemy made of a rocket turret with a bear seated in it. The turret's health
 * lives in the base class's pHealth, while the bear has a separate 10-point pool fed by hits on
 * colliders whose names contain "Bear". Damage only records hits; SpecificUpdate applies the
 * bear's damage once per frame and then advances a state machine. That machine turns the turret
 * toward the player at fixed speeds, waits for the weapon cooldown, fires two rockets after a
 * one-second delay and eases back from recoil. Killing the bear or destroying the turret sets
 * pBearDead, which pulls the state machine into DEAD, where DestroyTurret's explosion timer drives
 * two follow-up blasts.
 */
using UnityEngine;

public class GunnerBearScript : EnemyScript
{
	/// <summary>
	/// Turn rates in degrees per second; yaw swings three times faster than pitch.
	/// </summary>
	private float pYawRotationSpeed = 30.0f;
	private float pPitchRotationSpeed = 10.0f;
	
	/// <summary>
	/// Lowest and highest pitch in degrees (x, y); a negative pitch aims above the turret.
	/// </summary>
	private Vector2 pPitchAngleLimits = new Vector2(-30.0f, 30.0f);
	
	public GunnerBearScript.STATE pState;
	
	private GameObject pTurret;
	private GameObject pGunTurret;
	private GameObject pGunTurretProxy;
	private GameObject pBearProxy;
	private GameObject pBearHeadProxy;
	private GameObject pGunnerBear;
	private Transform pTurretGun1Dummy;
	private Transform pTurretGun2Dummy;
	
	/// <summary>
	/// Target angles toward the player, refreshed by CalculateActualAngles; the pCur pair is where
	/// the turret points now and chases these.
	/// </summary>
	private float pActualYawAngle;
	private float pActualPitchAngle;
	
	private float pCurYawAngle;
	private float pCurPitchAngle;
	/// <summary>
	/// Turret local position right after a shot's recoil kick; RECUPERATE scales it back to zero.
	/// </summary>
	private Vector3 pRecoilLocalPos = Vector3.zero;

	private bool pSawPlayerBefore;
	
	private float pFireCooldown;
	
	private float pPrepareFireTimer;
	private float pRecuperateTimer;
	
	private AudioSource pMachineryAimSound;
	
	/// <summary>
	/// The bear's own health, kept apart from the turret's pHealth.
	/// </summary>
	private float pBearHealth = 10.0f;
	
	/// <summary>
	/// Damage adds to these and SpecificUpdate clears them after use, so the gib and headshot
	/// thresholds compare against a single frame's damage.
	/// </summary>
	private float pBearAccumulatedDamage;
	private float pBearAccumulatedHeadDamage;
	
	private bool pBearDead;
	private bool pBearGibbed;
	private bool pBearHeadShot;
	
	private Transform pBearNeckBone;
	private Transform pBearHeadBone;
	
	private Vector3 pLastDamageDirection = Vector3.zero;
	
	/// <summary>
	/// Set to 1 by DestroyTurret; the DEAD state counts it down to time two more explosions.
	/// </summary>
	private float pExplosionTimer;
	
	private AudioSource pHitSound;
	
	public enum STATE
	{
		IDLE,
		AIMING,
		READYTOFIRE,
		PREPAREFIRE,
		RECUPERATE,
		HIT,
		DYING,
		DEAD
	}
	
    public override void Init(string anEnemy, Vector3 aWalkToPos)
    {
        pEnemyType = "GunnerBear";
        pProps = Data.Shared["Enemies"].d[anEnemy].d;
    }

    protected override void SpecificStart()
    {
        transform.localScale = new Vector3(pScale, pScale, pScale);
		
		pTurret = Loader.LoadGameObject("GunnerBear", "GunnerBear_Prefab");
		pTurret.transform.parent = transform;
		pTurret.transform.localPosition = Vector3.zero;
		pTurret.transform.localRotation = Quaternion.identity;
		pTurret.transform.localScale = Vector3.one;
		
		Transform lDummy = GenericFunctionsScript.Search(pTurret.transform, "HuggyBearSeat_Dummy");
		
		pGunTurret = GenericFunctionsScript.Search(pTurret.transform, "GunTurret").gameObject;
		// The proxies are direct children of this object and carry the colliders that are removed
		// when the bear or turret dies.
		pGunTurretProxy = transform.Find("GunTurretProxy").gameObject;
		pBearProxy = transform.Find("BearProxy").gameObject;
		pBearHeadProxy = transform.Find("BearHeadProxy").gameObject;
		
		pTurretGun1Dummy = GenericFunctionsScript.Search(pGunTurret.transform, "GunTurretGun1_Dummy");
		pTurretGun2Dummy = GenericFunctionsScript.Search(pGunTurret.transform, "GunTurretGun2_Dummy");
		
		pGunnerBear = Loader.LoadGameObject("HuggyBear", "HuggyBear_Prefab");
		pGunnerBear.transform.parent = lDummy;
		// The bear sits on the seat dummy with a fixed offset, rotation and a 1.5 scale relative
		// to it.
		pGunnerBear.transform.localPosition = new Vector3(0.0f, 0.0f, -1.05f);
		pGunnerBear.transform.localRotation = Quaternion.Euler(-90.0f, 180.0f, 0.0f);
		pGunnerBear.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		
		// Clips loop by default; fire and death play once so the bear does not repeat them.
		pGunnerBear.animation.wrapMode = WrapMode.Loop;
		pGunnerBear.animation["TurretFire"].wrapMode = WrapMode.Once;
		pGunnerBear.animation["TurretDie"].wrapMode = WrapMode.Once;
		
		pGunnerBear.animation.Play("TurretIdle");
		
		pBearNeckBone = GenericFunctionsScript.Search(pGunnerBear.transform, "HuggyBearBip Neck");
		pBearHeadBone = GenericFunctionsScript.Search(pBearNeckBone, "HuggyBearBip Head");
		
		// The aim sound is created once here, then stopped and disabled until the turret starts
		// turning in AIMING.
		pMachineryAimSound = Scripts.audioManager.PlaySFX("GunnerBear", "GunnerBearAim", 1.0f, -1, gameObject);
		pMachineryAimSound.minDistance = 10.0f;
		pMachineryAimSound.Stop();
		pMachineryAimSound.enabled = false;
		
		// The barrels point along the turret's negative up axis; projecting that onto the ground
		// and measuring it from world forward gives the starting yaw, so the first aim begins from
		// the prefab's real facing. Example: a facing of (-1, 0, 0) gives 90, flipped to -90
		// because x is negative.
		Vector3 lDummyDir = -pGunTurret.transform.up;
		lDummyDir.y = 0.0f;
		pCurYawAngle = Vector3.Angle(Vector3.forward, lDummyDir);
		if (lDummyDir.x < 0.0f)
		{
			pCurYawAngle = -pCurYawAngle;
		}
    }
	
	/// <summary>
	/// Converts the vector from the turret to the player into a signed yaw in (-180, 180] around
	/// world up and a pitch clamped to pPitchAngleLimits.
	/// </summary>
	private void CalculateActualAngles()
	{
		Vector3 lDirToPlayer = pPlayerGO.transform.position - pGunTurret.transform.position;
		Vector3 lHorizontalDirToPlayer = new Vector3(lDirToPlayer.x, 0.0f, lDirToPlayer.z);
		
		// Vector3.Angle is unsigned (0 to 180), so the sign comes from x: a player on the
		// negative-x side gives a negative yaw. Example: direction (-1, 0, 1) gives 45, then -45.
		pActualYawAngle = Vector3.Angle(Vector3.forward, lHorizontalDirToPlayer);
		
		if (lHorizontalDirToPlayer.x < 0.0f)
		{
			pActualYawAngle = -pActualYawAngle;
		}
		
		// Pitch is the angle between the full and the flattened direction, made negative when the
		// player is above, to match the rotation AIMING builds as -90 plus pitch.
		pActualPitchAngle = Vector3.Angle(lDirToPlayer, lHorizontalDirToPlayer);
		
		if (lDirToPlayer.y > 0.0f)
		{
			pActualPitchAngle = -pActualPitchAngle;
		}
		
		// Example: a player 40 degrees above yields -40, clamped to -30, so the turret stops at
		// its limit and can still count as on target.
		if (pActualPitchAngle < pPitchAngleLimits.x)
		{
			pActualPitchAngle = pPitchAngleLimits.x;
		}
		else if (pActualPitchAngle > pPitchAngleLimits.y)
		{
			pActualPitchAngle = pPitchAngleLimits.y;
		}
	}
	
	protected override void SpecificUpdate()
	{	
		// The cooldown runs down in every state, so time spent aiming counts toward the next shot.
		if (pFireCooldown > 0.0f)
		{
			pFireCooldown -= Time.deltaTime;
		}
		
		if (!pBearDead)
		{		
			//Treat accumulated damage here
			if (pBearAccumulatedDamage > 0.0f)
			{
				// Health drops by all of the frame's damage; body damage is the part not on the
				// head. Example: health 10 and a frame with 4 body and 12 head damage: health
				// becomes -6, body damage 4, head damage 12, so KillGunnerBear(false, true) plays
				// the death and bursts the head.
				pBearHealth -= pBearAccumulatedDamage;
	
				if (pBearHealth <= 0.0f)
				{
					float lBearBodyDamage = pBearAccumulatedDamage - pBearAccumulatedHeadDamage;
					
					KillGunnerBear(lBearBodyDamage > 10.0f, pBearAccumulatedHeadDamage > 10.0f);
				}
			}
	
			// Cleared even when nothing was taken, so hits never carry into the next frame.
			pBearAccumulatedDamage = 0.0f;
			pBearAccumulatedHeadDamage = 0.0f;
		}
		
		
		// IDLE through RECUPERATE each check pBearDead and switch to DEAD; DEAD only plays out the
		// turret explosions.
		switch (pState)
		{
			case GunnerBearScript.STATE.IDLE:
				if (!pBearDead)
				{
					if (pCanSeePlayer)
					{
						// The detection line plays only on the first sighting; Random.Range with
						// ints excludes the top, giving variants 1 to 3.
						if (!pSawPlayerBefore)
						{
							pSawPlayerBefore = true;
							Scripts.levelScript.EnemyTalk("GunnerBear", "GunnerBearDetection" + Random.Range(1, 4), gameObject);
						}
						
						pMachineryAimSound.enabled = true;
						pMachineryAimSound.Play();
						
						pState = GunnerBearScript.STATE.AIMING;
					}
				}
				else
				{
					pState = GunnerBearScript.STATE.DEAD;
				}
			break;
			
			case GunnerBearScript.STATE.AIMING:
				if (!pBearDead && pCanSeePlayer)
				{				
					CalculateActualAngles();
					
					bool lYawOnTarget = false;
					bool lPitchOnTarget = false;
					
					//Yaw Angle update
					float lDeltaYawAngle = pActualYawAngle - pCurYawAngle;
					
					// Wraps the delta into [-180, 180) so the turret takes the short way round.
					// Example: actual 170 and current -170 give 340, wrapped to -20.
					if (lDeltaYawAngle >= 180.0f)
					{
						lDeltaYawAngle -= 360.0f;
					}
					
					if (lDeltaYawAngle < -180.0f)
					{
						lDeltaYawAngle += 360.0f;
					}
					
					// Within 0.5 degrees counts as on target. Otherwise each frame steps at most
					// speed times deltaTime (0.5 degrees at 60 fps), snapping exactly onto the
					// target when the remaining gap is smaller so it does not overshoot.
					if (Mathf.Abs(lDeltaYawAngle) > 0.5f)
					{
						float lAngleToAdd = pYawRotationSpeed * Time.deltaTime;
						
						if (lAngleToAdd > Mathf.Abs(lDeltaYawAngle))
						{
							lAngleToAdd = lDeltaYawAngle;
						}
						else
						{
							lAngleToAdd = (lDeltaYawAngle < 0.0f ? -lAngleToAdd : lAngleToAdd);
						}
						
						pCurYawAngle += lAngleToAdd;
						
						// Keeps the current yaw in the same range as the target yaw so the next
						// delta wraps correctly.
						if (pCurYawAngle >= 180.0f)
						{
							pCurYawAngle -= 360.0f;
						}
						if (pCurYawAngle < -180.0f)
						{
							pCurYawAngle += 360.0f;
						}
					}
					else
					{
						lYawOnTarget = true;
					}
					
					//Pitch Angle check
					float lDeltaPitchAngle = pActualPitchAngle - pCurPitchAngle;
					
					// Pitch is not wrapped: the current value starts at 0 and only moves toward a
					// clamped target, so it stays within the limits.
					if (Mathf.Abs(lDeltaPitchAngle) > 0.5f)
					{
						float lAngleToAdd = pPitchRotationSpeed * Time.deltaTime;
						
						if (lAngleToAdd > Mathf.Abs(lDeltaPitchAngle))
						{
							lAngleToAdd = lDeltaPitchAngle;
						}
						else
						{
							lAngleToAdd = (lDeltaPitchAngle < 0.0f ? -lAngleToAdd : lAngleToAdd);
						}
						
						pCurPitchAngle += lAngleToAdd;
					}
					else
					{
						lPitchOnTarget = true;
					}
					
					//Check if ready to fire
					if (lYawOnTarget && lPitchOnTarget)
					{
						// Once both axes are within tolerance the sound stops and the turret waits
						// in READYTOFIRE; the rotation is written only while it is still turning.
						pMachineryAimSound.Stop();
						pMachineryAimSound.enabled = false;
						pState = GunnerBearScript.STATE.READYTOFIRE;
					}
					else
					{
						//Update turret rotation
						pGunTurret.transform.rotation = Quaternion.Euler(-90.0f + pCurPitchAngle, pCurYawAngle, 0.0f);
						// The proxy collider follows the turret so hits line up with the turned
						// barrels.
						pGunTurretProxy.transform.rotation = pGunTurret.transform.rotation;
					}
				}
				else
				{
					// The sound may already have been destroyed by KillGunnerBear, hence the null
					// check.
					if (pMachineryAimSound != null)
					{
						pMachineryAimSound.Stop();
						pMachineryAimSound.enabled = false;
					}
					if (pBearDead)
					{
						pState = GunnerBearScript.STATE.DEAD;
					}
					else
					{
						pState = GunnerBearScript.STATE.IDLE;
					}
				}
			break;
			
			case GunnerBearScript.STATE.READYTOFIRE:
				if (pBearDead)
				{
					pState = GunnerBearScript.STATE.DEAD;
				}
				else
				{
					if (pCanSeePlayer)
					{
						//Update actual angles
						CalculateActualAngles();
											
						// Wrapped as in AIMING, so the turret is on target across the -180/180 seam.
						float lDeltaYawAngle = Mathf.DeltaAngle(pCurYawAngle, pActualYawAngle);
						// Same 0.5-degree tolerance as AIMING; if the player has moved out of it,
						// the turret goes back to AIMING and restarts the machinery sound.
						float lDeltaPitchAngle = pActualPitchAngle - pCurPitchAngle;
						
						if ((Mathf.Abs(lDeltaYawAngle) <= 0.5f) && (Mathf.Abs(lDeltaPitchAngle) <= 0.5f))
						{
							//Fire!!!
							if (pFireCooldown <= 0.0f)
							{
								// On target but still cooling down, the state stays here and
								// rechecks each frame. The cooldown restarts when the fire line
								// plays, and rockets follow 1 second later.
								Scripts.levelScript.EnemyTalk("GunnerBear", "GunnerBearFire" + Random.Range(1, 4), gameObject, true);
						
								pPrepareFireTimer = 1.0f;
								pFireCooldown = pWeaponCooldown;
								
								pState = GunnerBearScript.STATE.PREPAREFIRE;
							}
						}
						else
						{
							pMachineryAimSound.enabled = true;
							pMachineryAimSound.Play();
							pState = GunnerBearScript.STATE.AIMING;
						}
					}
					else
					{
						pState = GunnerBearScript.STATE.IDLE;
					}
				}
			break;
			
			
			case GunnerBearScript.STATE.PREPAREFIRE:	
				
				if (pBearDead)
				{
					pState = GunnerBearScript.STATE.DEAD;
				}
				else
				{
					 
					pPrepareFireTimer -= Time.deltaTime;
					
					// Rockets launch once the delay has passed, even if the player has since
					// moved; their direction is the barrels' current axis.
					if (pPrepareFireTimer < 0.0f)
					{
						//Fire !!!
						AudioSource lFireAudioSource = Scripts.audioManager.PlaySFX("GunnerBear", "GunnerBearTurretShot", gameObject);
						lFireAudioSource.minDistance = 200.0f;	
						pGunnerBear.animation.Play("TurretFire");
						
						Vector3 lForward = -pGunTurret.transform.up;
						
						// Two rockets, one from each barrel dummy, each with a muzzle flash that
						// is destroyed when its first child's particle system duration ends.
						for (int i = 0 ; i < 2 ; ++i)
						{
							GameObject lRocket = Loader.LoadGameObject("Shared", "Projectiles/Projectile_GunnerBearRocket_Prefab");
							lRocket.layer = LayerMask.NameToLayer("Throwable");
							lRocket.transform.position = (i == 0) ? pTurretGun1Dummy.transform.position : pTurretGun2Dummy.transform.position;
							lRocket.transform.rotation = Quaternion.LookRotation(lForward);
							
							EnemyRocketScript lRocketScript = lRocket.AddComponent<EnemyRocketScript>();
							lRocketScript.Initialize(pRangedDamage, lRocket.transform.forward, pProjectile, "GunnerBear");
							
							GameObject lFlash = Loader.LoadGameObject("Shared", "MuzzleFlashGunnerBear");
							lFlash.transform.position = (i == 0) ? pTurretGun1Dummy.transform.position : pTurretGun2Dummy.transform.position;
							lFlash.transform.rotation = pGunTurret.transform.rotation * 
								Quaternion.Euler(0.0f, 0.0f, -90.0f);
							
							Destroy(lFlash, lFlash.transform.GetChild(0).particleSystem.duration);
						}
						
						// Recoil pushes the turret 0.6 along up, opposite to the barrels' -up
						// direction; the resulting local position is saved for RECUPERATE.
						pGunTurret.transform.position += pGunTurret.transform.up * 0.6f;
						pRecoilLocalPos = pGunTurret.transform.localPosition;
						
						pRecuperateTimer = 1.0f;
						pState = GunnerBearScript.STATE.RECUPERATE;
					}
				}
			break;
			
			case GunnerBearScript.STATE.RECUPERATE:
				if (pBearDead)
				{
					pState = GunnerBearScript.STATE.DEAD;
				}
				else
				{
					// Over one second the local position shrinks linearly from the recoil offset
					// to zero. Example: a timer of 0.25 leaves a quarter of the kick. Below 0.5
					// the bear's idle clip is crossfaded back in.
					pRecuperateTimer -= Time.deltaTime;
					
					if (pRecuperateTimer < 0.0f)
					{
						// Ends at exactly zero, since the timer steps seldom land on zero, and
						// IDLE rechecks visibility before aiming again.
						pGunTurret.transform.localPosition = Vector3.zero;
						pState = GunnerBearScript.STATE.IDLE;				
					}
					else
					{
						pGunTurret.transform.localPosition = pRecoilLocalPos * pRecuperateTimer;
						if (pRecuperateTimer < 0.5f)
						{
							pGunnerBear.animation.CrossFade("TurretIdle", 0.1f);
						}
					}
				}
			break;

			case GunnerBearScript.STATE.DEAD:			
				// Each blast fires once, on the frame the timer crosses 0.9 or 0.7, by comparing
				// the values before and after the decrement. With the timer starting at 1, they
				// come about 0.1 and 0.3 seconds after the first explosion, well before this
				// component is destroyed at 2 seconds.
				if (pExplosionTimer > 0.0f)
				{
					float lOldTimer = pExplosionTimer;
				
					pExplosionTimer -= Time.deltaTime;
					
					if (pExplosionTimer < 0.9f && 0.9f < lOldTimer)
					{
						SpawnExplosion(new Vector3(0.0f, 1.4f, 0.40f));
					}
					if (pExplosionTimer < 0.7f && 0.7f < lOldTimer)
					{
						SpawnExplosion(new Vector3(0.2f, 2.20f, -0.2f));
					}
				}
			
			break;
		}
	}
	
	void LateUpdate()
	{
		// Runs after animation has posed the skeleton, so the zero scale on the head bone holds
		// each frame instead of being overwritten; it is skipped when the whole bear was gibbed.
		if (!pBearGibbed && pBearHeadShot)
		{
			pBearHeadBone.localScale = Vector3.zero;
		}
	}
	
	public override void PlayTauntSound()
	{
		Scripts.audioManager.PlaySFX("GunnerBear", "GunnerBearTaunt"+Random.Range(1,4), gameObject);
	}
	
	/// <summary>
	/// Only records damage. Colliders whose name contains "Bear" feed the bear's per-frame pools,
	/// and the head pool too when the name has "Head"; any other collider hurts the turret at once.
	/// </summary>
	protected void Damage(DamageInfo aDamageInfo)
	{
		pLastDamageDirection = aDamageInfo.direction;
		
		if (aDamageInfo.colliderName.Contains("Bear"))
		{
			pBearAccumulatedDamage += aDamageInfo.damage;
			
			if (aDamageInfo.colliderName.Contains("Head"))
			{
				pBearAccumulatedHeadDamage += aDamageInfo.damage;
			}
			//do nothing with it - this is treated on the update
		}
		else	//Turret really takes damage
		{
			// The positive-health check makes DestroyTurret run once; later hits on a wrecked
			// turret are ignored.
			if (pHealth > 0.0f)
			{
				pHealth -= aDamageInfo.damage;
				
				if (pHealth <= 0.0f)
				{
					DestroyTurret();
				}
			}
		}
	}
	
	public override EnemyScript.BulletHitType SpecificBulletHit(DamageInfo aDamageInfo)
	{
		// Drops the last five characters, the "Proxy" suffix: "BodyProxy" becomes "Body" and
		// "GunTurretProxy" becomes "GunTurret", both metal; any other collider counts as flesh.
		string lColliderName = aDamageInfo.colliderName.Substring(0,aDamageInfo.colliderName.Length-5);
		switch (lColliderName)
		{
			case "Body":
				return EnemyScript.BulletHitType.METAL;
			case "GunTurret":
				return EnemyScript.BulletHitType.METAL;
			default:
				// A hit sound is started only while pHitSound is null; KillGunnerBear destroys it
				// before playing the death line.
				if (pHitSound == null)
				{
					pHitSound = Scripts.audioManager.PlaySFX("GunnerBear", "GunnerBearHit" + Random.Range(1, 4), gameObject);
				}
				return EnemyScript.BulletHitType.FLESH;
		}
	}
	
	/// <summary>
	/// Can run more than once. The first call marks the bear dead, removes its hit colliders and
	/// map icon, and reports the kill. A later call with aGib on a dead but ungibbed bear, as from
	/// DestroyTurret after the bear was shot, gibs the corpse. A headshot death plays no death
	/// line.
	/// </summary>
	private void KillGunnerBear(bool aGib, bool aBearHeadShot)
	{
		if (!aBearHeadShot)
		{
			if (pHitSound != null)
			{
				Destroy(pHitSound);
			}
			
			Scripts.levelScript.EnemyTalk("GunnerBear", "GunnerBearDeath" + Random.Range(1, 3), gameObject, true);
		}
		
		if (pBearDead && !pBearGibbed && aGib)
		{
			GibGunnerBear(false);
		}
		
		if (!pBearDead)
		{
			pBearDead = true;
			Scripts.interfaceScript.DestroyMapIcon(gameObject);
			
			Destroy(pBearProxy.collider);
			Destroy(pBearHeadProxy.collider);
			
			// Without a gib the death clip plays; a headshot also bursts only the head while the
			// body stays.
			if (!aGib)
			{
				pGunnerBear.animation.CrossFade("TurretDie", 0.1f);
				
				if (aBearHeadShot)
				{
					GibGunnerBear(true);
				}
			}
			else
			{
				GibGunnerBear(false);
			}
			
			Scripts.levelScript.EnemyKilled(pScore, aBearHeadShot);
		}
		
		// Stored on every call, so LateUpdate hides the head bone after a headshot unless the body
		// was gibbed.
		pBearHeadShot = aBearHeadShot;
		pBearGibbed = aGib;
		
		// The aim sound is no longer used once the bear is dead.
		Destroy(pMachineryAimSound);
	}
	
	/// <summary>
	/// With aHeadOnly, a blood spurt goes on the neck, only gib pieces with "Head" in their name
	/// are kept and the bear model stays; otherwise every piece flies and the model is destroyed.
	/// </summary>
	private void GibGunnerBear(bool aHeadOnly)
	{
		if (aHeadOnly)
		{
			GameObject lBloodEffect = Loader.LoadGameObject("Shared", "Effects/BloodHeadShot1");
			lBloodEffect.transform.parent = pBearNeckBone;
			lBloodEffect.transform.localPosition = Vector3.zero;
			lBloodEffect.transform.localRotation = Quaternion.Euler(0.0f, -90.0f, 0.0f);
			
			Destroy(lBloodEffect, lBloodEffect.particleSystem.duration);
		}
		
		GameObject lGibs = Loader.LoadGameObject("HuggyBear", "HuggyBearGibs_Prefab");
		
		if (lGibs != null)
		{
			lGibs.transform.position = pGunnerBear.transform.position;
	        lGibs.transform.rotation = pGunnerBear.transform.rotation * Quaternion.Euler(-90.0f, 180.0f, 0.0f);
			lGibs.transform.localScale = new Vector3(pScale, pScale, pScale);
	
	        foreach (Transform lGib in lGibs.transform)
	        {
				if (aHeadOnly && !lGib.name.Contains("Head"))
				{
					Destroy(lGib.gameObject);
				}
				else
				{
		            lGib.gameObject.layer    = GameData.gibsLayer;
		
		            // Launch velocity is 12 along the last hit direction, plus 6 times the piece's
		            // offset from the gib root so pieces spread outward, plus 2 upward and up to 2
		            // at random. Colliders go after 2 to 2.5 seconds and the whole set after 3.
		            lGib.rigidbody.velocity        = (pLastDamageDirection * 12) + ((lGib.position - lGibs.transform.position) * 6) + (Vector3.up * 2) + (Random.onUnitSphere * 2);
		            lGib.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(5.0f, 15.0f);
		            lGib.rigidbody.angularDrag     = 0.7f;
		            lGib.rigidbody.drag            = 0.7f;
		            lGib.rigidbody.interpolation   = RigidbodyInterpolation.Interpolate;
					
					if (aHeadOnly && lGib.name == "HuggyBearHeadGib1")
					{
						GameObject lHeadHit = Loader.LoadGameObject("Shared", "Effects/BloodHeadHit1");
						lHeadHit.transform.parent = lGib;
						lHeadHit.transform.rotation = Quaternion.LookRotation(pLastDamageDirection);
						lHeadHit.transform.localPosition = Vector3.zero;
					}
		            
		            lGib.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");
		            Destroy(lGib.collider, 2 + Random.Range(0.0f, 0.5f));
					
					GameObject lBlood = Loader.LoadGameObject("Shared", "Effects/BloodGib1");
					lBlood.transform.parent = lGib;
					lBlood.transform.localPosition = Vector3.zero;
					
					Destroy(lBlood, lBlood.particleSystem.duration);
				}
	        }
	
	        Destroy(lGibs, 3);
		}
		
		Scripts.audioManager.PlaySFX("Misc/Gib" + Random.Range(1, 3), gameObject);
		
		if (!aHeadOnly)
		{
			Destroy(pGunnerBear);
		}
	}
	
	/// <summary>
	/// Runs once, when turret health runs out: it kills and gibs the bear, stops the turret being
	/// hit, bursts it into debris and sets the explosion timer for the DEAD state.
	/// </summary>
	private void DestroyTurret()
	{
		KillGunnerBear(true, false);
		
		//Disable collision
		Destroy(pGunTurretProxy.collider);
		
		transform.Find("BodyProxy").gameObject.tag = "Untagged";
		
		GameObject lGibs = Loader.LoadGameObject(pEnemyType, pEnemyType + "Gibs_Prefab");
		
		if (lGibs != null)
		{
			lGibs.transform.position = transform.position;
	        lGibs.transform.rotation = transform.rotation;
			lGibs.transform.localScale = new Vector3(pScale, pScale, pScale);
	
	        foreach (Transform lGib in lGibs.transform)
	        {
				// Pieces without a collider are dropped; the rest get physics and a debris trail.
				if (lGib.collider != null)
				{
		            lGib.gameObject.layer    = GameData.gibsLayer;
		
		            lGib.rigidbody.velocity        = (pLastDamageDirection * 12) + ((lGib.position - lGibs.transform.position) * 6) + (Vector3.up * 2) + (Random.onUnitSphere * 2);
		            lGib.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(5.0f, 15.0f);
		            lGib.rigidbody.angularDrag     = 0.7f;
		            lGib.rigidbody.drag            = 0.7f;
		            lGib.rigidbody.interpolation   = RigidbodyInterpolation.Interpolate;
		            
		            lGib.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");
					
					GameObject lLeak = Loader.LoadGameObject("Shared", "Effects/TurretDebrisTrail_PS");
					lLeak.transform.parent = lGib;
					lLeak.transform.localPosition = Vector3.zero;

		            Destroy(lGib.collider, 2 + Random.Range(0.0f, 0.5f));
				}
				else
				{
					Destroy(lGib.gameObject);
				}
	        }
	
	        Destroy(lGibs, 3);
		}
		
		SpawnExplosion(Vector3.up * 0.75f);
		// One explosion now; the timer adds two more through the DEAD state.
		pExplosionTimer = 1.0f;
		
		Destroy(pGunTurret);
		
		// The component is removed after 2 seconds, leaving the wreck on the buildings layer.
		Destroy(this, 2.0f);
		
		KGFUtility.SetLayerRecursively(gameObject, GameData.buildingsLayer);
	}
	
	private void SpawnExplosion(Vector3 anOffset)
	{
		GameObject lBombExplosion = Loader.LoadGameObject("Shared", "Effects/Explosion");
		// The offset is added in world axes to this object's position and is not rotated with it.
		lBombExplosion.transform.position = transform.position + anOffset;
		
		Destroy(lBombExplosion, lBombExplosion.particleSystem.duration);
		
		Scripts.audioManager.PlaySFX("Weapons/ShotExplosion"+Random.Range(1,5), gameObject);
		Scripts.levelScript.AddCameraShake(transform.position);
	}
}
