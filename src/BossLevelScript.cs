/*
 * Runs the boss level as a phase state machine driven by the level's PathAnimation. Start divides
 * the animation clip into per-phase durations from shared data, hides marker nodes, enters
 * ROUTEPHASE and restores the checkpoint time and speed. Each frame, Update applies the current
 * phase's logic: it keeps the GumShip on that phase's node, fades the wind, loops the path inside
 * each boss phase, and moves on when GameData.bossHealth reaches zero. SwitchToPhase reparents and
 * resets the ship for a new phase. The cutscene hooks spawn the boss, start BOSSPHASE1 and mark
 * the game finished.
 */
using UnityEngine;

public class BossLevelScript : MonoBehaviour{
    /// <summary>
    /// Player ship object; each phase reparents it under a different level node and snaps it to
    /// that node.
    /// </summary>
    public GameObject GumShip;

    /// <summary>
    /// Phases in play order. Update does nothing for FINISH and DONE, and FINISH is set only from
    /// ExitCutScene.
    /// </summary>
    public enum PHASESTATE{
        CLOUDPHASE,
        ROUTEPHASE,
        BOSSPHASE1,
        BOSSPHASE2,
        BOSSPHASE3,
        FINISH,
        DONE
    }

    
    /// <summary>
    /// Boss phase section of the shared data, read in Start to size each phase.
    /// </summary>
    private DicEntry pPhaseData;
    /// <summary>
    /// Set only when the CamBossIntro cutscene starts; BOSSPHASE2, BOSSPHASE3 and both cutscene
    /// hooks dereference it.
    /// </summary>
    private BossScript pBossScript;
    private float pFlowTimer;
    private AudioSource pWindSound;

    public PHASESTATE phaseState = PHASESTATE.ROUTEPHASE;

    /// <summary>
    /// Public, but Start overwrites it with this script's own object, so any value assigned earlier
    /// is replaced.
    /// </summary>
    public GameObject Level;

    /// <summary>
    /// PathAnimation seconds per phase, keyed by phase name; filled in Start and read by the boss
    /// cases in Update to loop the path.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, float> pPhaseTime = new System.Collections.Generic.Dictionary<string, float>();

    /// <summary>
    /// Runs in Awake, so the finished flag and last trigger are cleared before this level's Start
    /// logic uses them.
    /// </summary>
    void Awake(){
        GameData.FinishedGame = false;
        GameData.player.LastTrigger = string.Empty;
    }

	// Use this for initialization
	void Start () {
        Level = gameObject;

        pPhaseData = Data.Shared["BossPhase"];
        // Each phase length is in units of clip length divided by the TotalPhase length. For
        // example, a 120 s clip with TotalPhase 12 gives 10 s per unit, so a BossPhase1 length of
        // 3 gives 30 s.
        float LengthPerPhase = Level.animation.clip.length / pPhaseData.d["TotalPhase"].d["Length"].i;
        pPhaseTime.Add("RoutePhase", LengthPerPhase * pPhaseData.d["RoutePhase"].d["Length"].i);
        pPhaseTime.Add("BossPhase1", LengthPerPhase * pPhaseData.d["BossPhase1"].d["Length"].i);
        pPhaseTime.Add("BossPhase2", LengthPerPhase * pPhaseData.d["BossPhase2"].d["Length"].i);
        pPhaseTime.Add("BossPhase3", LengthPerPhase * pPhaseData.d["BossPhase3"].d["Length"].i);

        // SwitchToPhase sets the path speed and then resets the time to 0. The checkpoint time and
        // speed below must therefore come after this call, or they would be overwritten.
        SwitchToPhase(PHASESTATE.ROUTEPHASE);

        // Transform.Find with a plain name checks only direct children; the last two nodes are
        // located with the Search helper instead.
        Level.transform.Find("GumShipBossPhase1_Node").renderer.enabled = false;
        Level.transform.Find("GumShipBossPhase2_Node").renderer.enabled = false;
        Level.transform.Find("GumShipBossPhase3_Node").renderer.enabled = false;
        Level.transform.Find("GumShipPhase1LookAt_Node").renderer.enabled = false;
        Level.transform.Find("GumShipPhase2_Path").renderer.enabled = false;
        Level.transform.Find("PositionDummy").renderer.enabled = false;
        GenericFunctionsScript.Search(Level.transform, "GumShipRoutePhase_Node").renderer.enabled = false;
        GenericFunctionsScript.Search(Level.transform, "PositionDummy").renderer.enabled = false;

        Level.animation["PathAnimation"].time = GameData.level5CheckpointAnimationTime;
        Level.animation["PathAnimation"].speed = GameData.level5CheckpointAnimationSpeed;
	}
	
