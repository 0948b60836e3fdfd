/*
 * Drives a boss laser beam. After a start-up delay the beam stretches along its local z, then
 * sweeps between rotations randomly offset from the target. It raycasts against the player layer
 * each frame and reports hits to the boss script. Two effect objects created in Initialize follow
 * the beam's start and end and are destroyed with it. Update relies on the fields that Initialize
 * sets.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class LaserScript : MonoBehaviour {

	private Transform pTarget;
	
	private Transform pTransform;
	private BossScript pBossScript;
	
	private float pTimer = 0;
	private float pStartUpTimeRecip = 1;
	private float pLaserDuration = 1;
	private Dictionary<string, DicEntry> pLaserProps;
	
	private float pAngularSpeed;
	private bool pForceHitAtEnd;
	
	private Quaternion pTargetRotation = Quaternion.identity;
	
	private GameObject pLaserBase;
	private GameObject pLaserEnd;
	
	private float pRotateZAngle = 0;
	
	public void Initialize( Transform aTarget, BossScript aBossScript )
	{
		pTransform = transform;
		pTarget = aTarget;
		pBossScript = aBossScript;
		pLaserProps = Data.Shared["MotherShip"].d["Glasses"].d;
		// The 0.1 floor keeps the reciprocal finite when StartUpTime is zero or tiny.
		pStartUpTimeRecip = 1/Mathf.Max(0.1f, pLaserProps["StartUpTime"].f );
		pLaserDuration = pLaserProps["LaserDuration"].f;
		pAngularSpeed = pLaserProps["AngularSpeed"].f;
		pForceHitAtEnd = pLaserProps["ForceHitAtEnd"].b;
		
		pLaserBase = Loader.LoadGameObject("MotherShip","Effects/MotherShipLaserBase_Prefab");
		// Parenting to the beam's parent, not to the beam, keeps these effects out of the beam's z
		// scale.
		pLaserBase.transform.parent = pTransform.parent;
		pLaserEnd = Loader.LoadGameObject("MotherShip","Effects/MotherShipLaserEnd_Prefab");
		pLaserEnd.transform.parent = pTransform.parent;
		
		UpdateLaserEffects();
		
		PickNewTargetRotation(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( Data.pause ) return;
			
		pRotateZAngle = Time.deltaTime*360;		
		
		pTimer += Time.deltaTime;
		// Fraction of the start-up time that has passed. For example, with StartUpTime 2, the beam
		// starts growing at 1.5 s and reaches full length (z scale 30) at 2 s.
		float amplitude = pTimer*pStartUpTimeRecip;
		if( amplitude < 0.75f )
		{
			// no extra visual or changes
		}
		else if( amplitude < 1 ) // grow beam quickly
		{
			// visual 
			pTransform.localScale = new Vector3(1,1,120*(amplitude - 0.75f)); // when amplitude = 1, z scale = 30
		}
		else
		{
			pTransform.localScale = new Vector3(1,1,30);
		}
		
		
		if( amplitude > 1 )
		{
			// FORCE A HIT AT THE END!!!
			if( pForceHitAtEnd && pTimer > pLaserDuration-1.5f )
			{
				// do not randomize stuff!
				PickNewTargetRotation(true);
				// Overrides the configured speed for the rest of the beam's life.
				pAngularSpeed = 65;
			}
				// can't seem to safely compare quaternions, so I use angles
			if( Quaternion.Angle( pTransform.rotation, pTargetRotation ) <= 1 )
			{
				PickNewTargetRotation(false);
			}
			else
			{
				pTransform.rotation = Quaternion.RotateTowards( pTransform.rotation, pTargetRotation, pAngularSpeed*Time.deltaTime );
			}
			
			
			// Hits only the player layer within 200 units, and reports on every frame the ray
			// hits.
			if( Physics.Raycast(pTransform.position, pTransform.forward, 200, 1 << GameData.playerLayer) )
			{
				// Player is hit
				pBossScript.LaserHitPlayer();
			}
		
		}
		// rotates around the laser direction every frame, 360 degrees a second
		pTransform.rotation = pTransform.rotation * Quaternion.Euler(0,0,pRotateZAngle);
		
		UpdateLaserEffects();
	}
	
	void UpdateLaserEffects()
	{
		// TransformPoint applies the beam's scale, so at z scale 30 the end effect sits about 297
		// units along the beam.
		pLaserBase.transform.position = pTransform.TransformPoint(Vector3.forward*0.1f);
		pLaserBase.transform.rotation = pTransform.rotation;
		pLaserEnd.transform.position = pTransform.TransformPoint(Vector3.forward*9.9f);
		pLaserEnd.transform.rotation = pTransform.rotation;
	}
	
	private void PickNewTargetRotation( bool aForcePlayerHit )
	{
		Vector3 targetDir = (pTarget.position - pTransform.position);
		pTargetRotation = Quaternion.LookRotation(targetDir);
		// Offsets pitch and yaw by 10 to 30 degrees each, with a random sign. A forced hit keeps
		// the exact look rotation.
		if(!aForcePlayerHit) pTargetRotation = pTargetRotation * Quaternion.Euler( UnityEngine.Random.Range(10f,30f) * (UnityEngine.Random.Range(0,2)==0?1:-1) , UnityEngine.Random.Range(10f,30f) * (UnityEngine.Random.Range(0,2)==0?1:-1),0);
	}
	
	void OnDestroy()
	{
		if( pLaserBase != null ) Destroy( pLaserBase );
		if( pLaserEnd != null ) Destroy( pLaserEnd );
	}

}
