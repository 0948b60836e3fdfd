/*
 * Drives a three-phase boss fight as one component, switching behavior each frame on the `state`
 * field. The fight moves from the intro, through a spinning ship with 16 destructible guns and
 * docking bays, then a walking figure that whacks with a roller and throws cherry bombs, to a head
 * that fires lasers from its glasses and projectiles from its mouth. `SpecificUpdate` dispatches
 * to `HandlePhase1`, `HandlePhase2` or `HandlePhase3`, and then advances shared timers for hit
 * flashes and the death explosions. Phase changes come from two places: `Damage` drives boss
 * health down and triggers the per-phase death, and `ExitCutScene` callbacks chain one cut scene
 * to the next phase start. The fields `pFlowTimer`, `pNextExplosion` and `pCurrentAngle` are
 * reused by several phases, so each phase start re-seeds the ones it reads.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Extends `EnemyScript`, relying on its `Init`, `SpecificStart`, `SpecificUpdate` and
/// `SpecificBulletHit` hooks, and on `pEnemyType`, `pProps` and `pPlayerGO`.
/// </summary>
public class BossScript : EnemyScript {
    public static Material motherShipMaterial = null;
    public static Material hitMaterial;
    /// <summary>
    /// The values are listed in fight order, but the code never steps through them by arithmetic.
    /// Each transition is an explicit assignment in an update handler, a death method or a start
    /// method.
    /// </summary>
    public enum State { INTRO, PHASE1START, PHASE1, PHASE1END, PHASE2START, PHASE2, PHASE2END, PHASE3START, PHASE3, PHASE3END };
    /// <summary>
    /// Read by `Damage` to allow hits only in `PHASE1`, `PHASE2` and `PHASE3`, and by `LateUpdate`
    /// to hide the limbs during the first phase's states.
    /// </summary>
    public BossScript.State state;
    enum StatePhase1 { FIRINGGUNS, SPINDOWN, OPENINGBAYS, RELEASEFROMBAY, CLOSINGBAYS, SPINUP, SPINNING };
    enum StatePhase2 { IDLE, ROTATETOPLAYER, GRABDOUGHROLLER, ANTICIPATEDOUGHROLLER, WHACKDOUGHROLLER, DOUGHROLLERDESTROYED, GRABCHERRY, THROWCHERRY, TAUNT };
    enum StatePhase3 { IDLE, TAUNT, OPENINGMOUTH, OPENMOUTH, BEAMINGLASERS };

    protected GameObject pAnimMesh;

    /// <summary>
    /// A general countdown whose meaning depends on the current state and sub-state. Every
    /// transition that reads it assigns it first: an animation length, a fixed delay, or a large
    /// value such as 1000 or 100 that keeps a countdown from firing again.
    /// </summary>
    float pFlowTimer = -1.0f;
    GameObject pShadowPlane;
    
    /// <summary>
    /// Resolved when the component is constructed, from the global difficulty. Later lookups read
    /// `OpponentHealthMultiplier` and `DamageMultiplier` from it.
    /// </summary>
    Dictionary<string, DicEntry> pDiffSetting = Data.Shared["DifficultySettings"].d[GameData.difficulty].d;
    Dictionary<string, DicEntry> pMotherShipProps;
    
    /// <summary>
    /// Filled only when every gun is gone, or by the cheat. Body hits can only reach the flash code
    /// that loops over it once both gun counters are zero, so the array is set before it is used.
    /// </summary>
    Renderer[] pAllRenderers;
    float pShowWhiteHitTimer;
    /// <summary>
    /// Spacing between debris explosions, shared by all three death sequences. A new burst fires
    /// whenever it drops below zero, and it is then reset to 0.1 s.
    /// </summary>
    float pNextExplosion;
    
    /// <summary>
    /// Degrees per second for `RotateToPlayer`. `StartPhase2` and `StartPhase3` replace it with the
    /// configured value.
    /// </summary>
    float pRotateToPlayerSpeed = 10.0f;
    
    // state.PHASE1:
    float pRotYAngle, pRotYAngleSpeed, pTargetYAngleSpeed;
    List<MotherShipDockingBayScript> pDockingBayScripts;
    /// <summary>
    /// Halves the health multiplier when it exceeds 1.95, so the highest difficulty does not scale
    /// health as hard. Example: multiplier 2.0 becomes 1.0, so a configured health of 500 stays
    /// 500; with multiplier 1.5 it becomes 750. The result goes into the global boss health, which
    /// `Damage` lowers.
    /// </summary>
    public void SetBossHealth(int aPhaseNumber) {
        float lDiffHealthMultiplier = pDiffSetting["OpponentHealthMultiplier"].f;
        if (lDiffHealthMultiplier > 1.95f) lDiffHealthMultiplier *= 0.5f;
        GameData.bossHealth = pMotherShipProps["Phase" + aPhaseNumber].d["Health"].i * lDiffHealthMultiplier;
    }
    
    /// <summary>
    /// Counts of surviving guns, starting at 8 each. The boss body only takes damage once both
    /// reach zero.
    /// </summary>
    int pAliveCherryGuns = 8, pAliveFlameGuns = 8;
    GameObject pHeadProxy, pUvulaProxy, pBodyProxy, pBodyTopProxy, pLeftLegProxy, pRightLegProxy;
    
    
    AudioSource pMotherShipEngine;
    MotherShipCherryGunScript[] pCherryGunScripts;
    MotherShipFlameGunScript[] pFlameGunScripts;
    StatePhase1 pState1;
    
    // state.PHASE2:
    float pCurrentAngle;
    bool pHasCherryBomb = false;
    GameObject pDoughRoller, pDoughRollerProxy;
    bool pHasDoughRoller = true;
    float pDoughRollerHealth = 1f;
    
    
    CherryBombScript pCherryBombScript;
    int pPhase2Action = 0;
    float pWhackRollerTime = 1f; // gets set in SetupDoughRoller()
    float pConstWhackRollerTime = 1f; // holds the non-changing value
    StatePhase2 pState2;
    float pPhase2ForcedIdle = 1f, pConstAnimLengthRotate = 1f;
    
    /// <summary>
    /// The clip time of the looping rotate animation in the previous frame, used to detect when the
    /// playhead passes the two foot-stomp times.
    /// </summary>
    float pPrevAnimRotateTime = 0.0f, pRotateAnimStep1Time = 0.5f, pRotateAnimStep2Time = 1.0f;
    
    int pFootStompSound = 1;
    /// <summary>
    /// Set when the roller hit the player. It makes the whack end in the taunt clip, and it stops a
    /// roller destroyed during the whack from interrupting that taunt.
    /// </summary>
    bool pDoTaunt = false;
    float pDoughRollerHitTime = 1f;
    float pGrabRollerFrame = 1f, pGrabCherryFrame = 1f, pThrowCherryFrame = 1f;
    AudioSource pAnticipateRollerSound;

    // state.PHASE3:
    StatePhase3 pState3;
    /// <summary>
    /// Starts at 1 so that the first toggle in the phase-3 idle state produces 0, which fires the
    /// lasers first.
    /// </summary>
    int pPhase3Action = 1, pNumProjectilesLeft = 6;
    float pIntervalBetweenProjectiles = 0f;
    GameObject pGlassesLeft, pGlassesRight, pBrokenGlassesLeft, pBrokenGlassesRight;
    GameObject pLeftGlassProxy, pRightGlassProxy;
    float pLeftGlassHealth = 100f, pRightGlassHealth = 100f;
    float pShowGlassLeftWhiteHitTimer = 0f, pShowGlassRightWhiteHitTimer = 0f;
    LaserScript pLeftLaserScript, pRightLaserScript;
    Material pLaserMaterial;
    float pLaserScroll = 0f;
    /// <summary>
    /// Raised by `LaserHitPlayer` and consumed in `HandlePhase3`, which applies the damage and
    /// cleans up the lasers.
    /// </summary>
    bool pHitPlayerWithLaserSignal = false;
    
    // DEATH PHASE:
    float pExplosionTimerPhase1 = -10.0f;
    
    /// <summary>
    /// The death timers use -10 as an idle sentinel. The update loop runs the phase-2 and phase-3
    /// timers only while they are above -9.9, so each sequence stops on its own roughly ten seconds
    /// after reaching zero.
    /// </summary>
    float pExplosionTimerPhase2 = -10.0f;
    
    float pExplosionTimerPhase3 = -10.0f;
    GameObject pEnginePS, pHeadGibs;
    Transform pPelvisRootBone, pNeckBone, pJawBone, pLeftArmBone, pLeftHandBone, pRightArmBone, pLeftLegBone, pRightLegBone;
    GameObject pCreamDots, pCreamTop;

    /// <summary>
    /// Replaces the requested enemy type with the fixed "MotherShip" entry, so the `anEnemy` and
    /// `aWalkToPos` arguments are not used here. It also caches the boss-specific property table
    /// that the rest of the class reads.
    /// </summary>
    public override void Init(string anEnemy, Vector3 aWalkToPos) {
        base.pEnemyType = "MotherShip";
        base.pProps = Data.Shared["Enemies"].d[base.pEnemyType].d;
        
        pMotherShipProps = Data.Shared["MotherShip"].d;
    }
    
    /// <summary>
    /// Builds the whole rig once. It loads the materials, sets phase-1 health, attaches the
    /// animated mesh, converts animation event frames into countdown thresholds, and finds the
    /// bones. It then creates the guns, roller and proxies, and starts the intro clip and sounds.
    /// `SetupGuns` and `SetupDoughRoller` must run after `pPelvisRootBone` and `pAnimMesh` are set,
    /// because both search under them.
    /// </summary>
    protected override void SpecificStart() {
        motherShipMaterial = Loader.LoadMaterial("MotherShip", "MotherShip_Material");
        hitMaterial = Loader.LoadMaterial("MotherShip", "Hit_Material");
        
        SetBossHealth(1);
        
        pAnimMesh = Loader.LoadGameObject(pEnemyType, pProps["Model"].s + "_Prefab");
        
        // Keeps the prefab's own height offset when re-parenting the mesh under the boss, while
        // zeroing its horizontal offset and rotation.
        float lYPos = pAnimMesh.transform.position.y;
        pAnimMesh.transform.parent = transform;
        pAnimMesh.transform.localPosition = new Vector3(0f, lYPos, 0f);
        pAnimMesh.transform.localRotation = Quaternion.identity;
        
        pAnimMesh.animation.wrapMode = WrapMode.Loop;
        // The crash clip holds its last frame instead of looping, so the wreck stays in place
        // after the crash.
        pAnimMesh.animation["Phase1Crash"].wrapMode = WrapMode.ClampForever;
        
        pConstAnimLengthRotate = pAnimMesh.animation["Phase2Rotate"].length;
        // Frame numbers from the property table are turned into seconds at 30 frames per second
        // (0.0333 s per frame). Example: frame 15 becomes 0.4995 s into the looping rotate clip.
        pRotateAnimStep1Time = pMotherShipProps["RotateAnimStep1Frame"].i*0.0333f;
        pRotateAnimStep2Time = pMotherShipProps["RotateAnimStep2Frame"].i*0.0333f;
        // Measured from the end of the clip because the whack countdown starts at the clip length
        // and runs down to zero. Example: a 1.5 s clip with hit frame 20 gives 1.5 − 0.666 =
        // 0.834.
        pDoughRollerHitTime = pAnimMesh.animation["Phase2WhackRoller"].length - pMotherShipProps["DoughRoller"].d["HitFrame"].i*0.0333f;
        // The whack, grab and throw timers count down from the clip length, so an event at frame F fires
        // when the timer passes length - F/30. Example: a 2 s clip with frame 30 gives 1.001.
        pGrabRollerFrame = pAnimMesh.animation["Phase2GrabRoller"].length - pMotherShipProps["DoughRoller"].d["GrabRollerFrame"].i*0.0333f;
        pGrabCherryFrame = pAnimMesh.animation["Phase2GrabCherry"].length - pMotherShipProps["CherryBomb"].d["GrabCherryFrame"].i*0.0333f;
        pThrowCherryFrame = pAnimMesh.animation["Phase2ThrowCherry"].length - pMotherShipProps["CherryBomb"].d["ThrowCherryFrame"].i*0.0333f;

        // Bones
        pPelvisRootBone = pAnimMesh.transform.Find("MotherShipRoot/MotherShip PelvisBone01");
        Transform pPelvisBone = pPelvisRootBone.Find("MotherShip Pelvis");
        
        pNeckBone = pPelvisBone.Find("MotherShip Spine1/MotherShip Spine2/MotherShip Spine4/MotherShip Neck");
        pJawBone = pNeckBone.Find("MotherShip Head/MotherShipJawBone");
        
        pLeftArmBone = pPelvisBone.Find("MotherShip Spine1/MotherShip Spine2/MotherShip Spine4/MotherShip L Clavicle");
        pRightArmBone = pPelvisBone.Find("MotherShip Spine1/MotherShip Spine2/MotherShip Spine4/MotherShip R Clavicle");
        pLeftLegBone = pPelvisBone.Find("MotherShip L Thigh");
        pRightLegBone = pPelvisBone.Find("MotherShip R Thigh");
        
        // dots
        pCreamDots = pPelvisBone.Find("MotherShip Spine1/MotherShip Spine2/MotherShipPieTop/MotherShipCreamDots").gameObject;
        // The cream dots stay hidden through phase 1, and `StartPhase2` shows them.
        pCreamDots.renderer.enabled = false;
        pCreamTop = pPelvisBone.Find("MotherShip Spine1/MotherShip Spine2/MotherShipPieTop/MotherShipCreamTop").gameObject;
        
        pLeftHandBone = pLeftArmBone.Find("MotherShip L UpperArm/MotherShip L Forearm/MotherShip L Hand");
        
        // hide collider bone
        Transform pHeadColliderBone = pNeckBone.Find("MotherShip Head/MotherShip HeadTailBone");
        pHeadColliderBone.renderer.enabled = false;
        
        // Setup shadow plane
        pShadowPlane = Loader.LoadGameObject("Shared", "Characters/MotherShipShadow_Prefab");
        // Parks the shadow far below the level until the intro's last second, when a downward
        // raycast places it on the ground.
        pShadowPlane.transform.position = Vector3.down*9999f;
        pShadowPlane.transform.localScale = Vector3.one*50f;
        
        SetupGuns();
        SetupDoughRoller();
        
        pTargetYAngleSpeed = pMotherShipProps["Phase1"].d["RotationSpeed"].f;
        
        pAnimMesh.animation.Play("Phase1Intro");
        // Ends 0.2 s before the intro clip so the 0.2 s cross-fade into the hover loop finishes as
        // the clip ends.
        pFlowTimer = pAnimMesh.animation["Phase1Intro"].length - 0.2f;
        
        // Clearing the tag on the head proxy, together with the "Head" name check in `Damage`,
        // means head hits never cost health.
        pHeadProxy    = transform.Find("HeadProxy").gameObject;    pHeadProxy.tag = string.Empty;
        pUvulaProxy   = transform.Find("UvulaProxy").gameObject;
        pBodyProxy    = transform.Find("BodyProxy").gameObject;
        pBodyTopProxy = transform.Find("BodyTopProxy").gameObject;
        pLeftLegProxy = transform.Find("LeftLegProxy").gameObject;
        pRightLegProxy = transform.Find("RightLegProxy").gameObject;
        pLeftGlassProxy = transform.Find("LeftGlassProxy").gameObject;
        pRightGlassProxy = transform.Find("RightGlassProxy").gameObject;
        // Only the body proxy starts active. The rest are switched on by the phase that exposes
        // them: the legs and top in phase 2, the uvula while the mouth is open, and the glasses in
        // phase 3.
        pHeadProxy.SetActive(false);     pUvulaProxy.SetActive(false);  pBodyTopProxy.SetActive(false);
        pLeftLegProxy.SetActive(false);  pRightLegProxy.SetActive(false);  pLeftGlassProxy.SetActive(false);  pRightGlassProxy.SetActive(false);
        pBodyProxy.SetActive(true);
        
        // A loop count of -1 keeps the engine sound playing. The sound is attached to the pelvis
        // bone so it follows the ship, and it is destroyed when the phase-1 explosion cut scene
        // ends.
        pMotherShipEngine = Scripts.audioManager.PlaySFX("Misc/MotherShipEngine", 1.0f, -1, pPelvisRootBone.gameObject);
        pMotherShipEngine.minDistance = 150f;
        
        AudioSource lIntroSound = Scripts.audioManager.PlaySFX("MotherShip", "MotherShipIntroLevel5", 1.0f, 0, pPelvisRootBone.gameObject);
        lIntroSound.minDistance = 150f;
    }
    
    /// <summary>
    /// Runs the per-state logic first, then the hit-flash restore, then the three death timers.
    /// Because the state switch comes before the timer decrements, a state that waits on a timer
    /// sees last frame's value.
    /// </summary>
    protected override void SpecificUpdate() {

        switch (state) {
            case BossScript.State.INTRO:
                pFlowTimer -= Time.deltaTime;
                // After switching to the hover clip, the timer is set to 1000 so this branch does
                // not fire again. The state itself stays `INTRO` until the intro cut scene's exit
                // calls `StartPhase1`.
                if (pFlowTimer < 0f) {
                    pFlowTimer = 1000f;
                    CrossFadeToNewAnimation("Phase1Hoover", 0.2f);
                } else if (pFlowTimer < 1f) {
                    RaycastHit lHit;
                    if (Physics.Raycast(pPelvisRootBone.position, Vector3.down, out lHit, 200f, 1<<GameData.defaultLayer)) {
                        
                        pShadowPlane.transform.position = lHit.point + lHit.normal*2.5f;
                        pShadowPlane.transform.rotation = Quaternion.LookRotation(lHit.normal);
                        
                    } else {
                        Debug.LogWarning("Boss shadow ray did not hit ground. Something must be wrong!");
                    }
                }
                break;
            case BossScript.State.PHASE1START:
                pFlowTimer -= Time.deltaTime;
                if (pFlowTimer < 0f) {
                    ActivateGuns();
                    state = BossScript.State.PHASE1;
                }
                break;
            case BossScript.State.PHASE1:
                HandlePhase1();
                break;
            case BossScript.State.PHASE1END:
                // While the phase-1 explosion timer still holds its large value, the flow timer is
                // frozen. Once the explosion cut scene's exit sets the explosion timer to 0 and
                // the flow timer to 1.2, the crash sound plays 1.2 s later, and the reset to 100
                // keeps it from repeating.
                if (pExplosionTimerPhase1 <= 0.01f) {
                    pFlowTimer -= Time.deltaTime;
                    if (pFlowTimer < 0f) {
                        Scripts.audioManager.PlaySFX("MotherShip", "MotherShipCrashPhase1");
                        pFlowTimer = 100f;// reset
                    }
                }
                break;
            case BossScript.State.PHASE2START:
                pFlowTimer -= Time.deltaTime;
                // Reached when the flow timer set by `StartPhase2` runs out, or immediately after
                // the phase-2 start cut scene's exit sets it to -0.1.
                if (pFlowTimer < 0f) {
                    state = BossScript.State.PHASE2;
                    CrossFadeToNewAnimation("Phase2Idle", 0.2f);
                }
                break;
            case BossScript.State.PHASE2:
                HandlePhase2();
                break;
            case BossScript.State.PHASE2END:
                transform.rotation = Quaternion.identity;// dirty!
                // `StartPhase3` sets the state to `PHASE3START`, so it runs once. It fires the
                // frame after the death timer crosses zero, one frame after `Phase2DeathBoom`,
                // because the timer is decremented below this switch.
                if (pExplosionTimerPhase2 <= 0f) {
                    StartPhase3();
                }
                break;
            case BossScript.State.PHASE3START:
                // `pCurrentAngle` still holds its phase-2 value here. The turn resumes from where
                // phase 2 stopped, and the timer value from `StartPhase3` is replaced by 1.5 s of
                // idle once facing the player.
                if (RotateToPlayer()) {// no anim should be playing, will just use idle
                    pFlowTimer = 1.5f;
                    state = BossScript.State.PHASE3;
                }
                break;
            case BossScript.State.PHASE3:
                HandlePhase3();
                break;
            case BossScript.State.PHASE3END:
                break;
            default:
                break;
        }

        // handle white hit flash
        if (pShowWhiteHitTimer > 0f) {
            pShowWhiteHitTimer -= Time.deltaTime;
            // The flash is undone in one of two ways. If the roller currently shows the hit
            // material, only the roller is restored. Otherwise every cached renderer gets the
            // shared ship material back.
            if (pShowWhiteHitTimer <= 0f) {
                if (pDoughRoller != null && pDoughRoller.renderer.material == hitMaterial) {
                    pDoughRoller.renderer.material = motherShipMaterial;
                } else {
                    foreach (Renderer lRenderer in pAllRenderers) {
                        if (lRenderer != null) {
                            lRenderer.sharedMaterial = motherShipMaterial;
                        }
                    }
                }
            }
        }
        
        // Death phase 1
        if (pExplosionTimerPhase1 > 0f) {
            
            // `Phase1Death` sets this timer to 600, so the bursts continue until the explosion cut
            // scene's exit sets it to 0.
            pExplosionTimerPhase1 -= Time.deltaTime;
            if (pExplosionTimerPhase1 > 0f) {
                pNextExplosion -= Time.deltaTime;
                if (pNextExplosion < 0f) {

                    // Each 0.1 s, three explosions spawn at random points 45 to 55 units from a
                    // center 50 units above the boss, with a random shot sound. Each explosion
                    // object is destroyed when its particle duration ends.
                    pNextExplosion = 0.1f;
                    
                    GameObject lExplosion = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                    lExplosion.transform.position = transform.position + new Vector3(0f, 50f, 0f) + Random.onUnitSphere*Random.Range(45f, 55f);
                    Destroy(lExplosion, lExplosion.particleSystem.duration);
                    
                    GameObject lExplosion2 = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                    lExplosion2.transform.position = transform.position + new Vector3(0f, 50f, 0f) + Random.onUnitSphere*Random.Range(45f, 55f);
                    Destroy(lExplosion2, lExplosion2.particleSystem.duration);
                    
                    GameObject lExplosion3 = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                    lExplosion3.transform.position = transform.position + new Vector3(0f, 50f, 0f) + Random.onUnitSphere*Random.Range(45f, 55f);
                    Destroy(lExplosion3, lExplosion3.particleSystem.duration);
                    
                    Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + Random.Range(1, 5));
                }
            }
        }
        
        // Death phase 2
        if (pExplosionTimerPhase2 > -9.9f) {
            // The previous value lets the code detect the frame the timer crosses zero, so
            // `Phase2DeathBoom` runs exactly once for a countdown that starts at 4 s.
            float lOldExplosionTimer = pExplosionTimerPhase2;
            pExplosionTimerPhase2 -= Time.deltaTime;
            if (pExplosionTimerPhase2 > 0f) {
                pNextExplosion -= Time.deltaTime;
                if (pNextExplosion < 0f) {
                    
                    pNextExplosion = 0.1f;
                    
                    GameObject lExplosion = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                    lExplosion.transform.position = transform.position + new Vector3(0f, 50f, 0f) + Random.onUnitSphere*Random.Range(45f, 55f);
                    Destroy(lExplosion, lExplosion.particleSystem.duration);
                    
                    GameObject lExplosion2 = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                    lExplosion2.transform.position = transform.position + new Vector3(0f, 50f, 0f) + Random.onUnitSphere*Random.Range(45f, 55f);
                    Destroy(lExplosion2, lExplosion2.particleSystem.duration);
                    
                    GameObject lExplosion3 = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                    lExplosion3.transform.position = transform.position + new Vector3(0f, 50f, 0f) + Random.onUnitSphere*Random.Range(45f, 55f);
                    Destroy(lExplosion3, lExplosion3.particleSystem.duration);
                    
                    Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + Random.Range(1, 5));
                }
                
            } else if (pExplosionTimerPhase2 <= 0f && 0f < lOldExplosionTimer) {
                // The crossing test requires the previous value to be above zero. A timer that
                // starts at or below zero never triggers the boom.
                Phase2DeathBoom();
            }
        }
        
        // Death phase 3
        if (pExplosionTimerPhase3 > -9.9f) {
            // The phase-3 countdown starts at 4 s. The old value is kept so the events at 3 s, 2 s
            // and 0 s each fire only on the frame they are crossed.
            float lOldExplosionTimer = pExplosionTimerPhase3;
            pExplosionTimerPhase3 -= Time.deltaTime;
            if (pExplosionTimerPhase3 > 0f) {
                pNextExplosion -= Time.deltaTime;
                // The small bursts center 115 units up near the head. They stop once the head gibs
                // exist, which happens when the timer crosses 2 s.
                if (pNextExplosion < 0f && pHeadGibs == null) {
                    
                    pNextExplosion = 0.1f;
                    
                    GameObject lExplosion = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                    lExplosion.transform.position = transform.position + new Vector3(0f, 115f, 0f) + Random.onUnitSphere*Random.Range(15f, 35f);
                    Destroy(lExplosion, lExplosion.particleSystem.duration);
                    
                    GameObject lExplosion2 = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                    lExplosion2.transform.position = transform.position + new Vector3(0f, 115f, 0f) + Random.onUnitSphere*Random.Range(15f, 35f);
                    Destroy(lExplosion2, lExplosion2.particleSystem.duration);
                    
                    GameObject lExplosion3 = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                    lExplosion3.transform.position = transform.position + new Vector3(0f, 115f, 0f) + Random.onUnitSphere*Random.Range(15f, 35f);
                    Destroy(lExplosion3, lExplosion3.particleSystem.duration);
                    
                    Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + Random.Range(1, 5));
                }
                
                if (pExplosionTimerPhase3 <= 3f && 3f < lOldExplosionTimer) { // a little bit before the explosion actually happens
                    Scripts.audioManager.PlaySFX("MotherShip", "MotherShipPhase3Death", 1.0f);
                }
                
                // At the 2 s mark the head bone gets a charge effect for 2 s and a gib prefab in
                // place of the head mesh and glasses. The gibs are put on the gibs layer with the
                // gib physics material. Their rigidbodies are added later, in `Phase3DeathBoom`.
                if (pExplosionTimerPhase3 <= 2f && 2f < lOldExplosionTimer) { // show head and explosion
                    Transform lHeadBone = pNeckBone.Find("MotherShip Head"); // hack this bone, to convert it into gibs with explosions
                    GameObject lBeamObject = Loader.LoadGameObject("Shared", "Effects/MotherShipHeadCharge");
                    lBeamObject.transform.parent = lHeadBone;
                    lBeamObject.transform.localPosition = Vector3.zero;
                    lBeamObject.transform.localRotation = Quaternion.Euler(-90.0f, 0f, 90f);
                    Destroy(lBeamObject, 2.0f);
                    
                    
                    pHeadGibs = Loader.LoadGameObject("MotherShip", "MotherShipHeadGibs_Prefab");
                    lHeadBone.Find("MotherShipGrannyGlasses").renderer.enabled = false;
                    pHeadGibs.transform.parent = lHeadBone;
                    pHeadGibs.transform.localPosition = Vector3.zero;
                    pHeadGibs.transform.localRotation = Quaternion.identity;
                    foreach (Transform lTrans in pHeadGibs.transform) {
                        lTrans.gameObject.layer = GameData.gibsLayer;
                        lTrans.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");
                    }
                    pAnimMesh.transform.Find("MotherShipGrannyHead").renderer.enabled = false;
                    
                }
            } else if (pExplosionTimerPhase3 <= 0f && 0f < lOldExplosionTimer) {
                Phase3DeathBoom();
            }
        }
        
    }
    
    /// <summary>
    /// Only the state changes and the spin run here. The guns are enabled separately by
    /// `ActivateGuns` and handle themselves. The sub-state loop is SPINUP, SPINNING for 2 s,
    /// SPINDOWN, OPENINGBAYS, RELEASEFROMBAY for 2 s, CLOSINGBAYS, then SPINUP again.
    /// </summary>
    private void HandlePhase1() {
        
        if (Data.cheats && Input.GetKeyDown(KeyCode.Period)) {
            // The cheat zeroes the gun counters and calls `Phase1Death` directly, bypassing the
            // boss-health check in `Damage`.
            CheatKillAllGuns();
            GameData.bossHealth = -1f;
            Phase1Death();
        }
        
        switch (pState1) {
            case BossScript.StatePhase1.FIRINGGUNS:
                break;
            case BossScript.StatePhase1.SPINDOWN:
                // The spin eases toward zero but stops adjusting within 0.1, so the threshold here
                // is 0.1 and the speed is then snapped to exactly 0 before the bays open.
                if (pRotYAngleSpeed <= 0.1f) {
                    pRotYAngleSpeed = 0f;
                    OpenBays();
                    pState1 = BossScript.StatePhase1.OPENINGBAYS;
                }
                break;
            case BossScript.StatePhase1.SPINUP:
                // Once the speed is within 0.1 of the configured rotation speed, it is clamped to
                // just below that speed and held for 2 s.
                if (pRotYAngleSpeed > pMotherShipProps["Phase1"].d["RotationSpeed"].f - 0.1f) {
                    pRotYAngleSpeed = pMotherShipProps["Phase1"].d["RotationSpeed"].f - 0.1f;
                    pFlowTimer = 2.0f;
                    pState1 = BossScript.StatePhase1.SPINNING;
                }
                break;
            case BossScript.StatePhase1.SPINNING:
                pFlowTimer -= Time.deltaTime;
                if (pFlowTimer <= 0.0f) {
                    pTargetYAngleSpeed = 0f;
                    pState1 = BossScript.StatePhase1.SPINDOWN;
                }
                break;
            case BossScript.StatePhase1.OPENINGBAYS:
                // Only the first docking bay is polled. The bays are opened and closed together,
                // and the first bay's state stands in for all of them.
                if (pDockingBayScripts[0].IsBayOpen()) {
                    pFlowTimer = 2.0f;
                    pState1 = BossScript.StatePhase1.RELEASEFROMBAY;
                }
                break;
            case BossScript.StatePhase1.CLOSINGBAYS:
                if (pDockingBayScripts[0].IsBayClosed()) {
                    pTargetYAngleSpeed = pMotherShipProps["Phase1"].d["RotationSpeed"].f;
                    pState1 = BossScript.StatePhase1.SPINUP;
                }
                break;
            case BossScript.StatePhase1.RELEASEFROMBAY:
                pFlowTimer -= Time.deltaTime;
                if (pFlowTimer <= 0.0f) {
                    CloseBays();
                    pState1 = BossScript.StatePhase1.CLOSINGBAYS;
                }
                break;
            default:
                break;
        }
        
        // The speed approaches the target exponentially at a rate of 2 per second and stops once
        // within 0.1. Example: from 0 toward 90 with a 0.02 s frame, the speed rises by 90 × 2 ×
        // 0.02 = 3.6.
        if (Mathf.Abs(pRotYAngleSpeed - pTargetYAngleSpeed) > 0.1f) {
            pRotYAngleSpeed += (pTargetYAngleSpeed - pRotYAngleSpeed) * 2f * Time.deltaTime;
        }
        
        // he spins! Animated model forced to proper rotation.
        pRotYAngle += pRotYAngleSpeed * Time.deltaTime;
        // Keeps the yaw in the range 0 to 360 so it cannot grow without bound over a long fight.
        if (pRotYAngle >= 360.0f) { pRotYAngle -= 360.0f; }
        if (pRotYAngle < 0.0f) { pRotYAngle += 360.0f; }
        transform.rotation = Quaternion.Euler(0, pRotYAngle, 0);
    }
    
    /// <summary>
    /// The roller proxy collider is copied onto the roller every frame, so hits on it follow the
    /// animation. The sub-states alternate between a roller attack and a cherry-bomb attack, each
    /// ending in a forced idle before the next turn toward the player.
    /// </summary>
    private void HandlePhase2() {
        
        if (Data.cheats && Input.GetKeyDown(KeyCode.Period)) {
            GameData.bossHealth = -1f;
            Phase2Death();
        }
        
        if (pDoughRoller != null) {
            pDoughRollerProxy.transform.position = pDoughRoller.transform.position;
            pDoughRollerProxy.transform.rotation = pDoughRoller.transform.rotation;
        }
        
        switch (pState2) {
            case BossScript.StatePhase2.IDLE:
                
                // The idle length is set by the attack that just ended: the configured idle after
                // a roller or cherry hit, or a fixed 3 s after the roller is destroyed.
                pPhase2ForcedIdle -= Time.deltaTime;
                if (pPhase2ForcedIdle <= 0f) {
                    CrossFadeToNewAnimation("Phase2Rotate", 0.2f);
                    pState2 = BossScript.StatePhase2.ROTATETOPLAYER;
                }
                break;
            case BossScript.StatePhase2.ROTATETOPLAYER:
                // rotate back to player and attack
                if (RotateToPlayer()) {
                    // The action toggles 0 → 1 → 0, starting from 0, so the first attack after
                    // facing the player is the roller attack. Roller and cherry attacks then
                    // alternate.
                    pPhase2Action = (pPhase2Action + 1) % 2;
                    
                    if (pPhase2Action == 1) {
                        
                        // Without a roller, the boss first plays the grab clip, which restores the
                        // roller partway through, and then goes on to the anticipation.
                        if (pHasDoughRoller) {
                            CrossFadeToNewAnimation("Phase2AnticipateRoller", 0.2f);
                            pAnticipateRollerSound.enabled = true;
                            pAnticipateRollerSound.Play();
                            pFlowTimer = pMotherShipProps["DoughRoller"].d["AnticipationTime"].f;
                            pState2 = BossScript.StatePhase2.ANTICIPATEDOUGHROLLER;
                        } else {
                            CrossFadeToNewAnimation("Phase2GrabRoller", 0.2f);
                            pFlowTimer = pAnimMesh.animation["Phase2GrabRoller"].length;
                            pState2 = BossScript.StatePhase2.GRABDOUGHROLLER;
                        }
                    }
                    
                    if (pPhase2Action == 0) {
                        
                        // throw cherry bomb, grab it first if he does not have one
                        if (pHasCherryBomb) {
                            CrossFadeToNewAnimation("Phase2ThrowCherry", 0.2f);
                            pState2 = BossScript.StatePhase2.THROWCHERRY;
                        } else {
                            CrossFadeToNewAnimation("Phase2GrabCherry", 0.2f);
                            pFlowTimer = pAnimMesh.animation["Phase2GrabCherry"].length;
                            pState2 = BossScript.StatePhase2.GRABCHERRY;
                            
                        }
                        
                    }
                } else {
                    // find animation events from animation files, that are not in the FSM, since the FSM holds no animation-as-time-segment logic
                    float lCurrAnimRotateTime = pAnimMesh.animation["Phase2Rotate"].time % pConstAnimLengthRotate;
                    // A stomp fires when the playhead passes either step time within the looping
                    // clip. Example: step time 0.5 with previous time 0.48 and current 0.52
                    // triggers one stomp. When the clip wraps, the current time is smaller than
                    // the previous one, so no stomp fires.
                    if ((pPrevAnimRotateTime < pRotateAnimStep1Time && pRotateAnimStep1Time < lCurrAnimRotateTime) || (pPrevAnimRotateTime < pRotateAnimStep2Time && pRotateAnimStep2Time < lCurrAnimRotateTime)) { DoBoomStep(); }
                    pPrevAnimRotateTime = lCurrAnimRotateTime;
                }
                
                break;
            case BossScript.StatePhase2.GRABDOUGHROLLER:
                RotateToPlayer();// rotate but ignore it an dcontinue animation
                
                float oldFlowTimerDough = pFlowTimer;
                pFlowTimer -= Time.deltaTime;
                // The roller comes back on the frame the countdown passes the grab frame
                // threshold. Its health is reset with the same halving of the multiplier above
                // 1.95 that is used when it is first set up.
                if (oldFlowTimerDough >= pGrabRollerFrame && pGrabRollerFrame > pFlowTimer) {
                    float lDiffHealthMultiplier = pDiffSetting["OpponentHealthMultiplier"].f;
                    if (lDiffHealthMultiplier >= 1.95f) lDiffHealthMultiplier *= 0.5f;
                    pDoughRollerHealth = pMotherShipProps["DoughRoller"].d["Health"].f * lDiffHealthMultiplier;
                    pDoughRoller.renderer.enabled = true;
                    pDoughRollerProxy.collider.enabled = true;
                    pHasDoughRoller = true;
                }
                
                // Leaves 0.2 s early so the cross-fade into anticipation overlaps the end of the
                // grab clip.
                if (pFlowTimer <= 0.2f) {
                    CrossFadeToNewAnimation("Phase2AnticipateRoller", 0.2f);
                    pFlowTimer = pMotherShipProps["DoughRoller"].d["AnticipationTime"].f;
                    pAnticipateRollerSound.enabled = true;
                    pAnticipateRollerSound.Play();
                    pState2 = BossScript.StatePhase2.ANTICIPATEDOUGHROLLER;
                }
                
                
                break;
            case BossScript.StatePhase2.ANTICIPATEDOUGHROLLER:
                RotateToPlayer();// rotate but ignore it an dcontinue animation
                
                pFlowTimer -= Time.deltaTime;
                // After the configured anticipation time, the looping anticipation sound is
                // stopped and disabled, and the whack clip starts with its own countdown.
                if (pFlowTimer <= 0.0f) {
                    pAnticipateRollerSound.Stop();
                    pAnticipateRollerSound.enabled = false;
                    WhackDoughRoller();
                    pState2 = BossScript.StatePhase2.WHACKDOUGHROLLER;
                }
                
                break;
            case BossScript.StatePhase2.WHACKDOUGHROLLER:  // anim already started
                RotateToPlayer();// rotate but ignore it an dcontinue animation
                
                
                float oldFrame = pWhackRollerTime;
                pWhackRollerTime -= Time.deltaTime;
                
                // Player damage is applied once, on the frame the whack timer passes the
                // configured hit frame. The timer counts down from the clip length, and the hit time
                // was converted to match it.
                if (oldFrame >= pDoughRollerHitTime && pDoughRollerHitTime > pWhackRollerTime) {
                    // Damage is the roller's configured damage times the difficulty multiplier.
                    // The taunt flag set here decides how the whack ends.
                    GameData.player.playerScript.Damage(pMotherShipProps["DoughRoller"].d["Damage"].f * pDiffSetting["DamageMultiplier"].f);
                    Scripts.audioManager.PlaySFX("MotherShip", "MotherShipPhase2Taunt");
                    Scripts.levelScript.AddCameraShake(pPlayerGO.transform.position, 1.5f);
                    pDoTaunt = true;
                }
                
                if (pWhackRollerTime < 0f) {
                    CrossFadeToNewAnimation("Phase2Idle", 0.2f);
                    // The forced idle is set before the branch, so after a taunt the `IDLE` state
                    // still waits this long before turning again.
                    pPhase2ForcedIdle = pMotherShipProps["DoughRoller"].d["IdleTimeAfterHit"].f;
                    if (pDoTaunt) {
                        pFlowTimer = pAnimMesh.animation["Phase2Taunt"].length - 0.2f;
                        CrossFadeToNewAnimation("Phase2Taunt", 0.2f);
                        pState2 = BossScript.StatePhase2.TAUNT;
                    } else {
                        pState2 = BossScript.StatePhase2.IDLE;
                    }
                }
                break;
            case BossScript.StatePhase2.DOUGHROLLERDESTROYED:  // anim already started
                // Waits out the roller hit reaction clip (its length minus 0.2 s, as set in
                // `DestroyDoughRoller`), then idles for a fixed 3 s.
                pFlowTimer -= Time.deltaTime;
                
                if (pFlowTimer <= 0f) {
                    pPhase2ForcedIdle = 3f;
                    CrossFadeToNewAnimation("Phase2Idle", 0.2f);
                    pState2 = BossScript.StatePhase2.IDLE;
                }
            
                break;
            case BossScript.StatePhase2.GRABCHERRY:
                RotateToPlayer();// rotate but ignore it an dcontinue animation
                
                float oldChFrame = pFlowTimer;
                pFlowTimer -= Time.deltaTime;
                // On the grab frame, a bomb is created in the left hand with its script disabled,
                // so it rides along with the hand until the throw.
                if (oldChFrame >= pGrabCherryFrame && pGrabCherryFrame > pFlowTimer) {
                    GameObject lCherryBomb = Loader.LoadGameObject("MotherShip", "MotherShipCherryBomb_Prefab");
                    lCherryBomb.transform.parent = pLeftHandBone;
                    lCherryBomb.transform.localPosition = new Vector3(-8.5f, -8.0f, 1.2f);
                    lCherryBomb.transform.localRotation = Quaternion.identity;
                    lCherryBomb.transform.localScale = Vector3.one;
                    pCherryBombScript = lCherryBomb.AddComponent<CherryBombScript>();
                    
                    float lDiffHealthMultiplier = pDiffSetting["OpponentHealthMultiplier"].f;
                    // The bomb's health uses the same halving of the multiplier above 1.95, and
                    // its damage is scaled by the difficulty's damage multiplier.
                    if (lDiffHealthMultiplier > 1.95) lDiffHealthMultiplier *= 0.5f;
                    pCherryBombScript.Initialize(
                            pMotherShipProps["CherryBomb"].d["Damage"].f * pDiffSetting["DamageMultiplier"].f,
                            pMotherShipProps["CherryBomb"].d["Health"].f * lDiffHealthMultiplier,
                                    pPlayerGO.transform,
                                    Vector3.zero,
                                    pMotherShipProps["CherryBomb"].d["Projectile"].s);
                    pCherryBombScript.enabled = false;
                    pHasCherryBomb = true;
                }
                
                if (pFlowTimer <= 0.2f) {
                    CrossFadeToNewAnimation("Phase2ThrowCherry", 0.2f);
                    pFlowTimer = pAnimMesh.animation["Phase2ThrowCherry"].length;
                    pState2 = BossScript.StatePhase2.THROWCHERRY;
                }
                
                break;
            case BossScript.StatePhase2.THROWCHERRY:
                RotateToPlayer();// rotate but ignore it an dcontinue animation
                
                float oldThFrame = pFlowTimer;
                pFlowTimer -= Time.deltaTime;
                // On the throw frame, the bomb is detached and its script and collider are
                // enabled, with a spin around its own right axis. `pHasCherryBomb` is cleared even
                // if the bomb was already destroyed.
                if (oldThFrame >= pThrowCherryFrame && pThrowCherryFrame > pFlowTimer) {
                    if (pCherryBombScript != null) {
                        pCherryBombScript.transform.parent = null;
                        pCherryBombScript.enabled = true;
                        pCherryBombScript.collider.enabled = true;
                        pCherryBombScript.rigidbody.angularVelocity = pCherryBombScript.transform.right * 5.0f;
                    }
                    pHasCherryBomb = false;
                }
                
                if (pFlowTimer <= 0.2f) {
                    // The idle length after a throw comes from the cherry bomb's configured idle
                    // time.
                    pPhase2ForcedIdle = pMotherShipProps["CherryBomb"].d["IdleTimeAfterHit"].f;
                    CrossFadeToNewAnimation("Phase2Idle", 0.2f);
                    pState2 = BossScript.StatePhase2.IDLE;
                }
                
                break;
            case BossScript.StatePhase2.TAUNT:  // anim already started
                
                pFlowTimer -= Time.deltaTime;
                
                if (pFlowTimer <= 0f) {
                    pDoTaunt = false;
                    CrossFadeToNewAnimation("Phase2Idle", 0.2f);
                    pState2 = BossScript.StatePhase2.IDLE;
                }
                
                break;
            default:
                break;
        }
    }
    
    /// <summary>
    /// The glass proxies and hit flashes are updated every frame before the sub-state switch. The
    /// idle state alternates a laser attack from the glasses with a volley of mouth projectiles.
    /// The mouth volley swaps the head proxy for the uvula proxy while the mouth is open.
    /// </summary>
    private void HandlePhase3() {
        if (Data.cheats && Input.GetKeyDown(KeyCode.Period)) {
            GameData.bossHealth = -1f;
            Phase3Death();
        }
        
        if (pGlassesLeft != null) {
            // The proxies are placed at fixed local points on each lens object, so they follow the
            // head animation. A destroyed lens leaves its proxy where it was last placed, and that
            // proxy is itself destroyed with the lens.
            pLeftGlassProxy.transform.position = pGlassesLeft.transform.TransformPoint(new Vector3(-30.35f, 37.48f, 10.5f));
        }
        if (pGlassesRight != null) {
            pRightGlassProxy.transform.position = pGlassesRight.transform.TransformPoint(new Vector3(-30.35f, 37.48f, -10.5f));
        }
        
        // handle glasses hit flash
        if (pShowGlassLeftWhiteHitTimer > 0f) {
            pShowGlassLeftWhiteHitTimer -= Time.deltaTime;
            if (pShowGlassLeftWhiteHitTimer <= 0f) {
                if (pGlassesLeft != null) {
                    pGlassesLeft.transform.GetChild(0).renderer.material = motherShipMaterial;
                }
            }
        }
        if (pShowGlassRightWhiteHitTimer > 0f) {
            pShowGlassRightWhiteHitTimer -= Time.deltaTime;
            if (pShowGlassRightWhiteHitTimer <= 0f) {
                if (pGlassesRight != null) {
                    pGlassesRight.transform.GetChild(0).renderer.material = motherShipMaterial;
                }
            }
        }
        
        // The laser material's texture scrolls upward by one unit per second for the whole phase,
        // whether or not a laser is showing.
        pLaserScroll += Time.deltaTime;
        pLaserMaterial.SetTextureOffset("_MainTex", Vector2.up*pLaserScroll);
        
        switch (pState3) {
            case BossScript.StatePhase3.IDLE:
                RotateToPlayer();
                pFlowTimer -= Time.deltaTime;
                if (pFlowTimer <= 0f) {
                    // The action alternates: 0 fires the lasers and 1 opens the mouth. With both
                    // lenses gone, 0 is changed to 1 before the next check, so the mouth volley
                    // starts in the same frame.
                    pPhase3Action = (pPhase3Action + 1) % 2;
                    
                    if (pPhase3Action == 0) {
                        if (pGlassesLeft == null && pGlassesRight == null) {  // if glasses already destroyed, go the other path
                            pPhase3Action = 1;
                        } else { // fire lasers
                            // The beam sound loops until one of the `StopSound` calls in
                            // `BEAMINGLASERS` or `Phase3Death`. Each surviving lens gets its own
                            // laser, aimed at the player and reporting hits back through
                            // `LaserHitPlayer`.
                            Scripts.audioManager.PlaySFX("MotherShip", "MotherShipLaserBeam", 1.0f, -1);
                            if (pGlassesLeft != null) {
                                GameObject lLaserGO = Loader.LoadGameObject("MotherShip", "Effects/MotherShipLaser_Prefab");
                                lLaserGO.transform.parent = pGlassesLeft.transform;
                                lLaserGO.transform.localPosition = new Vector3(-29.8f, 37.8f, 10.5f);
                                lLaserGO.transform.localRotation = Quaternion.Euler(-80.0f, 0f, 0f);
                                pLeftLaserScript = lLaserGO.AddComponent<LaserScript>();
                                pLeftLaserScript.Initialize(pPlayerGO.transform, this);
                            }
                            
                            if (pGlassesRight != null) {
                                GameObject lLaserGO = Loader.LoadGameObject("MotherShip", "Effects/MotherShipLaser_Prefab");
                                lLaserGO.transform.parent = pGlassesRight.transform;
                                lLaserGO.transform.localPosition = new Vector3(-29.8f, 37.8f, -10.5f);
                                lLaserGO.transform.localRotation = Quaternion.Euler(-100.0f, 0f, 0f);
                                pRightLaserScript = lLaserGO.AddComponent<LaserScript>();
                                pRightLaserScript.Initialize(pPlayerGO.transform, this);
                            }
                            
                            pHitPlayerWithLaserSignal = false;
                            pFlowTimer = pMotherShipProps["Glasses"].d["LaserDuration"].f;
                            pState3 = BossScript.StatePhase3.BEAMINGLASERS;
                        }
                    }
                    
                    if (pPhase3Action == 1) {   // fire mouth projectiles
                        CrossFadeToNewAnimation("Phase3OpenMouth", 0.2f);
                        // 0.2 s of mouth opening before the first projectile.
                        pFlowTimer = 0.2f;
                        pState3 = BossScript.StatePhase3.OPENINGMOUTH;
                    }
                }
                break;
            case BossScript.StatePhase3.OPENINGMOUTH:
                RotateToPlayer();
                pFlowTimer -= Time.deltaTime;
                if (pFlowTimer <= 0f) {
                    // The volley size is read fresh from the properties each time. The first shot
                    // comes 0.1 s after the mouth is fully open.
                    pNumProjectilesLeft = pMotherShipProps["Phase3"].d["NumMouthProjectiles"].i;
                    pIntervalBetweenProjectiles = 0.1f;
                    // While the mouth is open, the head proxy is off and the uvula proxy is on, so
                    // shots can reach the uvula.
                    pHeadProxy.SetActive(false);
                    pUvulaProxy.SetActive(true);
                    pState3 = BossScript.StatePhase3.OPENMOUTH;
                }
                break;
            case BossScript.StatePhase3.OPENMOUTH:
                RotateToPlayer();
                pIntervalBetweenProjectiles -= Time.deltaTime;
                // After the last projectile there is a 1 s pause. Then the head proxy is restored
                // and the idle clip plays, with 3 s of idle to let the mouth close.
                if (pNumProjectilesLeft <= 0) {
                    if (pIntervalBetweenProjectiles <= 0f) {
                        pHeadProxy.SetActive(true);
                        pUvulaProxy.SetActive(false);
                        pFlowTimer = 3f; // let the animation have time to close
                        CrossFadeToNewAnimation("Phase3Idle", 0.2f);
                        pState3 = BossScript.StatePhase3.IDLE;
                    }
                } else if (pIntervalBetweenProjectiles <= 0f) {
                    FireMouthProjectile();
                    pNumProjectilesLeft--;
                    // Example: with a volley of 6, shots 1 to 5 are each followed by the
                    // configured interval, and after shot 6 the 1 s closing pause runs instead.
                    if (pNumProjectilesLeft == 0) {
                        pIntervalBetweenProjectiles = 1.0f;
                    } else {
                        pIntervalBetweenProjectiles = pMotherShipProps["Phase3"].d["IntervalBetweenProjectiles"].f;
                    }
                }
                break;
            case BossScript.StatePhase3.BEAMINGLASERS:
                RotateToPlayer();
                // If both lenses are destroyed mid-beam, the boss returns to idle at once. The
                // timer check below still runs this frame with the new 2 s value.
                if (pGlassesLeft == null && pGlassesRight == null) {
                    pFlowTimer = 2f;
                    CrossFadeToNewAnimation("Phase3Idle", 0.2f);
                    Scripts.audioManager.StopSound("MotherShipLaserBeam");
                    pState3 = BossScript.StatePhase3.IDLE;
                }
                pFlowTimer -= Time.deltaTime;
                // The beam ends when its duration runs out or when a laser reported a hit. Both
                // lasers are destroyed either way.
                if (pFlowTimer <= 0f || pHitPlayerWithLaserSignal) {
                    // will hit player if not already hit
                    // clean up and go to other behaviour
                    if (pLeftLaserScript != null) {
                        Destroy(pLeftLaserScript.gameObject);
                    }
                    if (pRightLaserScript != null) {
                        Destroy(pRightLaserScript.gameObject);
                    }
                    
                    if (pHitPlayerWithLaserSignal) {
                        // The hit is applied here rather than in the laser callback: damage scaled
                        // by difficulty, camera shake, an explosion at the player, an impact
                        // sound, then the taunt clip.
                        GameData.player.playerScript.Damage(pMotherShipProps["Glasses"].d["Damage"].f * pDiffSetting["DamageMultiplier"].f);
                        Scripts.levelScript.AddCameraShake(pPlayerGO.transform.position, 1.5f);
                        GameObject lExpl = Loader.LoadGameObject("Shared", "Effects/Explosion");
                        lExpl.transform.position = GameData.player.playerScript.transform.position;
                        lExpl.transform.parent = LevelScript.effectGroup.transform;
                        Destroy(lExpl, lExpl.particleSystem.duration);
                        Scripts.audioManager.PlaySFX("Impacts/ImpactLaser");
                        CrossFadeToNewAnimation("Phase3Taunt", 0.2f);
                        pFlowTimer = pAnimMesh.animation["Phase3Taunt"].length - 0.2f;
                        pState3 = BossScript.StatePhase3.TAUNT;
                    } else {
                        pFlowTimer = 2f;
                        CrossFadeToNewAnimation("Phase3Idle", 0.2f);
                        pState3 = BossScript.StatePhase3.IDLE;
                    }
                    Scripts.audioManager.StopSound("MotherShipLaserBeam");
                }
                break;
            case BossScript.StatePhase3.TAUNT:
                RotateToPlayer();
                pFlowTimer -= Time.deltaTime;
                if (pFlowTimer <= 0f) {
                    pFlowTimer = 2f;
                    CrossFadeToNewAnimation("Phase3Idle", 0.2f);
                    pState3 = BossScript.StatePhase3.IDLE;
                }
                break;
        }
    }
    
    /// <summary>
    /// Called by the laser scripts created in `HandlePhase3`. Repeated calls before the next update
    /// only raise the same flag, so a beam damages once.
    /// </summary>
    public void LaserHitPlayer() {
        pHitPlayerWithLaserSignal = true; // do actual making of damage in update function, since this is called from LaserScript.FixedUpdate()
    }
    
    /// <summary>
    /// Runs after the animation is applied each frame. It collapses the neck, arm and leg bones to
    /// zero scale, which hides the figure's limbs through the intro and the whole ship phase. From
    /// phase 2 on, the animation's scales are left alone.
    /// </summary>
    void LateUpdate() {
        switch (state) {
            case BossScript.State.INTRO:
            case BossScript.State.PHASE1START:
            case BossScript.State.PHASE1:
            case BossScript.State.PHASE1END:
                pNeckBone.localScale = Vector3.zero;
                pLeftArmBone.localScale = Vector3.zero;
                pRightArmBone.localScale = Vector3.zero;
                pLeftLegBone.localScale = Vector3.zero;
                pRightLegBone.localScale = Vector3.zero;
                break;
        }
    }
    
    /// <summary>
    /// Routes a hit by collider name. Gun proxies damage their gun. Once all guns are gone, the
    /// roller proxy damages the roller in phase 2, the glass proxies damage their lens, and any
    /// other collider lowers the shared boss health. A health of zero or less triggers the current
    /// phase's death.
    /// </summary>
    public void Damage(DamageInfo aDamageInfo) {
        // emergency exit: Do not damage when dead.
        if (GameData.player.playerScript.IsDead()) return;
        
        // Hits in the intro, the start states and the end states are ignored, which also ignores
        // hits during the cut scenes between phases.
        if (state != BossScript.State.PHASE1 && state != BossScript.State.PHASE2 && state != BossScript.State.PHASE3) return;
        
        if (aDamageInfo.colliderName.Contains("Head")) return;
        
        if (aDamageInfo.colliderName.Contains("CherryGun")) {
            int lGunIndex;
            // "CherryGun" has nine letters, so index 9 holds the gun number. Example:
            // "CherryGun3Proxy" gives 3, which indexes the 1-based gun array filled in
            // `SetupGuns`. A name whose tenth character is not a digit is ignored.
            if (!int.TryParse(aDamageInfo.colliderName.Substring(9, 1), out lGunIndex)) return;
            
            // A true result counts the gun as lost, so the counter drops once per destroyed gun.
            // When both counters reach zero, renderers are re-collected and the body proxies are
            // turned on.
            if (pCherryGunScripts[lGunIndex].Damage(aDamageInfo)) {
                pAliveCherryGuns--;
                if (pAliveCherryGuns == 0 && pAliveFlameGuns == 0) {
                    // reconstruct renderers
                    pAllRenderers = gameObject.GetComponentsInChildren<Renderer>();
                    pBodyProxy.SetActive(true);
                    pBodyTopProxy.SetActive(true);
                }
            }
        } else if (aDamageInfo.colliderName.Contains("FlameGunTurret")) {
            int lGunIndex;
            // "FlameGunTurret" has fourteen letters, so index 14 holds the gun number. Example:
            // "FlameGunTurret5Proxy" gives 5.
            if (!int.TryParse(aDamageInfo.colliderName.Substring(14, 1), out lGunIndex)) return;
            
            if (pFlameGunScripts[lGunIndex].Damage(aDamageInfo)) {
                pAliveFlameGuns--;
                if (pAliveCherryGuns == 0 && pAliveFlameGuns == 0) {
                    // reconstruct renderers
                    pAllRenderers = gameObject.GetComponentsInChildren<Renderer>();
                    pBodyProxy.SetActive(true);
                    pBodyTopProxy.SetActive(true);
                }
            }
        } else if (pAliveCherryGuns == 0 && pAliveFlameGuns == 0 && GameData.bossHealth > 0f) {
            // The roller takes damage only in phase 2 while it is held. At zero health it is
            // destroyed. Otherwise it flashes white for 0.07 s, and the timer restore in
            // `SpecificUpdate` puts back only the roller's material.
            if (state == BossScript.State.PHASE2 && pHasDoughRoller && aDamageInfo.colliderName.Contains("Roller")) {// Phase 2, if still holds roller
                // damage the roller
                pDoughRollerHealth -= aDamageInfo.damage;
                if (pDoughRollerHealth <= 0f) {// destroy roller
                    DestroyDoughRoller();
                } else {
                    pShowWhiteHitTimer = 0.07f;
                    pDoughRoller.renderer.material = hitMaterial;
                }
                
            } else if (aDamageInfo.colliderName == "RightGlassProxy" || aDamageInfo.colliderName == "LeftGlassProxy") {
                // damage glasses
                if (aDamageInfo.colliderName.StartsWith("L")) {
                    // The lens health guard means that once a lens reaches zero, it is replaced by
                    // its broken version only once, and later hits on it do nothing.
                    if (pLeftGlassHealth > 0f) {
                        pLeftGlassHealth -= aDamageInfo.damage;
                        if (pLeftGlassHealth <= 0f) {
                            if (pGlassesLeft != null) {
                                pBrokenGlassesLeft = Loader.LoadGameObject("MotherShip", "MotherShipGrannyGlassesLeftBroken_Prefab");
                                pBrokenGlassesLeft.transform.parent = pGlassesLeft.transform.parent;
                                pBrokenGlassesLeft.transform.localPosition = Vector3.zero;
                                pBrokenGlassesLeft.transform.localRotation = Quaternion.identity;
                                
                                // The intact lens and its proxy are destroyed, which makes
                                // `pGlassesLeft` null for the phase-3 checks that choose between
                                // lasers and the mouth volley.
                                Destroy(pGlassesLeft);
                                Destroy(pLeftGlassProxy);
                                
                                GameObject lExpl = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                                lExpl.transform.position = pBrokenGlassesLeft.transform.GetChild(0).renderer.bounds.center;
                                Destroy(lExpl, lExpl.particleSystem.duration);
                            }
                        } else {
                            pShowGlassLeftWhiteHitTimer = 0.07f;
                            pGlassesLeft.transform.GetChild(0).renderer.material = hitMaterial;
                        }
                    }
                } else {
                    if (pRightGlassHealth > 0f) {
                        pRightGlassHealth -= aDamageInfo.damage;
                        if (pRightGlassHealth <= 0f) {
                            if (pGlassesRight != null) {
                                pBrokenGlassesRight = Loader.LoadGameObject("MotherShip", "MotherShipGrannyGlassesRightBroken_Prefab");
                                pBrokenGlassesRight.transform.parent = pGlassesRight.transform.parent;
                                pBrokenGlassesRight.transform.localPosition = Vector3.zero;
                                pBrokenGlassesRight.transform.localRotation = Quaternion.identity;
                                
                                Destroy(pGlassesRight);
                                Destroy(pRightGlassProxy);
                                
                                GameObject lExpl = Loader.LoadGameObject("Shared", "Effects/MotherShipExplosion");
                                lExpl.transform.position = pBrokenGlassesRight.transform.GetChild(0).renderer.bounds.center;
                                Destroy(lExpl, lExpl.particleSystem.duration);
                            }
                        } else {
                            pShowGlassRightWhiteHitTimer = 0.07f;
                            pGlassesRight.transform.GetChild(0).renderer.material = hitMaterial;
                        }
                    }
                }
            } else {
                // damage boss
                GameData.bossHealth -= aDamageInfo.damage;
                // Each phase checks its own state, so only one death method runs. Each of them
                // moves the state to its `END` value.
                if (GameData.bossHealth <= 0f) {
                    if (state == BossScript.State.PHASE1) Phase1Death();
                    if (state == BossScript.State.PHASE2) Phase2Death();
                    if (state == BossScript.State.PHASE3) Phase3Death();
                } else { // just hit it, white flash
                    pShowWhiteHitTimer = 0.07f;
                    // The hit flash writes the shared material on every cached renderer, and the
                    // restore in `SpecificUpdate` writes the ship material back.
                    foreach (Renderer lRenderer in pAllRenderers) {
                        if (lRenderer != null) {
                            lRenderer.sharedMaterial = hitMaterial;
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Hits guns 1 through 8 of both kinds with 1000 damage and an empty collider name. It then
    /// sets both counters to zero directly instead of counting what each gun reported.
    /// </summary>
    private void CheatKillAllGuns() {
        DamageInfo lDamageInfo = new DamageInfo(string.Empty, 1000f, string.Empty, Vector3.up, Vector3.zero);
        for (int i = 1; i <= 8; i++) {
            if (pCherryGunScripts[i] != null) pCherryGunScripts[i].Damage(lDamageInfo);
            if (pFlameGunScripts[i] != null) pFlameGunScripts[i].Damage(lDamageInfo);

        }
        pAliveCherryGuns = pAliveFlameGuns = 0;
        // reconstruct renderers
        pAllRenderers = gameObject.GetComponentsInChildren<Renderer>();
    }
    
    public override EnemyScript.BulletHitType SpecificBulletHit(DamageInfo aDamageInfo) {
        return EnemyScript.BulletHitType.METAL;
    }
    
    /// <summary>
    /// Turns the boss around Y toward the player at a constant `pRotateToPlayerSpeed` degrees per
    /// second, taking the shorter way. It returns whether the angle was already within 1 degree
    /// before this frame's step. Callers that only want the turning ignore the result.
    /// </summary>
    private bool RotateToPlayer() {
        bool lIsRotatedToPlayer = false;

        Vector3 lCarrierDir = pPlayerGO.transform.position - transform.position;
        lCarrierDir.y = 0f; // keep it level
        float lAngleToPlayer = Vector3.Angle(lCarrierDir, Vector3.forward);
        // `Vector3.Angle` is unsigned (0 to 180), so it is negated when the player is on the −X
        // side, giving the signed yaw used by `Quaternion.Euler`.
        if (lCarrierDir.x < 0f) { lAngleToPlayer = -lAngleToPlayer; }

        float lAngleMove = lAngleToPlayer - pCurrentAngle;
        // Wraps the difference into −180 to 180 so the boss takes the shorter way. Example:
        // current 170, target −170 gives −340, which wraps to +20, a clockwise turn through 180.
        if (lAngleMove >= 180f)  { lAngleMove -= 360f; }
        if (lAngleMove < -180f)  { lAngleMove += 360f; }
        lIsRotatedToPlayer = Mathf.Abs(lAngleMove) < 1f;

        // Only the sign of the difference is kept, so the turn runs at a fixed rate. Example: at
        // 10 degrees per second and a 0.02 s frame, each step is 0.2 degrees, small enough to
        // settle inside the 1 degree window.
        if (lAngleMove > 0f) { lAngleMove = pRotateToPlayerSpeed; }
        if (lAngleMove < 0f) { lAngleMove = -pRotateToPlayerSpeed; }

        pCurrentAngle += lAngleMove * Time.deltaTime;
        // Keeps the stored angle in −180 to 180, matching the range of the target angle so the
        // difference stays meaningful.
        if (pCurrentAngle >= 180f)  { pCurrentAngle -= 360f; }
        if (pCurrentAngle < -180f)  { pCurrentAngle += 360f; }
        transform.rotation = Quaternion.Euler(0, pCurrentAngle, 0);
        
        return lIsRotatedToPlayer;
    }
    
    /// <summary>
    /// Adds controller scripts to the gun and docking bay meshes under the pie bottom bone. Guns 1
    /// to 8 of each kind are linked to their hit proxies by name and left disabled until
    /// `ActivateGuns`.
    /// </summary>
    private void SetupGuns() {
        // Size 9 with slot 0 unused, so the number parsed from a proxy name indexes the array
        // directly.
        pCherryGunScripts = new MotherShipCherryGunScript[9];
        pFlameGunScripts = new MotherShipFlameGunScript[9];
        
        Transform lBottomBone = pPelvisRootBone.Find("MotherShip Pelvis/MotherShip Spine1/MotherShipPieBottom");
        
        for (int i=1; i<=8; i++) {  // Cherrry Guns
            pCherryGunScripts[i] = lBottomBone.Find("MotherShipCherryGun00" + i.ToString()).gameObject.AddComponent<MotherShipCherryGunScript>();
            GameObject lProxy = transform.Find("CherryGun" + i.ToString() + "Proxy").gameObject;
            pCherryGunScripts[i].SetProxy(lProxy);
            pCherryGunScripts[i].enabled = false;  // wait for boss to start before shooting
        }
        
        for (int i=1; i<=8; i++) {  // Flame guns
            pFlameGunScripts[i] = lBottomBone.Find("MotherShipFlameGunBase00" + i.ToString()).gameObject.AddComponent<MotherShipFlameGunScript>();
            GameObject lProxy = transform.Find("FlameGunTurret" + i.ToString() + "Proxy").gameObject;
            pFlameGunScripts[i].SetProxy(lProxy);
            pFlameGunScripts[i].enabled = false;  // wait for boss to start before shooting
        }
        
        pDockingBayScripts = new List<MotherShipDockingBayScript>();
        for (int i=1; i<=5; i++) {
            // Bays 1, 3, 4 and 5 are animated, and bay 2 is skipped. `Phase2DeathBoom` destroys
            // bay 2 by path, since it is not in the list.
            if (i == 2) continue;
            MotherShipDockingBayScript lDockingBayScript = lBottomBone.Find("MotherShipDockingBay00"+i.ToString()).gameObject.AddComponent<MotherShipDockingBayScript>();
            lDockingBayScript.Initialize();
            pDockingBayScripts.Add(lDockingBayScript);
        }
    }
    
    /// <summary>
    /// One foot stomp: camera shake at the player and one of four stomp sounds, cycling 1, 2, 3, 4,
    /// 1.
    /// </summary>
    private void DoBoomStep() {
        Scripts.levelScript.AddCameraShake(pPlayerGO.transform.position, 1.0f);
        Scripts.audioManager.PlaySFX("MotherShip", "MotherShipFootStomp"+pFootStompSound);
        pFootStompSound++;
        if (pFootStompSound > 4) pFootStompSound = 1;
    }
    
    /// <summary>
    /// Finds the roller on the right hand and its proxy, which stays inactive until `StartPhase2`.
    /// It sets the first roller health and measures the real whack duration.
    /// </summary>
    private void SetupDoughRoller() {
        pDoughRollerProxy = transform.Find("GrannyRollerProxy").gameObject; pDoughRollerProxy.SetActive(false);
        pDoughRollerProxy.tag = "Hittable";
        float lDiffHealthMultiplier = pDiffSetting["OpponentHealthMultiplier"].f;
        if (lDiffHealthMultiplier >= 1.95f) lDiffHealthMultiplier *= 0.5f;
        pDoughRollerHealth = pMotherShipProps["DoughRoller"].d["Health"].f * lDiffHealthMultiplier;
        pDoughRoller = pPelvisRootBone.Find("MotherShip Pelvis/MotherShip Spine1/MotherShip Spine2/MotherShip Spine4/MotherShip R Clavicle/MotherShip R UpperArm/MotherShip R Forearm/MotherShip R Hand/MotherShipGrannyRoller").gameObject;
        
        // Dividing by the playback speed gives wall-clock seconds. Example: a 2 s clip at speed 2
        // counts down from 1 s.
        pConstWhackRollerTime = pAnimMesh.animation["Phase2WhackRoller"].length / pAnimMesh.animation["Phase2WhackRoller"].speed;
    }
    
    /// <summary>
    /// The countdown must be reset before the state is set, since `WHACKDOUGHROLLER` detects the
    /// hit frame by comparing consecutive countdown values.
    /// </summary>
    private void WhackDoughRoller() {
        pWhackRollerTime = pConstWhackRollerTime;
        CrossFadeToNewAnimation("Phase2WhackRoller", 0.2f);
        pState2 = BossScript.StatePhase2.WHACKDOUGHROLLER;
    }

    
    /// <summary>
    /// Replaces the roller with explosions and physics gibs, and hides it and disables its
    /// collider. A later roller attack then goes through the grab clip first. The boss's animation
    /// is interrupted only if this happens during anticipation or the whack.
    /// </summary>
    private void DestroyDoughRoller() {
        pHasDoughRoller = false;

        GameObject lExpl = Loader.LoadGameObject("Shared", "Effects/ExplosionGrenade2");
        lExpl.transform.position = pDoughRoller.transform.TransformPoint(new Vector3(-12.63f, -0.26f, -20.62f));
        Destroy(lExpl, lExpl.particleSystem.duration);
        
        GameObject lExpl2 = Loader.LoadGameObject("Shared", "Effects/ExplosionGrenade2");
        lExpl2.transform.position = pDoughRoller.transform.TransformPoint(new Vector3(-13.18f, 5.68f, -43.81f));
        Destroy(lExpl2, lExpl2.particleSystem.duration);
        
        GameObject lExpl3 = Loader.LoadGameObject("Shared", "Effects/ExplosionGrenade2");
        lExpl3.transform.position = pDoughRoller.transform.TransformPoint(new Vector3(-14.00f, 10.29f, -70.12f));
        Destroy(lExpl3, lExpl3.particleSystem.duration);
        
        GameObject lGibs = Loader.LoadGameObject("MotherShip", "MotherShipRollerGibs_Prefab");
        lGibs.transform.position = pDoughRoller.transform.position;
        lGibs.transform.rotation = pDoughRoller.transform.rotation;
        foreach (Transform lTrans in lGibs.transform) {
            lTrans.gameObject.layer = GameData.gibsLayer;
            // Each gib flies upward with a random spread and spin and falls under an added
            // constant force of 300. Its collider is removed after 2 to 2.5 s, and the whole group
            // goes after 3 s.
            lTrans.rigidbody.velocity = Vector3.up*15.0f + Random.onUnitSphere*30.0f;
            lTrans.rigidbody.angularVelocity = Random.onUnitSphere*Random.Range(5f, 35f);
            lTrans.rigidbody.angularDrag = 0.7f;
            lTrans.rigidbody.drag = 0.7f;
            lTrans.gameObject.AddComponent<ConstantForce>().force = Vector3.down*300f;
            lTrans.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            lTrans.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");
            Destroy(lTrans.collider, 2f + Random.Range(0f, 0.5f) );
        }
        Destroy(lGibs, 3.0f);
        
        Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + Random.Range(1, 5));
        
        pDoughRoller.renderer.enabled = false;
        pDoughRollerProxy.collider.enabled = false;
        
        // animation control here
        if (pState2 == BossScript.StatePhase2.WHACKDOUGHROLLER || pState2 == BossScript.StatePhase2.ANTICIPATEDOUGHROLLER) { // if already in animation, end it, here. If not, end the next update loop using pState2.
            // if in anticipation, also stop sound
            if (pAnticipateRollerSound.enabled) { pAnticipateRollerSound.Stop();  pAnticipateRollerSound.enabled = false; }
            // A pending taunt means the whack already hit the player. The taunt is left to play,
            // and the reaction clip is skipped.
            if (!pDoTaunt) {
                CrossFadeToNewAnimation("Phase2Hit", 0.2f);
                pFlowTimer = pAnimMesh.animation["Phase2Hit"].length - 0.2f;
                pState2 = BossScript.StatePhase2.DOUGHROLLERDESTROYED;
            } else {
                // do nothing, let taunt finish, player will notice that it does not hit him anymore
            }
        }
    }
    
    /// <summary>
    /// Called when the intro cut scene ends. The hover clip is started only if it is not already
    /// playing, so the cross-fade done at the end of the intro is not restarted.
    /// </summary>
    private void StartPhase1() {
        if (!pAnimMesh.animation.IsPlaying("Phase1Hoover")) {
            pAnimMesh.animation.Play("Phase1Hoover");
        }
        // The guns are turned on 1.5 s after the intro cut scene ends. The ship spins up first.
        pFlowTimer = 1.5f;
        pState1 = BossScript.StatePhase1.SPINUP;
        state = BossScript.State.PHASE1START;
    }
    
    /// <summary>
    /// Enables guns 1 to 8 of both kinds. It runs once, when `PHASE1START` ends.
    /// </summary>
    private void ActivateGuns() {
        for (int i = 1; i <= 8; i++) {
            pCherryGunScripts[i].enabled = true;
            pFlameGunScripts[i].enabled = true;
        }
    }
    
    /// <summary>
    /// Calls `OpenBay` on every bay in the list. `HandlePhase1` then waits on the first bay's
    /// state.
    /// </summary>
    private void OpenBays() {
        foreach (MotherShipDockingBayScript lScript in pDockingBayScripts) {
            lScript.OpenBay();
        }
    }
    
    private void CloseBays() {
        foreach (MotherShipDockingBayScript lScript in pDockingBayScripts) {
            lScript.CloseBay();
        }
    }
    
    /// <summary>
    /// Starts the explosion cut scene. It zeroes the spin angle so the ship faces a fixed
    /// direction, adds the phase-1 score, and leaves the explosion bursts running until the cut
    /// scene's exit.
    /// </summary>
    private void Phase1Death() {
        CrossFadeToNewAnimation("Phase1Explode", 0.2f);
        
        // 600 s only keeps the bursts going indefinitely. The cut scene's exit ends them by
        // setting the timer to 0.
        pExplosionTimerPhase1 = 600f;
        transform.rotation = Quaternion.identity;
        pRotYAngle = 0f;
        Scripts.levelScript.EnterCutScene("CamBossPhase1Explode");
        
        GameData.player.score += pMotherShipProps["Phase1"].d["Score"].i;
        
        state = BossScript.State.PHASE1END;
    }

    /// <summary>
    /// Called from the crash cut scene's exit. It stops the phase-1 explosions, switches the turn
    /// speed, and starts the stand-up clip. It exposes the roller, head, leg and body proxies and
    /// prepares a reusable anticipation sound.
    /// </summary>
    private void StartPhase2() {
        // −1 keeps the phase-1 timer below the 0.01 check in `PHASE1END` and the 0 check for
        // bursts, so neither runs again.
        pExplosionTimerPhase1 = -1f;
        pRotateToPlayerSpeed = pMotherShipProps["Phase2"].d["RotationSpeed"].f;
        
        pAnimMesh.animation.Play("Phase2Start");
        Scripts.audioManager.PlaySFX("MotherShip", "MotherShipPhase2Start");
        // Divided by the clip speed so the wait matches the real playing time. It is ended early
        // by the phase-2 start cut scene's exit.
        pFlowTimer = (pAnimMesh.animation["Phase2Start"].length - 0.2f) / pAnimMesh.animation["Phase2Start"].speed;
        
        pDoughRollerProxy.SetActive(true);
        pCreamDots.renderer.enabled = true;
        
        pHeadProxy.SetActive(true);
        pLeftLegProxy.SetActive(true);  pRightLegProxy.SetActive(true);
        pBodyProxy.SetActive(true); pBodyTopProxy.SetActive(true);
                
        // The looping sound is created once and immediately stopped and disabled. The anticipation
        // states re-enable and replay it, so the same source is reused for every attack.
        pAnticipateRollerSound = Scripts.audioManager.PlaySFX("MotherShip", "MotherShipPhase2AnticipateRoller", 1.0f, -1);
        pAnticipateRollerSound.Stop();
        pAnticipateRollerSound.enabled = false;
        
        state = BossScript.State.PHASE2START;
    }
    
    /// <summary>
    /// Faces the boss in a fixed direction, starts the 4 s explosion countdown and the death cut
    /// scene, adds the score, and removes any bomb still held or in flight.
    /// </summary>
    private void Phase2Death() {
        CrossFadeToNewAnimation("Phase2Death", 0.2f);
        
        transform.rotation = Quaternion.identity;
        pRotYAngle = 0f;
        pExplosionTimerPhase2 = 4f;
        Scripts.levelScript.EnterCutScene("CamBossPhase2Death");
        // The anticipation sound source is removed here because phase 3 does not use it.
        Destroy(pAnticipateRollerSound);
        
        GameData.player.score += pMotherShipProps["Phase2"].d["Score"].i;
        
        if (pCherryBombScript != null) Destroy(pCherryBombScript.gameObject);
        
        state = BossScript.State.PHASE2END;
    }
    
    /// <summary>
    /// Runs once, when the phase-2 death timer crosses zero. It spawns seven large explosions
    /// around the body and throws body gibs. It hides the limbs and pie meshes and destroys the
    /// roller, the bays, the cream and the body and leg proxies. Only the head remains, with an
    /// engine effect attached.
    /// </summary>
    private void Phase2DeathBoom() {
        GameObject lExpl = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl.transform.position = transform.position + new Vector3(0f, 130, 0f);
        Destroy(lExpl, lExpl.particleSystem.duration);
        
        GameObject lExpl2 = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl2.transform.position = transform.position + new Vector3(0f, 70, 0);
        Destroy(lExpl2, lExpl2.particleSystem.duration);
        
        GameObject lExpl3 = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl3.transform.position = transform.position + new Vector3(-50f, 70, 0);
        Destroy(lExpl3, lExpl3.particleSystem.duration);
        
        GameObject lExpl4 = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl4.transform.position = transform.position + new Vector3(50f, 70, 0);
        Destroy(lExpl4, lExpl4.particleSystem.duration);
        
        GameObject lExpl5 = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl5.transform.position = transform.position + new Vector3(0, 70, -50f);
        Destroy(lExpl5, lExpl5.particleSystem.duration);
        
        GameObject lExpl6 = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl6.transform.position = transform.position + new Vector3(0, 70, 50f);
        Destroy(lExpl6, lExpl6.particleSystem.duration);
        
        GameObject lExpl7 = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl7.transform.position = transform.position + new Vector3(0f, 40, 0f);
        Destroy(lExpl7, lExpl7.particleSystem.duration);
        
        Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + Random.Range(1, 5));
        
        // Yeah baby!
        Destroy(pDoughRoller);
        Destroy(pDoughRollerProxy);
        GameObject lGibs = Loader.LoadGameObject("MotherShip", "MotherShipGibs_Prefab");
        lGibs.transform.position = transform.position;
        lGibs.transform.rotation = transform.rotation;
        foreach (Transform lTrans in lGibs.transform) {
            lTrans.gameObject.layer = GameData.gibsLayer;
            // These gibs fly with a wider spread (40), spin more slowly, and fall under a force of
            // 150. They live for 5 s.
            lTrans.rigidbody.velocity = Vector3.up*10.0f + Random.onUnitSphere*40.0f;
            lTrans.rigidbody.angularVelocity = Random.onUnitSphere*Random.Range(0f, 3f);
            lTrans.rigidbody.angularDrag = 0.7f;
            lTrans.rigidbody.drag = 0.7f;
            lTrans.gameObject.AddComponent<ConstantForce>().force = Vector3.down*150f;
            lTrans.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            lTrans.collider.material = Loader.LoadPhysicMaterial("Shared", "Gibs_PhysicMaterial");
            Destroy(lTrans.collider, 2f + Random.Range(0f, 0.5f) );
        }
        Destroy(lGibs, 5.0f);
        
        // Kill parts on cookie
        pAnimMesh.transform.Find("MotherShipGrannyLArm").renderer.enabled = false;
        pAnimMesh.transform.Find("MotherShipGrannyLLeg").renderer.enabled = false;
        pAnimMesh.transform.Find("MotherShipGrannyRArm").renderer.enabled = false;
        pAnimMesh.transform.Find("MotherShipGrannyRLeg").renderer.enabled = false;
        
        Transform lSpine1Bone = pPelvisRootBone.Find("MotherShip Pelvis/MotherShip Spine1");
        lSpine1Bone.Find("MotherShipPieBottom").renderer.enabled = false;
        lSpine1Bone.Find("MotherShip Spine2/MotherShipPieTop").renderer.enabled = false;
        
        // Bay 2 is not in `pDockingBayScripts`, so it is destroyed by its path.
        Destroy(pPelvisRootBone.Find("MotherShip Pelvis/MotherShip Spine1/MotherShipPieBottom/MotherShipDockingBay002").gameObject);
        Destroy(pCreamDots);
        Destroy(pCreamTop);
        
        foreach (MotherShipDockingBayScript lScript in pDockingBayScripts) {
            Destroy(lScript.gameObject);
        }
        
        // remove proxies
        Destroy(transform.Find("BodyProxy").gameObject);
        Destroy(transform.Find("BodyTopProxy").gameObject);
        Destroy(transform.Find("LeftLegProxy").gameObject);
        Destroy(transform.Find("RightLegProxy").gameObject);
        
        
        // The shadow shrinks from 50 to 20 to match the head alone.
        pShadowPlane.transform.localScale = Vector3.one * 20f;
        
        Transform lHeadBone = pNeckBone.Find("MotherShip Head"); // hack this bone, to convert it into gibs with explosions
        // The engine effect is parented to the head bone so it follows the head, and
        // `Phase3DeathBoom` destroys it.
        pEnginePS = Loader.LoadGameObject("Shared", "Effects/MotherShipEngine");
        pEnginePS.transform.parent = lHeadBone;
        pEnginePS.transform.localPosition = Vector3.zero;
        pEnginePS.transform.localRotation = Quaternion.identity;
    }
    
    /// <summary>
    /// Called from `PHASE2END` once the death timer reaches zero. It swaps the static glasses mesh
    /// for two separate lens objects with their own proxies and health, and loads the laser
    /// material that `HandlePhase3` scrolls.
    /// </summary>
    private void StartPhase3() {
        // basic start things
        pRotateToPlayerSpeed = pMotherShipProps["Phase2"].d["RotationSpeed"].f;
        CrossFadeToNewAnimation("Phase3Idle", 0.2f);
        // This value is replaced by 1.5 s when `PHASE3START` finishes turning toward the player.
        pFlowTimer = (pAnimMesh.animation["Phase3Idle"].length - 0.1f) / pAnimMesh.animation["Phase3Idle"].speed;
        
        state = BossScript.State.PHASE3START;
        
        // glasses setup
        Transform lHeadBone = pNeckBone.Find("MotherShip Head"); // on glasses on head bone, since the lasers should follow the head
        lHeadBone.Find("MotherShipGrannyGlasses").gameObject.SetActive(false);
        
        pGlassesLeft = Loader.LoadGameObject("MotherShip", "MotherShipGrannyGlassesLeft_Prefab");
        pGlassesLeft.transform.parent = lHeadBone;
        pGlassesLeft.transform.localPosition = Vector3.zero;
        pGlassesLeft.transform.localRotation = Quaternion.identity;
        
        pGlassesRight = Loader.LoadGameObject("MotherShip", "MotherShipGrannyGlassesRight_Prefab");
        pGlassesRight.transform.parent = lHeadBone;
        pGlassesRight.transform.localPosition = Vector3.zero;
        pGlassesRight.transform.localRotation = Quaternion.identity;
        
        pLeftGlassProxy.SetActive(true);
        pRightGlassProxy.SetActive(true);
        
        float lDiffHealthMultiplier = pDiffSetting["OpponentHealthMultiplier"].f;
        if (lDiffHealthMultiplier > 1.95f) lDiffHealthMultiplier *= 0.5f;
        // Both lenses get the same health, with the multiplier halved above 1.95 as for the boss.
        pLeftGlassHealth = pRightGlassHealth = pMotherShipProps["Glasses"].d["Health"].f * lDiffHealthMultiplier;
        
        pLaserMaterial = Loader.LoadMaterial("MotherShip", "MotherShipLaser_Material");
    }
    
    
    /// <summary>
    /// Launches one projectile from just above the jaw bone at 30 units per second, without
    /// gravity, in the boss's facing direction turned by a random yaw between −65 and 25 degrees.
    /// </summary>
    private void FireMouthProjectile() {
        Quaternion lDirRotation = Quaternion.LookRotation(transform.forward);
        
        Vector3 lDirection = lDirRotation * Quaternion.Euler(0f, Random.Range(-65f ,25f), Random.Range(-30f ,10f)) * Vector3.forward;
        
        GameObject lBarf = Loader.LoadGameObject("MotherShip", "Effects/MotherShipBarf_Prefab");
        lBarf.rigidbody.useGravity = false;
        lBarf.SetLayerRecursively(LayerMask.NameToLayer("Throwable")); // dirty!!!! will affect eventual prefab reference!
        // Ignoring the uvula proxy's collider keeps the projectile from colliding with the open
        // mouth it starts in.
        Physics.IgnoreCollision(lBarf.collider, pUvulaProxy.collider);
        lBarf.transform.position = pJawBone.transform.position + Vector3.up * 2f;
        lBarf.rigidbody.velocity = lDirection*30f;
        Collider[] lCollider = lBarf.GetComponentsInChildren<Collider>();
        foreach (Collider lSubCol in lCollider) {
            // Every collider on the projectile is tagged as hittable.
            lSubCol.tag = "Hittable";
        }
        // Damage is the configured projectile damage times the difficulty multiplier. The
        // projectile gets the player's transform and the configured projectile name.
        lBarf.AddComponent<BarfProjectileScript>().Initialize(
            pMotherShipProps["Phase3"].d["ProjectileDamage"].f * pDiffSetting["DamageMultiplier"].f,
            pPlayerGO.transform,
            Vector3.zero,
            pMotherShipProps["Phase3"].d["Projectile"].s
        );
        GameObject lTrail = Loader.LoadGameObject("Shared", "Effects/Projectiles/MotherShipBarfTrail_Prefab");
        lTrail.transform.parent = lBarf.transform;
        lTrail.transform.localPosition = Vector3.zero;
        lTrail.transform.localRotation = Quaternion.identity;
        Scripts.audioManager.PlaySFX("MotherShip", "MotherShipFlameGunShot");
    }
    
    /// <summary>
    /// Starts the 4 s head countdown and the death cut scene, and adds the score. It removes the
    /// lasers, the beam sound, all lens objects and the glass proxies, whether intact or broken.
    /// </summary>
    private void Phase3Death() {
        CrossFadeToNewAnimation("Phase3Death", 0.2f);
        
        pExplosionTimerPhase3 = 4f;
        transform.rotation = Quaternion.identity;
        Scripts.levelScript.EnterCutScene("CamBossPhase3Death");
        
        GameData.player.score += pMotherShipProps["Phase3"].d["Score"].i;
        
        if (pLeftLaserScript != null) {
            Destroy(pLeftLaserScript.gameObject);
        }
        if (pRightLaserScript != null) {
            Destroy(pRightLaserScript.gameObject);
        }
        Scripts.audioManager.StopSound("MotherShipLaserBeam");
        if (pLeftGlassProxy != null) { Destroy(pLeftGlassProxy); }
        if (pRightGlassProxy != null) { Destroy(pRightGlassProxy); }
        if (pGlassesLeft != null) { Destroy(pGlassesLeft); }
        if (pGlassesRight != null) { Destroy(pGlassesRight); }
        if (pBrokenGlassesLeft != null) { Destroy(pBrokenGlassesLeft); }
        if (pBrokenGlassesRight != null) { Destroy(pBrokenGlassesRight); }
        
        state = BossScript.State.PHASE3END;
    }
    
    /// <summary>
    /// Runs when the phase-3 timer crosses zero, after the head gibs were created at the 2 s mark,
    /// so `pHeadGibs` is set. It spawns the final explosions, launches the head gibs, and removes
    /// the engine effect, the head and uvula proxies, and the shadow.
    /// </summary>
    private void Phase3DeathBoom() {
        GameObject lExpl = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl.transform.position = transform.position + new Vector3(0f, 130, 0f);
        Destroy(lExpl, lExpl.particleSystem.duration);
        
        GameObject lExpl2 = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl2.transform.position = transform.position + new Vector3(20f, 130, 20);
        Destroy(lExpl2, lExpl2.particleSystem.duration);
        
        GameObject lExpl3 = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl3.transform.position = transform.position + new Vector3(-30f, 100, 10f);
        Destroy(lExpl3, lExpl3.particleSystem.duration);
        
        GameObject lExpl4 = Loader.LoadGameObject("MotherShip", "FinalExplosion_Prefab");
        lExpl4.transform.position = transform.position + new Vector3(10.0f, 110, -15f);
        Destroy(lExpl4, lExpl4.particleSystem.duration);
        
        GameObject lExpl7 = Loader.LoadGameObject("Shared", "Effects/MotherShipHeadExplosion");
        lExpl7.transform.position = pHeadGibs.transform.position;
        lExpl7.transform.rotation = pHeadGibs.transform.rotation;
        Destroy(lExpl7, lExpl7.particleSystem.duration);
        
        Scripts.audioManager.PlaySFX("Weapons/ShotExplosion" + Random.Range(1, 5));
        
        // Yeah baby!
        int lGibNum = 0;
        foreach (Transform lTrans in pHeadGibs.transform) {
            lTrans.gameObject.AddComponent<Rigidbody>();
            // Besides the upward push and random spread, each gib is pushed outward in proportion
            // to its distance from the gib center. Example: a piece 5 units from the center gets
            // 15 extra units per second away from it.
            lTrans.rigidbody.velocity = Vector3.up*50.0f + Random.onUnitSphere*40.0f + (lTrans.position-pHeadGibs.transform.position)*3f;
            lTrans.rigidbody.angularVelocity = Random.onUnitSphere*Random.Range(0f, 3f);
            lTrans.rigidbody.angularDrag = 0.7f;
            lTrans.rigidbody.drag = 0.7f;
            lTrans.gameObject.AddComponent<ConstantForce>().force = Vector3.down*50f;
            lTrans.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            Destroy(lTrans.collider, 2.5f + Random.Range(0f, 0.5f) );
            // The counter toggles 1, 0, 1, 0, so every second gib gets an explosion effect that
            // follows it for 4 s.
            lGibNum = (lGibNum + 1) %2;
            if (lGibNum == 0) {
                GameObject lPartExpl = Loader.LoadGameObject("Shared", "Effects/MotherShipGibExplosion");
                lPartExpl.transform.parent = lTrans;
                lPartExpl.transform.localPosition = Vector3.zero;
                Destroy(lPartExpl, 4.0f);
            }
        }
        Destroy(pHeadGibs, 5.0f);
        Destroy(pEnginePS);
        if (pHeadProxy != null) { Destroy(pHeadProxy); }
        if (pUvulaProxy != null) { Destroy(pUvulaProxy); }
        
        Destroy(pShadowPlane);
    }
    
    /// <summary>
    /// Cross-fades the clip and plays a matching sound effect when one exists. Example:
    /// "Phase2Idle" looks up "MotherShipPhase2Idle_SFX" and plays "MotherShipPhase2Idle". The death
    /// and anticipation clips are excluded: they are handled by the death timer and the looping
    /// anticipation sound.
    /// </summary>
    private void CrossFadeToNewAnimation(string aNewAnimationName, float aCrossFadeTime) {
        pAnimMesh.animation.CrossFade(aNewAnimationName, aCrossFadeTime);
        if (aNewAnimationName == "Phase3Death") return;
        if (aNewAnimationName == "Phase2AnticipateRoller") return;
        if (Loader.LoadAudio("MotherShip", "MotherShip" + aNewAnimationName + "_SFX") != null) {
            Scripts.audioManager.PlaySFX("MotherShip", "MotherShip" + aNewAnimationName, 1.0f);
        }
    }
    
    /// <summary>
    /// Kept empty. The boss reacts only to cut scene exits.
    /// </summary>
    public void EnterCutScene(string aCutSceneName) {
    }    
    
    /// <summary>
    /// Called when a cut scene ends, and it chains the fight forward. The intro starts phase 1. The
    /// phase-1 explosion leads to the crash cut scene, stops the bursts, and plays the crash sound
    /// 1.2 s later. The crash starts phase 2 with its cut scene. The phase-2 start cut scene
    /// releases the boss at once, and the phase-2 death cut scene shortens the explosion countdown.
    /// </summary>
    public void ExitCutScene(string aCutSceneName) {
        switch (aCutSceneName) {
            case "CamBossIntro":
                // remove the intro mp3 playthrough to save memory
                AudioSource lIntro = Scripts.audioManager.GetSound("MotherShipIntroLevel5");
                if (lIntro != null) Destroy(lIntro);
                StartPhase1();
                break;
            case "CamBossPhase1Explode":
                Destroy(pMotherShipEngine);
                CrossFadeToNewAnimation("Phase1Crash", 0.2f);
                Scripts.levelScript.EnterCutScene("CamBossPhase1Crash");
                // Setting the timer to 0 stops the bursts and lets the flow countdown in
                // `PHASE1END` run.
                pExplosionTimerPhase1 = 0f;
                pFlowTimer = 1.2f; // play collide sound
                break;
            case "CamBossPhase1Crash":
                StartPhase2();
                Scripts.levelScript.EnterCutScene("CamBossPhase2Start");
                break;
            case "CamBossPhase2Start":
                // A negative value makes `PHASE2START` switch to `PHASE2` on the next update.
                pFlowTimer = -0.1f;
                break;
            case "CamBossPhase2Death":
                // Cuts the remaining countdown to at most 0.1 s. The boom and phase 3 follow
                // almost at once, and a shorter remaining time is left unchanged.
                if (pExplosionTimerPhase2 > 0.1f) pExplosionTimerPhase2 = 0.1f;
                break;
        }
    }
}
