/*
 * Drives a melee enemy as a state machine on top of EnemyFloatScript, whose hooks it overrides. It
 * idles or patrols until it sees the player, runs toward them, and within melee range plays a
 * timed swing that deals damage partway through. A hit signal interrupts the active state with a
 * short stagger, and a blocked path leads to an evasive strafe or to idling. The approach sound's
 * enabled flag doubles as a marker that it is playing, so each path that stops it also disables
 * it.
 */
using UnityEngine;

public class TorbbitScript : EnemyFloatScript
{
    public enum STATE
    {
        IDLE,
        INITMOVE,
        RUNTOPLAYER,
        MELEEATTACK,
        EVADE,
        HIT,
        DYING,
        DEAD
    }

    public STATE pState;
    private float pMeleeAttackCooldown = 0;
    /// <summary>
    /// Counts down from pConstMeleeAnim during a swing; a negative value means no swing is in
    /// progress.
    /// </summary>
    private float pMeleeAnimTimer;
    private float pConstMeleeAnim = 1.0f;
    private float pMeleeAnimAttackTime = 0.3f;
    private AudioSource pAttackSound;

    public override void Init(string anEnemy, Vector3 aWalkToPos)
    {
        pEnemyType = "Torbbit";
        pProps = Data.Shared["Enemies"].d[anEnemy].d;
        
        pAttackSound = Scripts.audioManager.PlaySFX("Torbbit", "TorbbitApproach", 1, -1, gameObject);
        pAttackSound.Stop();
        pAttackSound.enabled = false;

        // A near-zero target means none was given, so the inherited pInitialMoveToPoint stays;
        // SpecificFloatStart only starts an initial move when its y is above -998.
        if (aWalkToPos.sqrMagnitude > 0.1f)
        {
            pInitialMoveToPoint = aWalkToPos;
        }
    }

    protected override void SpecificFloatStart()
    {
        // Death and hit clips are set to play once instead of looping.
        pAnimMesh.animation["DieFront"].wrapMode = WrapMode.Once;
        pAnimMesh.animation["DieBack"].wrapMode = WrapMode.Once;
        pAnimMesh.animation["DieHeadShot"].wrapMode = WrapMode.Once;
        for (int lIdx = 1; lIdx <= 3; lIdx++)
        {
            pAnimMesh.animation["Hit" + lIdx].wrapMode = WrapMode.Once;
        }

        // Worked example: a Melee clip of 1.2 s and ANIMSPEEDMULTIPLIER 1 give a swing of 0.95 s,
        // and subtracting the initial 0.3 makes the blow land when the timer passes 0.65, i.e. 0.3
        // s into the swing.
        pConstMeleeAnim = pAnimMesh.animation["Melee"].length - EnemyFloatScript.ANIMSPEEDMULTIPLIER * 0.25f;
        pMeleeAnimAttackTime = pConstMeleeAnim - pMeleeAnimAttackTime;

        if (pInitialMoveToPoint.y > -998)
        {
            MoveToPoint(pInitialMoveToPoint, pMoveSpeed);
            pAnimMesh.animation.Play("Run");
            pState = STATE.INITMOVE;
        }
        else
        {
            if (!pPatrolling)
            {
                pAnimMesh.animation.Play("Idle");
            }
            else
            {
                pAnimMesh.animation.Play("Run");
            }
        }
    }

    private void ReEvaluateState(bool aSetState)
    {
        // A pending hit overrides every other decision.
        if (pHitSignal)
        {
            ToHitState();
            return;
        }

        if (pCanSeePlayer && !pIsPlayerDead)
        {           
            if (MoveToGameObject(pPlayerGO, pMeleeRunSpeed))
            {
                pAttackSound.enabled = true;
                pAttackSound.Play();

                // The detection voice line plays only when called from IDLE with aSetState false,
                // not after a stagger or on reaching a target.
                if (!aSetState)
                {
                    Scripts.levelScript.EnemyTalk("Torbbit", "TorbbitDetection" + Random.Range(1, 7), gameObject);
                }
                pAnimMesh.animation.CrossFade("Run", 0.2f);
                pState = STATE.RUNTOPLAYER;
            }
            else
            {
                SpecificFloatPathBlocked();
            }

            return;
        }


        if (aSetState)
        {
            CannotSeePlayerOrPlayerDead();
        }
    }

