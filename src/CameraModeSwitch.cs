/*
 * Switches the player between a third-person camera (pCam, with the pTPSPlayer body shown) and a
 * first-person camera (pFPSCam, with the arms shown). A switch hands over the aim direction, the
 * idle animation time, the weapon parenting and offsets, the shadow projector and the skybox
 * camera link. pState guards each switch, so switching to the current view does nothing.
 * GameData.LastView records the chosen view, and Start uses it to restore that view. LateUpdate
 * toggles the view on the switch key unless input is blocked, then saves user data.
 */
using UnityEngine;

public class CameraModeSwitch : MonoBehaviour
{
    public GameObject pCam;
    public GameObject pFPSCam;
    public GameObject pTPSPlayer;
    /// <summary>
    /// Starts as STATE_TPS, so in Start a saved TPS view makes SwitchToTPS return early, and only a
    /// saved FPS view performs a switch.
    /// </summary>
    public CameraState pState = CameraState.STATE_TPS;
    private GameObject pShadowProjector;

    /// <summary>
    /// Idle animation times carried across switches: TPS body time in pAnimTime, FPS arms time in
    /// pAnimTimeFPS.
    /// </summary>
    private float pAnimTime;
    private float pAnimTimeFPS;

    private CameraScript pCamScript;

    void Start()
    {
        Screen.lockCursor = true;

        pCam.SetActive(true);

        pTPSPlayer.SetActive(true);
        PlayerScript.isInFirstPerson = false;

        pFPSCam.SetActive(false);

        pCamScript = pCam.GetComponent<CameraScript>();

        if (Data.level != 5)//Level 5 Skybox skips camera setting
        {
            GameData.skyboxScript.LinkToCamera(GameData.player.playerScript.GetActiveCamera());
        }

        pShadowProjector = GameObject.Find("BlobShadowProjector");

        if (GameData.LastView == "FPS")
        {
            SwitchToFPS();
        }
        else
        {
            SwitchToTPS();
        }
    }

    void LateUpdate()
    {
        // No switching while dead, paused, with the cursor unlocked, in sniper zoom, in kill cam
        // mode or with input disabled.
        if ((GameData.player.playerScript.IsDead()) || Data.pause || !Screen.lockCursor || GameData.sniperZoomActive || (GameData.killCamMode) || (GameData.disableInput))
        {
            return;
        }

        if (GameData.player.keyInput.switchKeyDown)
        {
            if (pState == CameraState.STATE_TPS)
            {
                SwitchToFPS();
            }
            else
            {
                SwitchToTPS();
            }

            UserData.Save();
        }
    }

    public void SwitchToTPS()
    {
        // Records the TPS choice. SwitchToTPS(false) changes the view without touching
        // GameData.LastView, whereas SwitchToFPS always records its choice.
        SwitchToTPS(true);
    }

    public void SwitchToTPS(bool aStoreLastView)
    {
        if (pState != CameraState.STATE_TPS)
        {
            if (aStoreLastView)
            {
                GameData.LastView = "TPS";
            }

            ClearWeaponParticles();

            // Aim target 1000 units along the centre-screen ray of the FPS camera; its offset
            // later sets the TPS yaw and pitch.
            Ray cameraRay = pFPSCam.camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
            Vector3 forwardPos = pFPSCam.transform.position + cameraRay.direction * 1000;

            // Store animation time
            if (pFPSCam.transform.Find("CandyArms_Prefab").gameObject.animation.IsPlaying("Idle" + GameData.player.playerScript.BFG + GameData.player.playerScript.Grenade))
            {
                // Saved only if the arms idle is playing; otherwise the previous pAnimTimeFPS is
                // kept.
                pAnimTimeFPS = pFPSCam.transform.Find("CandyArms_Prefab").gameObject.animation["Idle" + GameData.player.playerScript.BFG + GameData.player.playerScript.Grenade].time;

            }

            if (pShadowProjector != null)
            {
                pShadowProjector.SetActive(true);
            }

            // Update weapon parent
            foreach (GameObject TPSWeapon in GameData.player.TPSWeapons)
            {
                // Weapons move to the TPS body's right hand. Only Grenade reads its offsets from
                // the EasterEgg entry; other weapons use their own name with the TP keys.
                TPSWeapon.transform.parent = GenericFunctionsScript.Search(pTPSPlayer.transform, "PlayerBip R Hand");
                if (TPSWeapon.name == "BFG") {
                    TPSWeapon.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d[TPSWeapon.name].d["PositionOffsetTP"].l);
                }
                else if (TPSWeapon.name == "Grenade") {
                    TPSWeapon.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["EasterEgg"].d["PositionOffsetTP"].l);
                }
                else {
                    TPSWeapon.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d[TPSWeapon.name].d["PositionOffsetTP"].l);
                }
                