	// Update is called once per frame
	void Update () {

        #region Phase specific adjustments

        // Boss phases re-pin the ship to their node every frame and loop the path animation until
        // the phase changes.
        switch(phaseState){
            
            case PHASESTATE.CLOUDPHASE:
                // Cloud phase sets parent and position every frame, because the CLOUDPHASE case in
                // SwitchToPhase is empty.
                GumShip.transform.parent = Level.transform.Find("GumShipCloudPhase_Node");
                GumShip.transform.position = Level.transform.Find("GumShipCloudPhase_Node").position;
                if(Data.cheats && Input.GetKeyDown(KeyCode.RightArrow)){
                    SwitchToPhase(PHASESTATE.ROUTEPHASE);
                }
            break;
            
            case PHASESTATE.ROUTEPHASE:
                #region Level 5 Wind Fade

                if(pWindSound != null){
                    // Volume ramps down over the last half second before 13 s, as (13 - t) * 2.
                    // For example, t = 12.75 gives 0.5, and t = 12.9 gives 0.2.
                    if(Level.animation["PathAnimation"].time > (13.0f - 0.5f)){
                        if(Level.animation["PathAnimation"].time < 13.0f){
                            pWindSound.volume =  (13.0f - Level.animation["PathAnimation"].time) * 2.0f;
                        }else{
                            // Removes the AudioSource component; once it is destroyed, the null
                            // check above fails and fading stops.
                            Destroy(pWindSound);
                        }
                    }
                }

                #endregion

                #region Cheats

                // Cheat keys jump the path: Up goes to 44 s at speed 0.2, and Down goes back to 6
                // s.
                if(Data.cheats){
                    if(Input.GetKeyDown(KeyCode.UpArrow)){
                        Level.animation["PathAnimation"].time = 44.0f;
                        Level.animation["PathAnimation"].speed = 0.2f;
                    }

                    if(Input.GetKeyDown(KeyCode.DownArrow)){
                        Level.animation["PathAnimation"].time = 6.0f;
                    }
                }

                #endregion

            break;

            case PHASESTATE.BOSSPHASE1:
                GumShip.transform.position = Level.transform.Find("GumShipBossPhase1_Node").position;
                // Health at or below zero advances to the next phase. BOSSPHASE3 has no such check
                // and ends through the CamBossPhase3Death cutscene instead.
                if(GameData.bossHealth <= 0.0f){
                    SwitchToPhase(PHASESTATE.BOSSPHASE2);
                }

                if(Data.cheats){
                    if(Input.GetKeyDown(KeyCode.RightArrow)){
                        SwitchToPhase(PHASESTATE.BOSSPHASE2);
                    }
                }

                // Loops the path within the phase. With BossPhase1 at 30 s, once the time passes
                // 29.9 s it jumps back to 0.
                if(Level.animation["PathAnimation"].time > pPhaseTime["BossPhase1"]-0.1f){
                    Level.animation["PathAnimation"].time = 0.0f;
                }
            break;

            case PHASESTATE.BOSSPHASE2:
                GumShip.transform.position = Level.transform.Find("GumShipBossPhase2_Node").position;
                if(GameData.bossHealth <= 0.0f){
                    SwitchToPhase(PHASESTATE.BOSSPHASE3);
                }

                if(Data.cheats){
                    if(Input.GetKeyDown(KeyCode.RightArrow)){
                        // The cheat detaches the ship from its node, but the line above still
                        // places it at the node's position each frame.
                        GumShip.transform.parent = null;
                    }
                }

                if(Level.animation["PathAnimation"].time > pPhaseTime["BossPhase2"]-0.1f){
                    Level.animation["PathAnimation"].time = 0.0f;
                }

            break;

            case PHASESTATE.BOSSPHASE3:
                GumShip.transform.position = Level.transform.Find("GumShipBossPhase3_Node").position;

                if(Level.animation["PathAnimation"].time > pPhaseTime["BossPhase3"]-0.1f){
                    Level.animation["PathAnimation"].time = 0.0f;
                }

            break;

            case PHASESTATE.FINISH:

            break;

            case PHASESTATE.DONE:

            break;

        }
        #endregion
	}

