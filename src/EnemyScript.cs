/*
 * Base component shared by enemies. A subclass Init must set pProps before Start, which loads
 * stats from pProps scaled by difficulty multipliers, builds the layer masks, tags colliders,
 * calls SpecificStart and creates the map icon. Update does nothing while paused. Otherwise it
 * measures the flat squared distance to the player and, while the player is in notice range and
 * the enemy is alive, refreshes line of sight by raycast every 30 frames before calling
 * SpecificUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyScript : MonoBehaviour 
{
    /// <summary>
    /// A y of -999 marks "no point"; subclasses test y against it.
    /// </summary>
    protected static Vector3 INVALIDPOINT = new Vector3(0,-999,0);

    protected Dictionary<string, DicEntry> pProps;

    protected string pEnemyType = string.Empty;
    protected string pModel = string.Empty;
    protected string pMaterialName = string.Empty;  
    protected float pScale = 1.0f;  
    protected float pHealth = 1.0f;    
    protected int pScore = 100;
    protected float pFloatDist = 1.0f;     
    protected float pMoveSpeed = 2.0f;
    protected float pMeleeRunSpeed = 10.0f;
    protected float pMeleeRangeSQR = 1.0f;
    protected float pRangedRangeSQR = 100.0f;
    protected float pNoticeRange = 20.0f;
    protected float pNoticeRangeSQR = 400.0f;
    protected float pMeleeDamage = 1.0f;
    protected float pRangedDamage = 1.0f;
    protected float pFireAccuracy = 0.5f;
    protected float pWeaponCooldown = 2.0f; 
    protected string pProjectile = "None"; // used to use a projectile script.
    protected bool pPatrol = true;

    protected Vector3 pInitialMoveToPoint = INVALIDPOINT;

    protected bool pDead;
    protected bool pHeadShot;
    protected bool pGibbed;

    // In combat
    protected GameObject pPlayerGO;
    /// <summary>
    /// Starts at 1000 and is overwritten on every unpaused Update.
    /// </summary>
    protected float pDistToPlayerSQR = 1000.0f;
    protected Vector3 pRayCastHeightOffset = Vector3.up * 1.5f;
    /// <summary>
    /// Starts at 0, so the first in-range Update raycasts at once; each raycast resets it to 30.
    /// </summary>
    int pCurrentPlayerRayFrameDelay = 0;
    int pConstPlayerRayFrameDelay = 30; // Won't have that many enemies at the same time...
    int pPlayerRayLayerMask;
    protected bool pCanSeePlayer = false;
    protected bool pIsPlayerDead = false;
    protected int pDefaultBuildingLayerMask;

    public string associatedTrigger = string.Empty;

	public enum BulletHitType
	{
		FLESH,
		METAL
	}
	
	public virtual EnemyScript.BulletHitType SpecificBulletHit(DamageInfo aDamageInfo)
	{
		return EnemyScript.BulletHitType.FLESH;
	}
	
    public virtual void Init(string anEnemy, Vector3 aWalkToPos) 
    {
    }

    public virtual void PlayTauntSound()
    {
        Debug.LogWarning("There is no taunt sound for this enemy.");
    }

    protected virtual void SpecificStart() 
    {
    }

	void Start()
	{
        name = "Enemy" + pEnemyType;
        
        // Prevent colliding with the build in grows / invisible walls
        KGFUtility.SetLayerRecursively(gameObject, GameData.enemyLayer);

        pPlayerGO = GameData.player.playerScript.gameObject;
        
        //LOAD TYPE SPECIFIC VARIABLES
        Dictionary<string, DicEntry> NPCProps = Data.Shared["DifficultySettings"].d[GameData.difficulty].d;

        pModel = pProps["Model"].s;
        pMaterialName = pProps["Material"].s;
        pScale = pProps["Scale"].f;
        pHealth = pProps["Health"].f * NPCProps["OpponentHealthMultiplier"].f;
        pScore = pProps["Score"].i;
        pFloatDist = pProps["FloatDist"].f;
        pMoveSpeed = pProps["MoveSpeed"].f;
        pMeleeRunSpeed = pProps["MeleeRunSpeed"].f;
        // The ranges are squared once here, so checks against pDistToPlayerSQR need no square
        // root; for example, RangedRange 20 becomes 400.
        pMeleeRangeSQR = pProps["MeleeRange"].f;
        pMeleeRangeSQR *= pMeleeRangeSQR;
        pRangedRangeSQR = pProps["RangedRange"].f;
        pRangedRangeSQR *= pRangedRangeSQR;
        pNoticeRange = pProps["NoticeRange"].f;
        pNoticeRangeSQR = pNoticeRange * pNoticeRange;
        pMeleeDamage = pProps["MeleeDamage"].f * NPCProps["DamageMultiplier"].f;
        pRangedDamage = pProps["RangedDamage"].f * NPCProps["DamageMultiplier"].f;
        pFireAccuracy = pProps["FireAccuracy"].f * NPCProps["FireAccuracyMultiplier"].f;
		// Kept in 0..1 because it is compared with Random.value; for example, 0.9*1.5=1.35 clamps
		// to 1, which means no shot is ever jittered.
		pFireAccuracy = Mathf.Clamp(pFireAccuracy, 0, 1);
		pWeaponCooldown = pProps["WeaponCooldown"].f * NPCProps["WeaponCooldownMultiplier"].f;
        pProjectile = pProps["Projectile"].s;
        pPatrol = pProps["Patrol"].b;

        // Each layer index is turned into its bit, and the bits are OR-ed together.
        pDefaultBuildingLayerMask = 1 << GameData.defaultLayer | 1 << GameData.buildingsLayer;
        pPlayerRayLayerMask = pDefaultBuildingLayerMask | 1 << GameData.playerLayer;

        // To make sure our bullet raycasts can hit the enemies
        Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();

        // Only colliders that exist at this point are tagged; objects that SpecificStart adds
        // afterwards are not.
        foreach (Collider collider in colliders)
        {
            collider.tag = "Hittable";
        }

        SpecificStart();

        Scripts.interfaceScript.CreateMapIcon(gameObject);
    }

	void Update () 
    {
        if (Data.pause == true) 
            return;

        Vector3 VecToPlayer = (pPlayerGO.transform.position - transform.position);
        // Zeroing y makes every distance check horizontal.
        VecToPlayer.y = 0;
        pDistToPlayerSQR = VecToPlayer.sqrMagnitude;

        if (pDistToPlayerSQR <= pNoticeRangeSQR && pHealth > 0.0f)
        {   
            pCurrentPlayerRayFrameDelay--;
            
            if(pCurrentPlayerRayFrameDelay <= 0)
            {
				UpdateCanSeePlayer();
            }
        }
        else
        {
            pCanSeePlayer = false;
        }

        SpecificUpdate();
	}

    protected void UpdateCanSeePlayer()
    {
        Vector3 DistToPlayer = (pPlayerGO.transform.position - transform.position);

        RaycastHit hit;

        // The ray starts 1.5 units above the origin and reaches only notice range. It sees the
        // player only when the first hit is the player object itself; when nothing is hit,
        // pCanSeePlayer keeps its previous value.
        if (Physics.Raycast(transform.position + pRayCastHeightOffset, DistToPlayer, out hit, pNoticeRange, pPlayerRayLayerMask))
        {
            pCanSeePlayer = (hit.collider.gameObject == pPlayerGO);
        }

        pCurrentPlayerRayFrameDelay = pConstPlayerRayFrameDelay;
    }

    // This is not nice, but should happen because there is no virtual update for playerDying functionality... there can be more complex enemystates for each type of enemy...
    public void PlayerDies()
    {
        pIsPlayerDead = true;
    }

    protected virtual void SpecificUpdate()
    {

    }

    public float GetHealth()
    {
        return pHealth;
    }
}
