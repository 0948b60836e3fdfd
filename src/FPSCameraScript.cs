/*
 * Each LateUpdate, unless paused, sets the camera's local position to its Awake value plus a
 * random unit direction scaled by GameData.camShakeIntensity.
 */
using UnityEngine;

public class FPSCameraScript : MonoBehaviour {

    Vector3 pOriginalLocalPos = Vector3.zero;

    void Awake()
    {
        pOriginalLocalPos = transform.localPosition;    
    }

	void LateUpdate () {
        if (Data.pause) { return; }

        if (GameData.camShakeIntensity > 0)
        {
            transform.localPosition = pOriginalLocalPos + Random.onUnitSphere * GameData.camShakeIntensity;
        }
        else
        {
            transform.localPosition = pOriginalLocalPos;
        }
	}

}
