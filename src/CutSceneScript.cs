/*
 * Runs a scripted camera move between two dummy transforms. Initialize reads duration, holds and
 * field of view from the level's config, adds a camera and places it at the start pose. LateUpdate
 * waits out the start hold, eases along an S-curve over the duration and waits the end hold. It
 * then either exits, or, when HoldAtFinish is set, stays and reports completion once. Exiting
 * notifies the level and interface scripts and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class CutSceneScript : MonoBehaviour
{
	private float pStartHold = 1.0f;
	private float pEndHold = 1.0f;

	public string cutSceneName = string.Empty;
	
	private float pTimer, pCutSceneDuration, pCutSceneDurationRecip;
	private bool pHoldAtFinish = false;
	private Transform pStartDummy, pEndDummy;
	private Quaternion pStartRotation, pEndRotation;
	private Camera pCamera;
	private bool pFinishedCutScene = false;
	
	public void Initialize(Transform aStartDummy, Transform anEndDummy, string aCutSceneName)
	{
		Dictionary<string, DicEntry> lEntry = Data.Shared["CutScenes"].d["Level" + Data.level + aCutSceneName].d;
		
		pCutSceneDuration = lEntry["Duration"].f;
		pCutSceneDurationRecip = 1.0f / pCutSceneDuration;
		
		pStartHold = lEntry["StartHold"].f;
		pEndHold = lEntry["EndHold"].f;
		pHoldAtFinish = lEntry["HoldAtFinish"].b;
		
		pStartDummy = aStartDummy;
		pEndDummy = anEndDummy;
		
		// Both poses are turned 180° about the dummies' local up axis before use.
		pStartRotation = pStartDummy.rotation * Quaternion.Euler(0.0f, 180.0f, 0.0f);
		pEndRotation = pEndDummy.rotation * Quaternion.Euler(0.0f, 180.0f, 0.0f);
	
		transform.position = pStartDummy.position;
		transform.rotation = pStartRotation;
		
		pCamera = gameObject.AddComponent<Camera>();
		
		// Depth-only clearing keeps what earlier cameras drew; the mask leaves out the Interface,
		// mapsystem and Skybox layers.
		pCamera.clearFlags = CameraClearFlags.Depth;
		pCamera.cullingMask = ~((1 << LayerMask.NameToLayer("Interface")) | (1 << LayerMask.NameToLayer("mapsystem")) | (1 << LayerMask.NameToLayer("Skybox")));
		pCamera.fieldOfView = lEntry["FoV"].f;
	
		Options.SetVisuals();
	
		GameData.skyboxScript.LinkToCamera(pCamera);
		
		this.cutSceneName = aCutSceneName;
	}
	
	private void Start()
	{
		Scripts.interfaceScript.EnterCutScene();
	}
	
	public void ForceQuit()
	{
		ExitCutScene();
	}
	
	private void LateUpdate()
	{
		if(Data.debug && Input.GetKeyDown(KeyCode.Space))
		{
			// The debug skip is ignored for cut-scenes that hold at the finish.
			if(!pHoldAtFinish)
			{
				ExitCutScene();
			}
		}
		
		if(pStartHold > 0.0f)
		{
			pStartHold -= Time.deltaTime;
		}
		else if(pTimer < pCutSceneDuration)
		{
			pTimer += Time.deltaTime;
			
			// Normalized progress: a duration of 4 with the timer at 1 gives 0.25 before easing.
			float i = pTimer * pCutSceneDurationRecip;
			
			// The last step can overshoot the duration, so progress is capped at the end pose.
			if(i > 1.0f) i = 1.0f;
			
			i = GenericFunctionsScript.StandardSCurve(i);
			
			transform.position = Vector3.Lerp(pStartDummy.position, pEndDummy.position, i);
			transform.rotation = Quaternion.Slerp(pStartRotation, pEndRotation, i);
		}
		else
		{
			if(pEndHold > 0.0f)
			{
				pEndHold -= Time.deltaTime;
			}
			else
			{
				if(!pHoldAtFinish)
				{
					ExitCutScene();
				}
				else if(!pFinishedCutScene)
				{
					pFinishedCutScene = true;
					Scripts.levelScript.FinishedCutScene(this.cutSceneName);
				}
			}
		}
	}
	
	private void ExitCutScene()
	{
		Scripts.levelScript.ExitCutScene(this.cutSceneName);
		Scripts.interfaceScript.ExitCutScene();
		
		Destroy(this.gameObject);
	}
}