    protected override void SpecificFloatUpdate()
    {
        switch (pState)
        {
            case STATE.IDLE:
                 ReEvaluateState(false);

                 // Patrolling is switched off once the enemy leaves IDLE.
                 if (pState != STATE.IDLE)
                 {
                     pPatrolling = false;
                 }
                break;
            case STATE.RUNTOPLAYER:
                if (pHitSignal)
                {
                    ToHitState();
                    break;
                }
                 
                 if (pCanSeePlayer && !pIsPlayerDead)
                 {                     
                     if (pDistToPlayerSQR <= pConstMeleeAttackRangeSQR)
                     {
                         StopMovement();
                         pOrientToPlayer = true;
                         pAttackSound.Stop();
                         pAttackSound.enabled = false;
                         pState = STATE.MELEEATTACK;
                     }
                 }
                 else
                 {
                     CannotSeePlayerOrPlayerDead();
                 }
                break;
            case STATE.MELEEATTACK:
                 if (pHitSignal)
                 {
                     ToHitState();
                     break;
                 }

                 // Between swings, a living player farther than 2 units (squared distance 4) is
                 // chased again, a dead one sends the enemy back to IDLE, and otherwise it stays
                 // and waits for the cooldown.
                 if (pMeleeAnimTimer < 0)
                 {
                     if (!pIsPlayerDead)
                     {
                         if (pDistToPlayerSQR > 4)
                         {
                             if (MoveToGameObject(pPlayerGO, pMeleeRunSpeed))
                             {
                                 pAttackSound.enabled = true;
                                 pAttackSound.Play();
                                 pAnimMesh.animation.CrossFade("Run", 0.2f);
                                 pMeleeAttackCooldown = 0;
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
                         pAnimMesh.animation.CrossFade("Idle", 0.2f);
                         pState = STATE.IDLE;
                     }
                 }

                 if (pMeleeAnimTimer >= 0)
                 {
                     float lPrevMeleeAnimTimer = pMeleeAnimTimer;
                     pMeleeAnimTimer -= Time.deltaTime;

                     // The blow fires once per swing, on the frame the timer crosses
                     // pMeleeAnimAttackTime; e.g. with an attack time of 0.65, a step from 0.66 to
                     // 0.64 triggers it.
                     if (pMeleeAnimTimer < pMeleeAnimAttackTime && pMeleeAnimAttackTime < lPrevMeleeAnimTimer)
                     {
                         ActualMeleeAttack();
                     }

                     if (pMeleeAnimTimer < 0)
                     {
                         pAnimMesh.animation.CrossFade("Idle", 0.2f);
                     }
                 }

                 // A new swing starts once the 1.5 s cooldown set by PrepareMeleeAttack drops
                 // below zero, regardless of whether the previous swing's timer has run out.
                 if (pMeleeAttackCooldown < 0)
                 {
                     PrepareMeleeAttack();
                 }
                 else
                 {
                     pMeleeAttackCooldown -= Time.deltaTime;
                 }
                break;
            case STATE.EVADE:
            // Update leaves these states only on a hit; otherwise they end through the
            // evasion-complete, target-reached or path-blocked hooks.
            case STATE.INITMOVE:
                 if (pHitSignal)
                 {
                     ToHitState();
                 }
                break;
            case STATE.HIT:
                 if (pHitSignal)
                 {
                    // While hits keep arriving, the stagger is restarted only when less than 0.05
                    // s of it remains, so a stream of hits does not reset the animation every
                    // frame; pHitTime runs down only on frames without a hit signal.
                    if(pHitTime < 0.05f)
                    {
                        ToHitState();
                    }
                 }
                 else
                 {
                     pHitTime -= Time.deltaTime;
                     if (pHitTime < 0.0f)
                     {
                         // When the stagger ends, the state is re-evaluated as a fresh decision,
                         // with no detection voice line.
                         ReEvaluateState(true);
                     }
                 }
                 break;
            case STATE.DYING:
                UpdateDeath();
                break;
            case STATE.DEAD:
                break;
            default:
                break;
        }
    }

    private void PrepareMeleeAttack()
    {
        pAnimMesh.animation.CrossFade("Melee", 0.2f);
        // The swing timer and the cooldown start together; the melee sound is TorbbitMelee1 to 3,
        // since the integer upper bound of Random.Range is excluded.
        pMeleeAnimTimer = pConstMeleeAnim;
        pMeleeAttackCooldown = 1.5f;
        Scripts.audioManager.PlaySFX("Torbbit", "TorbbitMelee" + Random.Range(1, 4), gameObject);
    }

    private void ActualMeleeAttack()
    {
        // Range is checked again at the moment of the blow, so a player who backs off during the
        // swing takes no damage.
        if (pDistToPlayerSQR <= pConstMeleeAttackRangeSQR)
        {
            float lPlayerHeightDiff = pPlayerGO.transform.position.y - transform.position.y;
            // Vertical window: with pScale 1 the player must be less than 1.7 units below and less
            // than 2 units above the enemy.
            if (-1.7f < lPlayerHeightDiff && lPlayerHeightDiff < 2.0f * pScale)
            {
                // BroadcastMessage reaches the player object and all its children, and missing
                // receivers are ignored.
                pPlayerGO.BroadcastMessage("Damage", pMeleeDamage, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private void CannotSeePlayerOrPlayerDead()
    {
        if (pAttackSound.enabled)
        {
            pAttackSound.Stop();
            pAttackSound.enabled = false;
        }

        if (pIsPlayerDead)
        {
            StopMovement();
            pAnimMesh.animation.CrossFade("Idle", 0.2f);
            pState = STATE.IDLE;
        }
        else
        {
            // A living but unseen player within notice range is still chased, without restarting
            // the approach sound stopped above.
            if (pDistToPlayerSQR <= pNoticeRangeSQR)
            {
                if (MoveToGameObject(pPlayerGO, pMeleeRunSpeed))
                {
                    pAnimMesh.animation.CrossFade("Run", 0.2f);
                    pOrientToPlayer = false;
                    pState = STATE.RUNTOPLAYER;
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
    } 

    private void ToHitState()
    {
        // Hit sounds are timed with real time since startup, so they stay at least
        // MINHITSOUNDLENGTH apart even when game time is scaled.
        if (Time.realtimeSinceStartup - pPlayerLastHitSound > EnemyFloatScript.MINHITSOUNDLENGTH)
        {
            pPlayerLastHitSound = Time.realtimeSinceStartup;
            Scripts.audioManager.PlaySFX("Torbbit", "TorbbitHit" + Random.Range(1, 5), gameObject);
        }

        StopMovement();
        pAnimMesh.animation.CrossFade("Hit" + (pNextHitAnim + 1), 0.05f);
        // The three hit clips cycle: pNextHitAnim 2 plays Hit3 and wraps back to 0.
        pNextHitAnim = ++pNextHitAnim % 3;
        pHitTime = EnemyFloatScript.HITLENGTH;
        pState = STATE.HIT;
    }

    protected override void SpecificFloatPathBlocked()
    {
        if (pAttackSound.enabled)
        {
            pAttackSound.Stop();
            pAttackSound.enabled = false;   
        }

        // The strafe direction comes from which side of the enemy the evasive position lies on: a
        // negative dot product with transform.right means left.
        if (DoEvasiveAction(transform.forward))
        {
            Vector3 lEvadePosDiff = pEvasivePosition - transform.position;
            lEvadePosDiff.y = 0;
            bool lEvadeLeft = Vector3.Dot(transform.right, lEvadePosDiff) < 0;
            if (lEvadeLeft)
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

    protected override void SpecificFloatEvasionComplete()
    {
        // The same chase decision as in ReEvaluateState, but without the hit check or the
        // detection voice line.
        if (pCanSeePlayer && !pIsPlayerDead)
        {           
            if (MoveToGameObject(pPlayerGO, pMeleeRunSpeed))
            {
                pAttackSound.enabled = true;
                pAttackSound.Play();
                pAnimMesh.animation.CrossFade("Run", 0.2f);
                pState = STATE.RUNTOPLAYER;
            }
            else
            {
                SpecificFloatPathBlocked();
            }

            return;

        }

        CannotSeePlayerOrPlayerDead();
    }

    protected override void SpecificFloatTargetReached()
    {
        ReEvaluateState(true);
    }

    protected override void SpecificFloatDie(bool aGibbed, bool aDeathSound)
    {
        if (pAttackSound != null && pAttackSound.enabled)
        {
            pAttackSound.Stop();
            pAttackSound.enabled = false;
        }

        // Gibbed deaths play no death clip; a head shot always uses DieHeadShot, and otherwise
        // front and back are equally likely.
        if (!aGibbed)
        {
            if (pHeadShot)
            {
                pAnimMesh.animation.CrossFade("DieHeadShot", 0.1f);                
            }
            else if(Random.value < 0.5f)
            {
                pAnimMesh.animation.CrossFade("DieFront", 0.2f);
            }
            else
            {
                pAnimMesh.animation.CrossFade("DieBack", 0.2f);
            }
        }

        if (aDeathSound)
        {
            Scripts.levelScript.EnemyTalk("Torbbit", "TorbbitDeath" + Random.Range(1, 4), gameObject, true);
        }

        // From here on, Update only calls UpdateDeath each frame.
        pState = STATE.DYING;
    }

    public override void PlayTauntSound()
    {
        Scripts.audioManager.PlaySFX("Torbbit", "TorbbitTaunt" + Random.Range(1, 4), gameObject);
    }
}