    public void SwitchToPhase(PHASESTATE aPhaseState){
        // Looked up on every switch, whatever the target phase; it supplies the aim points for the
        // first two boss phases.
        Vector3 mothershipPos = GameObject.Find("Level5").transform.FindChild("MotherShip_Node").position;

        // Only the BOSSPHASE1 and BOSSPHASE2 cases use this cast result.
        var playerGS = GameData.player.playerScript as PlayerGumshipScript;

        switch(aPhaseState){
            case PHASESTATE.CLOUDPHASE:

            break;

            case PHASESTATE.ROUTEPHASE:

                GumShip.transform.parent = GenericFunctionsScript.Search(Level.transform, "GumShipRoutePhase_Node");
                // Kept in pWindSound so the ROUTEPHASE branch of Update can fade it and then
                // remove it.
                pWindSound = Scripts.audioManager.PlaySFX("Misc/AmbientWind", 1.0f, -1);
                Level.animation["PathAnimation"].speed = Data.Shared["Misc"].d["PathSpeed"].f;

            break;
            
            case PHASESTATE.BOSSPHASE1:
                Scripts.audioManager.PlaySFX("MotherShip", "MotherShipPhase1Start");
                // Restarts and plays the path for the first boss loop; the shared tail of this
                // method sets the time to 0 again.
                Level.animation["PathAnimation"].time = 0.0f;
                Level.animation.Play("PathAnimation");
                GumShip.transform.parent = Level.transform.Find("GumShipBossPhase1_Node");
                // Aim points sit above the mothership: 20 units up in phase 1 and 80 in phase 2,
                // each paired with its own rotation.
                playerGS.SetLookAtPoint(mothershipPos + new Vector3(0.0f, 20.0f, 0.0f));
                playerGS.SetRotation(0.0f, 0.0f);
            break;

            case PHASESTATE.BOSSPHASE2:
                GumShip.transform.parent = Level.transform.Find("GumShipBossPhase2_Node");
                pBossScript.SetBossHealth(2);
                playerGS.SetLookAtPoint(mothershipPos + new Vector3(0.0f, 80.0f, 0.0f));
                playerGS.SetRotation(0.0f, -30.0f);
            break;

            case PHASESTATE.BOSSPHASE3:
                Scripts.audioManager.PlaySFX("MotherShip", "MotherShipPhase3Start");
                GumShip.transform.parent = Level.transform.Find("GumShipBossPhase3_Node");
                pBossScript.SetBossHealth(3);
            break;

            case PHASESTATE.FINISH:

            break;

            case PHASESTATE.DONE:

            break;
        }

        // Shared tail for every phase. It records the state, puts the ship at its parent's origin
        // with a 90 degree pitch, re-rotates an inner Gumship child if one exists, and restarts
        // the path. For CLOUDPHASE, FINISH and DONE the ship keeps its previous parent.
        phaseState = aPhaseState;
        GumShip.transform.localPosition = Vector3.zero;
        GumShip.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        if (GumShip.transform.Find("Gumship") != null) {
            GumShip.transform.Find("Gumship").localRotation = Quaternion.Euler(270.0f, 90.0f, 0.0f);
        }

        Level.animation["PathAnimation"].time = 0.0f;
    }

