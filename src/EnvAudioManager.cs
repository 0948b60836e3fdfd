/*
 * Starts an ambient sound on each registered object when the audio manager's object comes within
 * range, and removes the AudioSource once it leaves. Both the range and the falloff come from the
 * object's x scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnvAudioManager : MonoBehaviour {

	List<GameObject> pEnvironmentSounds;
	GameObject pListener;
	
	void Awake () {
		pEnvironmentSounds = new List<GameObject>();
		pListener = Scripts.audioManager.gameObject;
	}
	
	void Update () {
		foreach (GameObject curObj in pEnvironmentSounds) {
			float sqrDist = (curObj.transform.position - pListener.transform.position).sqrMagnitude;
			// With an x scale of 10, the sound starts inside about 17.3 units, because 3 × 10² =
			// 300.
			if (sqrDist < curObj.transform.localScale.x * curObj.transform.localScale.x * 3.0f) {
				if (curObj.audio == null) {
					// The clip name is the object name without its last four characters, and the
					// next line relies on PlaySFX having added an AudioSource.
					Scripts.audioManager.PlaySFX("Misc/" + curObj.name.Substring(0, curObj.name.Length - 4), 1.0f, -1, curObj); 
					curObj.audio.minDistance = curObj.transform.localScale.x * 0.25f;
				}
				continue;
			}
			if (curObj.audio != null) {
				Destroy(curObj.audio);	
			}
		}
	}
	
	public void AddEnvironmentSound (GameObject anEnvironmentSound) {
		pEnvironmentSounds.Add(anEnvironmentSound);
	}
}