                if (TPSWeapon.name == "BFG") {
                    TPSWeapon.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d[TPSWeapon.name].d["RotationOffsetTP"].l));
                }
                else if (TPSWeapon.name == "Grenade") {
                    TPSWeapon.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["EasterEgg"].d["RotationOffsetTP"].l));
                }
                else {
                    TPSWeapon.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d[TPSWeapon.name].d["RotationOffsetTP"].l));
                }
            }

            Vector3 offSet = forwardPos - pFPSCam.transform.position;

            // Update rotation
            GameObject.Find("Player_Prefab").GetComponent<MouseLook2>().enabled = false;
            PlayerScript.isInFirstPerson = false;
            pTPSPlayer.SetActive(true);
            // The idle clip name joins the BFG and Grenade values of the player script, and the
            // TPS idle resumes at the time saved when switching to FPS.
            pTPSPlayer.animation.Play("Idle" + GameData.player.playerScript.BFG + GameData.player.playerScript.Grenade);
            pTPSPlayer.animation["Idle" + GameData.player.playerScript.BFG + GameData.player.playerScript.Grenade].time = pAnimTime;

            pCam.SetActive(true);


            // Look behind the player
            Vector3 offsetXYZ = new Vector3(offSet.x, 0.0f, offSet.z);
            // Vector3.Angle is unsigned (0 to 180), so the yaw is negated for targets to the left.
            // For example, offset (-1, 0, 1) gives 45, becoming -45.
            float angleRot = Vector3.Angle(offsetXYZ, Vector3.forward);
            if (offsetXYZ.x < 0)
            {
                angleRot = -angleRot;
            }
            Quaternion finalRotation = Quaternion.Euler(0.0f, angleRot, 0.0f);
            pCamScript.SetRotation(finalRotation);

            // Look at targeted destination
            float pitchAngle = Vector3.Angle(offSet, offsetXYZ);
            if (offSet.y > 0)
            {
                pitchAngle = -pitchAngle;
            }
            pCamScript.SetPitch(pitchAngle);

            pFPSCam.SetActive(false);

            pState = CameraState.STATE_TPS;

            // Runs last, after the cameras and pState have changed.
            GameData.skyboxScript.LinkToCamera(GameData.player.playerScript.GetActiveCamera());
        }
    }

    public void SwitchToFPS()
    {
        if (pState != CameraState.STATE_FPS)
        {
            GameData.LastView = "FPS";

            ClearWeaponParticles();

            Ray cameraRay = pCam.camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
            Vector3 forwardPos = pCam.transform.position + cameraRay.direction * 1000;

            // Store animation time
            if (pTPSPlayer.animation.IsPlaying("Idle" + GameData.player.playerScript.BFG + GameData.player.playerScript.Grenade))
            {
                // Keeps the TPS idle time for the return; if idle is not playing, the idle
                // variation flag is cleared instead.
                pAnimTime = pTPSPlayer.animation["Idle" + GameData.player.playerScript.BFG + GameData.player.playerScript.Grenade].time;
            }
            else
            {
                GameData.player.playerScript.pIdleVariation = false;
            }

            // FPS CAM SWITCH
            if (pShadowProjector != null)
            {
                pShadowProjector.SetActive(false);
            }

            // Update weapon parent
            foreach (GameObject TPSWeapon in GameData.player.TPSWeapons)
            {
                // Same weapon handling as SwitchToTPS, but attached to the arms' right hand with
                // the FP offset keys.
                TPSWeapon.transform.parent = GenericFunctionsScript.Search(pFPSCam.transform, "CandyArms R Hand");
                if (TPSWeapon.name == "BFG") {
                    TPSWeapon.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d[TPSWeapon.name].d["PositionOffsetFP"].l);
                }
                else if (TPSWeapon.name == "Grenade") {
                    TPSWeapon.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["EasterEgg"].d["PositionOffsetFP"].l);
                }
                else {
                    TPSWeapon.transform.localPosition = GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d[TPSWeapon.name].d["PositionOffsetFP"].l);
                }

                if (TPSWeapon.name == "BFG") {
                    TPSWeapon.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d[TPSWeapon.name].d["RotationOffsetFP"].l));
                }
                else if (TPSWeapon.name == "Grenade") {
                    TPSWeapon.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d["EasterEgg"].d["RotationOffsetFP"].l));
                }
                else {
                    TPSWeapon.transform.localRotation = Quaternion.Euler(GenericFunctionsScript.VectorFromList(Data.Shared["Weapons"].d[TPSWeapon.name].d["RotationOffsetFP"].l));
                }
            }

            // Update rotation
            PlayerScript.isInFirstPerson = true;
            pTPSPlayer.SetActive(false);
            // MouseLook2 on Player_Prefab is enabled only in first person; SwitchToTPS disables
            // it.
            GameObject.Find("Player_Prefab").GetComponent<MouseLook2>().enabled = true;
            pFPSCam.SetActive(true);
            pFPSCam.transform.Find("CandyArms_Prefab").gameObject.animation.Play("Idle" + GameData.player.playerScript.BFG + GameData.player.playerScript.Grenade);
            pFPSCam.transform.Find("CandyArms_Prefab").gameObject.animation["Idle" + GameData.player.playerScript.BFG + GameData.player.playerScript.Grenade].time = pAnimTimeFPS;

            Vector3 offSet = forwardPos - pCam.transform.position;
            Vector3 TPSForward = -pTPSPlayer.transform.forward;
            // Vertical look is the angle between the aim offset and the reversed body forward,
            // negated when aiming down.
            pFPSCam.GetComponent<MouseLook2>().SetYRotation(Vector3.Angle(offSet, TPSForward) * (offSet.y < 0 ? -1 : 1));

            pCam.SetActive(false);

            pState = CameraState.STATE_FPS;

            GameData.skyboxScript.LinkToCamera(GameData.player.playerScript.GetActiveCamera());
        }
    }

    /// <summary>
    /// Turns off both player cameras without changing pState, so EnablePlayerCam can restore the
    /// matching one.
    /// </summary>
    public void DisablePlayerCam()
    {
        pFPSCam.SetActive(false);
        pCam.SetActive(false);
    }

    /// <summary>
    /// Re-enables only the camera for the current pState, then relinks the skybox.
    /// </summary>
    public void EnablePlayerCam()
    {
        if (pState == CameraState.STATE_FPS)
            pFPSCam.SetActive(true);
        else
        {
            pCam.SetActive(true);
        }

        GameData.skyboxScript.LinkToCamera(GameData.player.playerScript.GetActiveCamera());
    }

    /// <summary>
    /// Destroys each listed particle object; the list itself is left as it is.
    /// </summary>
    private void ClearWeaponParticles()
    {
        foreach (GameObject weaponParticleSystem in GameData.player.WeaponParticleSystems)
            Destroy(weaponParticleSystem);
    }

    public enum CameraState
    {
        STATE_FPS,
        STATE_TPS
    }
}