    /// <summary>
    /// Lets other scripts change the path animation speed directly.
    /// </summary>
    public void SetLevel5AnimationSpeed(float aSpeed){
        Level.animation["PathAnimation"].speed = aSpeed;
    }
    /// <summary>
    /// Does per-cutscene setup and then always forwards the name to the boss script. Only
    /// CamBossIntro creates that script, before its own forward.
    /// </summary>
    public void EnterCutScene(string aCutSceneName){
        switch(aCutSceneName){
            case "CamBossIntro":
                pBossScript = Scripts.levelScript.SpawnMotherShipBoss();
                // Stops the music named after the current level and starts the boss track at the
                // shared music volume.
                Scripts.audioManager.StopSound("Level" + Data.level);
                Scripts.audioManager.PlayMusic("Level5", "Boss", Data.Shared["Misc"].d["MusicVolume"].f, -1);
                pBossScript.SetBossHealth(1);
            break;

            case "CamOutro1":
                // Each outro restarts PathAnimation and pins the ship to that outro's dummy with a
                // fixed local pose, then resets the player's rotation.
                Level.animation["PathAnimation"].time = 0.0f;
                Level.animation.Play("PathAnimation");

                GumShip.transform.parent = Level.transform.Find("Outro1Gumship_Dummy");
                GumShip.transform.localPosition = Vector3.zero; 
                GumShip.transform.localRotation = Quaternion.Euler(90.0f, 90.0f, 0.0f);
                
                PlayerGumshipScript playerGSOut1 = GameData.player.playerScript as PlayerGumshipScript;
                playerGSOut1.SetLookAtPoint(new Vector3(-999.0f, -999.0f, -999.0f));
                playerGSOut1.SetRotation(0.0f, 0.0f);
            break;

            case "CamOutro2":
                Level.animation["PathAnimation"].time = 0.0f;
                Level.animation.Play("PathAnimation");

                GumShip.transform.parent = Level.transform.Find("Outro2Gumship_Dummy");
                GumShip.transform.localPosition = Vector3.zero; 
                GumShip.transform.localRotation = Quaternion.Euler(90.0f, 90.0f, 0.0f);
                (GameData.player.playerScript as PlayerGumshipScript).SetRotation(0.0f, 0.0f);

            break;

            case "CamOutro3":
                Level.animation["PathAnimation"].time = 0.0f;
                Level.animation.Play("PathAnimation");
                GumShip.transform.parent = Level.transform.Find("Outro3Gumship_Dummy");
                GumShip.transform.localPosition = Vector3.zero; 
                GumShip.transform.localRotation = Quaternion.Euler(90.0f, 90.0f, 0.0f);
                (GameData.player.playerScript as PlayerGumshipScript).SetRotation(0.0f, 0.0f);
            break;
        }
        pBossScript.EnterCutScene(aCutSceneName);
    }
    /// <summary>
    /// When CamBossIntro ends, boss phase 1 starts; when the boss death cutscene ends, the game is
    /// marked finished. Every name is then forwarded to the boss script.
    /// </summary>
    public void ExitCutScene(string aCutSceneName){
        switch(aCutSceneName){
            case "CamBossIntro":
                SwitchToPhase(PHASESTATE.BOSSPHASE1);
            break;

            case "CamBossPhase3Death":
                // Sets the state directly rather than through SwitchToPhase, so the ship keeps its
                // parent and pose and the path time is not reset. Only the path speed drops, to
                // 0.2.
                phaseState = PHASESTATE.FINISH;
                GameData.FinishedGame = true;
                Level.animation["PathAnimation"].speed = 0.2f;
            break;
        }
        pBossScript.ExitCutScene(aCutSceneName);
    }

    /// <summary>
    /// Returns null until the CamBossIntro cutscene has started.
    /// </summary>
    public BossScript GetBossScript(){
        return pBossScript;
    }
}
