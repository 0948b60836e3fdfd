/*
 * Runs one gameplay level from a single MonoBehaviour. Awake builds the scene from the level
 * prefab: per-child effects, audio, checkpoints, the player or boss gumship, cameras, managers,
 * fog and the spawn point. Input stays off until StartLevel is called. Update drives a small flow
 * state machine that latches the death and completion signals raised by PlayerDied and
 * SignalLevelComplete, and it also runs the kill cam countdown, the level 1 intro and horde wave
 * timing. Other scripts call it to pause, spawn enemies, shake the camera and chain cut scenes,
 * and each ExitCutScene may start the next scene by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelScript : MonoBehaviour
{
    /// <summary>
    /// Looked up on the object named Interface in Awake. Pause, unpause and level-complete calls go
    /// through this field, while the other interface calls use Scripts.interfaceScript.
    /// </summary>
    public InterfaceScript interfaceScript = null;
    
    /// <summary>
    /// Gates InputManager.UpdateKeys in Update. UnlockCharacter sets it, and so does StartLevel
    /// through that call. Every level 1 cut scene clears it until CamIntroEnemyDrop exits.
    /// </summary>
    private bool acceptUserInput = false;
    public GameObject interfaceRoot = null;
	/// <summary>
	/// Created only on levels other than 5, as a component on the player object.
	/// </summary>
	public RealTimeShadowProjector realTimeShadowProjector = null;
  
    /// <summary>
    /// Seconds left before another EnemyTalk line may play. It is set to the clip length and
    /// counted down with scaled time in Update, so it stands still while Time.timeScale is 0.
    /// </summary>
    public float pEnemyTalkTimer = 0f;

    private GameObject pLevel = null;
    /// <summary>
    /// Latched by SignalLevelComplete and consumed by the next IN_GAME Update. That Update calls
    /// LevelComplete, which leaves IN_GAME, so completion runs only once.
    /// </summary>
    private bool pLevelCompleteSignal = false;
    private EnvAudioManager pEnvAudioManager = null;
    private PickUpManager pPickUpManager = null;
    private EnemyManager pEnemyManager = null;
    private TriggerManager pTriggerManager = null;
    private WaveManager pWaveManager = null;
    private CameraModeSwitch pCameraModeSwitch = null;

    /// <summary>
    /// Kill cam state: the spawned camera, the enemy it frames and the bullet it follows. The flag
    /// records whether slow motion is being ramped back to normal speed.
    /// </summary>
    private GameObject pKillCamera;
    private EnemyScript pKillCamEnemy;
    private GameObject pKillCamBullet;
    private bool pKillCamToRealTime;

    /// <summary>
    /// Set by PlayerDied. The next IN_GAME Update tells the interface and moves the flow to
    /// PLAYER_DEAD, where Update ignores it.
    /// </summary>
    private bool pPlayerDiedSignal = false;

    /// <summary>
    /// Holds a pFlowState value cast to int. Only IN_GAME does any work in the Update switch.
    /// </summary>
    private int pFlow = (int)pFlowState.IN_GAME;

    /// <summary>
    /// Horde countdown in seconds before the next wave. It starts at 2, so the first wave start
    /// waits 2 seconds without a CompletedWave message. After each later wave is cleared it is
    /// reset to 3.
    /// </summary>
    private float pDelayNewWave = 2;

    /// <summary>
    /// Kill shot viewing time left. A negative value means no kill shot is counting down. Once the
    /// countdown has started, Update closes the kill cam when the value drops below zero.
    /// </summary>
    private float pFinishKillCamTimer = -1;

    /// <summary>
    /// Static parents created in Awake for spawned effects and ambient particles, reachable by
    /// other scripts through the class.
    /// </summary>
    public static GameObject effectGroup = null;

    public static GameObject ambientParticlesGroup;

    public static Texture2D lightMapGroundTexture;        //the default lightmap for ground
    public static Texture2D lightMapBuildingTexture;      //the default lightmap for building

    private CutSceneScript pCutSceneScript = null;

    private GameObject pMotherShipIntro = null;
    /// <summary>
    /// Level 1 only: the intro settings from Data.Shared, the intro clock used during
    /// CamIntroEnemyDrop, the number of falling leprechauns spawned so far and the index of the
    /// last fall sound played.
    /// </summary>
    private Dictionary<string, DicEntry> pLevel1IntroData = null;
    private float pLevel1IntroTimer = 0;
    private int pSpawnedLeprechauns = 0;
    private int pLastLeprechaunAaahSound = 0;
    /// <summary>
    /// Name of the level 1 cut scene in progress. UpdateLevel1Intro acts only on CamIntroEnemyDrop,
    /// and the field is cleared when that scene exits.
    /// </summary>
    private string pCurLevel1CutScene = string.Empty;
    /// <summary>
    /// Whether the player was in first person when the level 1 intro began, so that view is
    /// restored after CamIntroEnemyDrop ends.
    /// </summary>
    private bool pLevel1InFPSBeforeCutScene = false;
    /// <summary>
    /// Time.timeScale saved by PauseGame and ShowPopUpMessage and restored by their counterparts. A
    /// pause during kill cam slow motion therefore resumes at the slowed speed.
    /// </summary>
    private float pTimeScale = 1.0f;

    /// <summary>
    /// Added to the level object only on level 5 and null elsewhere. GetBossScript turns the null
    /// into a null result.
    /// </summary>
    private BossLevelScript pBossLevelScript = null;

    /// <summary>
    /// Whether the gumship camera was in first person when a level 5 cut scene began. When it is
    /// set, ExitCutScene switches the camera back to first person.
    /// </summary>
    private bool pLevel5InFPSBeforeCutScene = false;

    /// <summary>
    /// Ground class returned by GroundTypeUV from a texture U coordinate.
    /// </summary>
    public enum GroundType
    {
        GROUND, 
        PATH, 
        WALL
    };

    /// <summary>
    /// Collider of the level child whose name contains InvisibleWall. With several such children,
    /// the one with the lowest child index wins: the loop runs backwards and each match overwrites
    /// the field.
    /// </summary>
    private Collider pInvisibleWallsCollider = null;


    private void Awake()
    {
        // Only the Level scene keeps this component. Anywhere else it removes itself before
        // registering in Scripts.
        if (Data.scene != "Level")
        {
            Destroy(this);
            return;
        }

        Scripts.levelScript = this;

        // Input stays disabled through all of this set up until StartLevel turns it back on.
        GameData.disableInput = true;

        GameObject interfaceObject = GameObject.Find("Interface");
        interfaceScript = interfaceObject.GetComponent<InterfaceScript>();

        effectGroup = new GameObject("Effects");

        ambientParticlesGroup = new GameObject("AmbientParticles");

        // Environment audio
        GameObject audioEnvironmentManager = new GameObject("EnvironmentAudioManager");
        pEnvAudioManager = audioEnvironmentManager.AddComponent<EnvAudioManager>();

        // Level
        pLevel = Loader.LoadGameObject("Level" + Data.level, "Level" + Data.level + "_Prefab");
        if (pLevel.GetComponent<Animator>() != null)
        {
            Debug.LogWarning("Please remove the Animator component from the level prefab!");
            Destroy(pLevel.GetComponent<Animator>());
        }

        // Renamed to LevelN so the GameObject.Find calls in SpawnPlayerOnCheckPoint and in the
        // level 5 cut scene code can find it by that name.
        pLevel.name = "Level" + Data.level;

        int childCount = pLevel.transform.GetChildCount();
        Transform child = null;
        // Walks the children from the last index to the first because Audio children are moved to
        // another parent inside the loop. Removing a child only shifts the indices of later
        // children, and those have already been visited.
        for (int i = childCount - 1; i >= 0; i--)
        {
            child = pLevel.transform.GetChild(i);
            // A checkpoint marker gets a gumball machine child with the same name and a
            // CheckpointScript, and names containing Respawn are skipped. This test is separate
            // from the else-if chain below, so a checkpoint child is still checked by that chain.
            if (child.name.StartsWith("Level" + Data.level + "Checkpoint") && !child.name.Contains("Respawn"))
            {
                GameObject gumball = Loader.LoadGameObject("Shared", "GumballMachine_Prefab");
                gumball.transform.parent = child;
                gumball.transform.localPosition = Vector3.zero;
                gumball.transform.localRotation = Quaternion.Euler(90, 0, 0);
                gumball.name = child.name;

                //create checkpoint script                
                gumball.AddComponent<CheckpointScript>();
            }
            // The else-if chain gives each child at most one treatment, in this order: water,
            // buildings, invisible wall, PS_ particles, Audio, TutorialSigns. A name matching
            // several only gets the first.
            if (child.name.Contains("Level" + Data.level + "Water"))
            {
              child.gameObject.layer = LayerMask.NameToLayer("Water");

              // Add a texture scroll script to animate the water.
              if (Data.level != 6)
              {
                // Level 6 water scrolls at a quarter of the speed used on other levels: -0.05
                // against -0.2 on V.
                child.gameObject.AddComponent<TextureScrollScript>().ScrollVector = new Vector2(0.0f, -0.2f);
              }
              else
              {
                child.gameObject.AddComponent<TextureScrollScript>().ScrollVector = new Vector2(0.0f, -0.05f);
              }
            }
            else if (child.name.Contains("Buildings"))
            {
                child.gameObject.layer = GameData.buildingsLayer;
            }
            else if (child.name.Contains("InvisibleWall"))
            {
                child.gameObject.layer = LayerMask.NameToLayer("InvisibleWall");
                pInvisibleWallsCollider = child.collider;
            }
            else if (child.name.StartsWith("PS_"))
            {
                //particle system, these exist only as empty gameobjects in the level,
                //so we spawn the actual effect object here and parent it to a group
                string effectName = child.name.Substring(3);
                // Drops the leading PS_ and the last four characters, so PS_Fog_001 becomes Fog.
                // Names shorter than seven characters make Substring throw.
                effectName = effectName.Substring(0, effectName.Length - 4);
                GameObject ambientParticleEffect = Loader.LoadGameObject("Shared", "Effects/Ambient/" + effectName);
                // A missing prefab only logs a warning. The empty marker stays in the level either
                // way.
                if (ambientParticleEffect != null)
                {
                    ambientParticleEffect.transform.position = child.position;
                    ambientParticleEffect.transform.rotation = child.rotation;
                    ambientParticleEffect.transform.parent = ambientParticlesGroup.transform;
                }
                else
                {
                    Debug.LogWarning("Ambient particle effect: " + "Effects/Ambient/" + effectName + " does not exist!");
                }
            }
            else if (child.name.StartsWith("Audio"))
            {
                //the startsWith is used because some of those holders got 
                //a number automagically added to them by unity, other than a single word
                string newChildName = child.name.Substring(6);
                // Substring(6) drops the first six characters, so Audio_Birds becomes Birds.
                // Setting the parent keeps the marker's world position under the audio manager.
                child.name = newChildName;

                //move it into the audio container
                child.parent = audioEnvironmentManager.transform;

                // Registered after the move, so EnvAudioManager receives an object that is already
                // parented under it.
                pEnvAudioManager.AddEnvironmentSound(child.gameObject);

            }
            else if (child.name.StartsWith("TutorialSigns"))
            {
                //hack untill I figure out why TutorialSigns is childed to TutorialBillBoard but does not have a mesh :(
                child.gameObject.AddComponent<MeshCollider>();
                child.gameObject.layer = GameData.buildingsLayer;
            }
        }

        // Lightmaps forced on all mesh objects in level
        lightMapGroundTexture = Loader.LoadTexture("Level" + Data.level, "Level" + Data.level + "GroundLightMap_Texture") as Texture2D;
        // Stored in static fields for other scripts. The as cast leaves null if the loaded asset
        // is not a Texture2D.
        lightMapBuildingTexture = Loader.LoadTexture("Level" + Data.level, "Level" + Data.level + "BuildingsLightmap_Texture") as Texture2D;

        // Skybox
        GameObject skybox = Loader.LoadGameObject("Shared", "Skybox_Prefab");
        skybox.layer = LayerMask.NameToLayer("Skybox");
        // The skybox gets this level's sky texture and its own camera. That camera's SkyBoxScript
        // is published in GameData and is later linked to the kill camera in EnableKillCam.
        skybox.renderer.material.SetTexture("_MainTex", Loader.LoadTexture("Level" + Data.level, "Level" + Data.level + "Skybox_Texture"));

        GameObject skyboxCamera = new GameObject("Skybox Camera");
        skyboxCamera.AddComponent<Camera>();
        GameData.skyboxScript = skyboxCamera.AddComponent<SkyBoxScript>();

        // Character
        if (GameData.playerTexture == 0) //default to yellow if not set
        {
            GameData.playerTexture = 1;
        }
        // Texture names are built from the model and the skin number. For example, model M with
        // skin 2 loads MSkin2_Texture and MArms2_Texture, while the bag always uses MBag1_Texture.
        Material playerMaterial = Loader.LoadMaterial("Shared", "Characters/Candy_Material");
        playerMaterial.SetTexture("_MainTex", Loader.LoadTexture(GameData.playerModel, GameData.playerModel + "Skin" + GameData.playerTexture + "_Texture"));
        Material armMaterial = Loader.LoadMaterial("Shared", "Player/CandyArms_Material");
        armMaterial.SetTexture("_MainTex", Loader.LoadTexture(GameData.playerModel, GameData.playerModel + "Arms" + GameData.playerTexture + "_Texture"));
        Material bagMaterial = Loader.LoadMaterial("Shared", "Characters/CandyBag_Material");
        bagMaterial.SetTexture("_MainTex", Loader.LoadTexture(GameData.playerModel, GameData.playerModel + "Bag1_Texture"));

        // Bosslevel uses a different camera (level 5)
        if (Data.level == 5)
        {
            // Level 5 has no player on foot. The third person camera is turned off, the gumship is
            // placed at the origin and handed to BossLevelScript, and pCameraModeSwitch stays null
            // on this level.
            GameObject.Find("TPSCamera").SetActive(false);
            GameObject gumShip = Loader.LoadGameObject("Shared", "PlayerGumship_Prefab");
            gumShip.name = "PlayerGumship_Prefab"; // Remove (Clone) from name
            gumShip.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            gumShip.transform.localPosition = Vector3.zero;

            pBossLevelScript = pLevel.AddComponent<BossLevelScript>();
            pBossLevelScript.GumShip = gumShip;

            gumShip.AddComponent<PlayerGumshipScript>();
        }
        else
        {
            GameObject player = Loader.LoadGameObject("Shared", "Player_Prefab");
            // Parked far above the level until SpawnPlayerOnStart or SpawnPlayerOnCheckPoint moves
            // it later in Awake.
            player.transform.position = new Vector3(0.0f, 10000.0f, 0.0f);
            player.AddComponent<PlayerScript>();

            // Light mapping
            realTimeShadowProjector = player.AddComponent<RealTimeShadowProjector>();
            // The two vectors add up to the offset (0.85, 2.6, 0.85).
            realTimeShadowProjector.Initialize(null, new Vector3(1.0f, 2.5f, 1.0f) + new Vector3(-0.15f, 0.1f, -0.15f), LayerMask.NameToLayer("Weapon"));

            // The tinter receives the three character materials plus six weapon materials, nine in
            // all.
            List<Material> characterPartMaterials = new List<Material>();
            characterPartMaterials.Add(playerMaterial);
            characterPartMaterials.Add(armMaterial);
            characterPartMaterials.Add(bagMaterial);
            characterPartMaterials.Add(Loader.LoadMaterial("Shared", "Weapons/Shotgun_Material"));
            characterPartMaterials.Add(Loader.LoadMaterial("Shared", "Weapons/SubMachineGun_Material"));
            characterPartMaterials.Add(Loader.LoadMaterial("Shared", "Weapons/RocketLauncher_Material"));
            characterPartMaterials.Add(Loader.LoadMaterial("Shared", "Weapons/Sniper_Material"));
            characterPartMaterials.Add(Loader.LoadMaterial("Shared", "Weapons/BFG_Material"));
            characterPartMaterials.Add(Loader.LoadMaterial("Shared", "Weapons/EasterEgg_Material"));
            // Layer mask covering the default and buildings layers. For layers 0 and 8 it would be
            // 1 | 256 = 257.
            player.AddComponent<LightMapTinterScript>().Initialize(1 << GameData.defaultLayer | 1 << GameData.buildingsLayer, characterPartMaterials);

            // CameraModeSwitch sits on the level object and switches between the scene's TPSCamera
            // and the player's FPSCamera child. The same TPSCamera gets the CameraScript that
            // tracks the player and the AimTarget object.
            pCameraModeSwitch = pLevel.AddComponent<CameraModeSwitch>();
            pCameraModeSwitch.pCam = GameObject.Find("TPSCamera");
            pCameraModeSwitch.pFPSCam = player.transform.Find("FPSCamera").gameObject;
            pCameraModeSwitch.pTPSPlayer = player.transform.Find("TPSPlayer").gameObject;
            player.transform.Find("TPSPlayer").gameObject.layer = LayerMask.NameToLayer("Player");
            player.GetComponent<PlayerScript>().TPSCam = pCameraModeSwitch.pCam;
            CameraScript cameraScript = pCameraModeSwitch.pCam.AddComponent<CameraScript>();
            cameraScript.soldier = player.transform;
            cameraScript.target = GameObject.Find("AimTarget").transform;

            // Level-specific set up runs after the camera wiring: level 1 stops its intro
            // animation and level 4 adds its props.
            if (Data.level == 1)
            {
                Level1Setup();
            }
            if (Data.level == 4)
            {
                Level4Setup();
            }
        }

        // A new run's player starts with its costume's weapon; a retry or the next level keeps the
        // current one.
        if (Data.newRun)
        {
            Data.newRun = false;
            GameData.player.playerScript.SetDefaultWeapon();
        }

        // Managers
        GameObject pickUpManager = new GameObject("PickUpManager");
        pPickUpManager = pickUpManager.AddComponent<PickUpManager>();

        GameObject enemyManager = new GameObject("EnemyManager");
        pEnemyManager = enemyManager.AddComponent<EnemyManager>();

        // Depending on game mode
        if (GameData.hordeLevel)
        {
            // Exactly one of pWaveManager and pTriggerManager is set. Update treats a non-null
            // pWaveManager as the sign of a horde level, and PlayerEnteredTrigger uses the trigger
            // manager.
            GameObject waveManager = new GameObject("WaveManager");
            pWaveManager = waveManager.AddComponent<WaveManager>();
            pWaveManager.Initialize(pPickUpManager);
        }
        else
        {
            GameObject triggerManager = new GameObject("TriggerManager");
            pTriggerManager = triggerManager.AddComponent<TriggerManager>();
        }

        // Ambient light settings
        Dictionary<string, DicEntry> ambientDic = Data.Shared["AmbientStyle"].d["Level" + Data.level].d;

        RenderSettings.ambientLight = GenericFunctionsScript.ColorFromList(ambientDic["AL"].l);

        // Fog is forced on in exponential mode, where Unity uses the density. The start and end
        // distances only take effect in linear mode.
        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.Exponential;
        RenderSettings.fogColor = GenericFunctionsScript.ColorFromList(ambientDic["FC"].l);
        RenderSettings.fogStartDistance = ambientDic["FSD"].f;
        RenderSettings.fogEndDistance = ambientDic["FED"].f;

        // Slight modification for OpenGL for a slightly better fog.
        if (SystemInfo.graphicsDeviceVersion.Contains("OpenGL"))
        {
            // For example, an FD of 2 becomes a density of 0.02 on OpenGL devices and stays 2
            // elsewhere.
            RenderSettings.fogDensity = ambientDic["FD"].f * 0.01f;
        }
        else
        {
            RenderSettings.fogDensity = ambientDic["FD"].f;
        }

        // Input
        Scripts.inputManager = new InputManager();

        // Level checkpoint
        if (Data.level != 5)
        {
            // An empty LastTrigger spawns the player at Spawner_Candy, otherwise the player goes
            // to GameData.lastCheckpoint. The player is then locked until StartLevel unlocks it.
            if (GameData.player.LastTrigger == string.Empty)
            {
                SpawnPlayerOnStart();
            }
            else
            {
                SpawnPlayerOnCheckPoint();
            }

            GameData.player.playerScript.LockCharacter();
        }
        else
        {
            // Bossfight has only checkpoint
            SpawnPlayerOnCheckPoint();
        }

        Options.SetVisuals();

        // Marks play as running. Update needs this before it passes keys to the InputManager.
        Data.raceInProgress = true;
    }

    /// <summary>
    /// Stops the level's animation so the intro fly-in only plays once CamIntroMotherShipEnter
    /// starts it. Also caches the Level1Intro settings that UpdateLevel1Intro reads.
    /// </summary>
    private void Level1Setup()
    {
        pLevel.animation.Stop();
        pLevel1IntroData = Data.Shared["Level1Intro"].d;
    }

    /// <summary>
    /// Dresses level 4. A gumship at double scale goes under PlayerGunShip_Dummy with an engine
    /// effect and a sound, and a cupcake sits in its cockpit looping GumshipSitting. The big wheel
    /// gets a grinder sound audible up to 100 units. Each Find with a plain name searches only the
    /// direct children of the transform it is called on.
    /// </summary>
    private void Level4Setup()
    {
        Transform playerGunShipDummy = pLevel.transform.Find("PlayerGunShip_Dummy");

        GameObject gumShip = Loader.LoadGameObject("Gumship", "GumShip_Prefab");
        gumShip.name = "Gumship";
        gumShip.transform.parent = playerGunShipDummy;
        gumShip.transform.localScale = Vector3.one*2.0f;
        gumShip.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
        gumShip.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);

        GameObject engine = Loader.LoadGameObject("Shared", "Effects/GumShipEngine");
        engine.transform.parent = gumShip.transform;
        engine.transform.localScale = Vector3.one;
        engine.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        engine.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

        Scripts.audioManager.PlaySFX("Misc/GumShip", gumShip);

        Transform cockpitDummy = gumShip.transform.Find("GumShipCupCake");

        GameObject cupCake = Loader.LoadGameObject("Shared", "Characters/CupCake_Prefab");
        cupCake.transform.parent = cockpitDummy;
        cupCake.transform.localPosition = new Vector3(-0.002097134f, -0.1406473f, -0.3024182f);
        cupCake.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        cupCake.animation.wrapMode = WrapMode.Loop;
        cupCake.animation.Play("GumshipSitting");

        //add cool spinning bigwheel
        GameObject theWheel = pLevel.transform.Find("Level4BuildingsBigWheel").gameObject;

        // At 20 degrees per second the wheel makes a full turn every 18 seconds.
        theWheel.AddComponent<Level4TurnBigWheelScript>().anglePerSec = 20.0f;

        AudioSource soundOTron = Scripts.audioManager.PlaySFX("Misc/Grinder", 1.0f, -1, theWheel);
        soundOTron.maxDistance = 100;

        
    }

    /// <summary>
    /// Places the player on the ground under Spawner_Candy, facing the spawner's forward direction.
    /// The ray starts 2 units above the spawner, reaches down 100 units against the default layer,
    /// and the hit point is lifted by 0.25. If the spawner is missing or the ray misses, the player
    /// goes to the origin with angle 0.
    /// </summary>
    private void SpawnPlayerOnStart()
    {
        Vector3 pos = Vector3.zero;
        float angle = 0.0f;

        GameData.LockCursor = true;

        GameObject spawner = GameObject.Find("Spawner_Candy");

        if (spawner == null)
        {
            Debug.LogWarning("There is no spawn point called Spawner_Candy!");
        }
        else
        {
            RaycastHit hit;
            if (Physics.Raycast(spawner.transform.position + Vector3.up * 2, Vector3.down, out hit, 100.0f, 1 << GameData.defaultLayer))
            {
                pos = hit.point + Vector3.up * 0.25f;

                // Vector3.Angle is unsigned, from 0 to 180, so the sign comes from the x of
                // forward. A forward of (-1, 0, 0) gives 90, which is turned into -90.
                angle = Vector3.Angle(spawner.transform.forward, Vector3.forward);
                if (spawner.transform.forward.x < 0)
                {
                    angle = -angle;
                }
            }
        }

        GameData.player.playerScript.SetToPositionAndAngle(pos, angle);
    }

    /// <summary>
    /// Level 5 returns at once, and Spawner_Candy as the last checkpoint defers to the start spawn.
    /// Otherwise the checkpoint is searched by name under the level object and the ray starts 10
    /// units above it. A miss leaves the player at the checkpoint's own position with angle 0.
    /// </summary>
    private void SpawnPlayerOnCheckPoint()
    {
        // Never start checkpoint level 5
        if (Data.level == 5)
        {
            return;
        }
        if (GameData.lastCheckpoint == "Spawner_Candy")
        {
            SpawnPlayerOnStart();
            return;
        }

        GameData.LockCursor = true;

        Transform checkPoint = GenericFunctionsScript.Search(GameObject.Find("Level" + Data.level).transform, GameData.lastCheckpoint);

        Vector3 origin = checkPoint.position;
        Vector3 pos = checkPoint.position;
        float angle = 0.0f;

        Debug.DrawRay(origin + Vector3.up * 10, Vector3.down);

        RaycastHit hit;
        if (Physics.Raycast(origin + Vector3.up * 10, Vector3.down, out hit, 100.0f, 1 << GameData.defaultLayer))
        {
            pos = hit.point + Vector3.up * 0.25f;

            // Facing comes from the checkpoint's negative right axis. A right of (1, 0, 0) gives
            // -right of (-1, 0, 0) and an angle of 90, which is flipped to -90 because right.x is
            // positive.
            angle = Vector3.Angle(-checkPoint.right, Vector3.forward);
            if (checkPoint.right.x > 0)
            {
                angle = -angle;
            }
        }
        else
        {
            Debug.LogWarning("Trigger " + GameData.player.LastTrigger + ": no ground under it :( or not on the default layer");
        }

        GameData.player.playerScript.SetToPositionAndAngle(pos, angle);
    }

    /// <summary>
    /// The timers, key polling and horde wave logic run every frame whatever the flow state. The
    /// switch adds kill cam, intro and signal handling only in IN_GAME.
    /// </summary>
    private void Update()
    {

        // Cleared at the start of each Update. The flag UpdateLevel1Intro sets on a skip therefore
        // holds from that point until this line runs in the next frame.
        GameData.HACKFixJumpAfterCamSkip = false;
        if (pEnemyTalkTimer > 0.0f)
        {
            pEnemyTalkTimer -= Time.deltaTime;
        }

        if (GameData.camShakeIntensity > 0)
        {
            // Decays by one per second of scaled time, so an intensity of 0.5 fades out in half a
            // second. It can end slightly below zero.
            GameData.camShakeIntensity -= Time.deltaTime;
        }

        switch (pFlow)
        {
            case (int)pFlowState.IN_GAME:
                if (Data.debug && Input.GetKeyDown(KeyCode.Return))
                {
                    GameData.camShakeIntensity = 1;
                }

                // Cheat keys: Comma completes a non-horde level, Period starts the next horde wave
                // and Slash kills every enemy.
                if (Data.cheats)
                {
                    if (pWaveManager == null && Input.GetKeyDown(KeyCode.Comma))
                    {
                        SignalLevelComplete();
                    }
                    if (pWaveManager != null && Input.GetKeyDown(KeyCode.Period)) //horde level
                    {
                        pWaveManager.StartNextWave();
                    }
                    if (Input.GetKeyDown(KeyCode.Slash))//kill all enemies
                    {
                        pEnemyManager.InstantlyKillAllEnemies();
                    };
                }

                if (GameData.killCamMode)
                {
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        // Space ends the kill cam at any stage and sets skipJump along with it.
                        GameData.skipJump = true;
                        DisableKillCam();
                    }

                    // The countdown only runs after KillCamToKillShot starts it, and it ticks in
                    // scaled time. With a slow motion scale of 0.2 and a ViewKillTime of 2, it
                    // starts at 0.4. Once it falls below 2 * 0.25 * 0.2 = 0.1, it is multiplied by
                    // 5 to about 0.5, and time speeds up by 3 per scaled second until it reaches
                    // 1.
                    if (pFinishKillCamTimer >= 0.0f)
                    {
                        pFinishKillCamTimer -= Time.deltaTime;
                        if (pFinishKillCamTimer < 0.0f)
                        {
                            DisableKillCam();
                        }

                        if (Time.timeScale < 0.5f && pFinishKillCamTimer < Data.Shared["KillCam"].d["ViewKillTime"].f * 0.25f * Time.timeScale)
                        {
                            pFinishKillCamTimer *= (1 / Time.timeScale);
                            pKillCamToRealTime = true;
                        }

                        if (pKillCamToRealTime && Time.timeScale < 0.99f)
                        {
                            Time.timeScale += 3 * Time.deltaTime;
                            if (Time.timeScale > 1.0f)
                            {
                                Time.timeScale = 1.0f;
                            }
                        }

                        // Once the camera is detached for the kill shot, it keeps turning toward
                        // the bullet while the bullet still exists.
                        if (pKillCamera.transform.parent == null && pKillCamBullet != null)
                        {
                            pKillCamera.transform.LookAt(pKillCamBullet.transform.position);
                        }
                    }
                }

                // The level 1 intro is ticked only while a cut scene is active.
                if (Data.level == 1 && GameData.InCutScene)
                {
                    UpdateLevel1Intro();
                }

                if (pPlayerDiedSignal)
                {
                    Scripts.interfaceScript.PlayerDied();
                    pFlow = (int)pFlowState.PLAYER_DEAD;
                }

                if (pLevelCompleteSignal)
                {
                    LevelComplete();
                }

                break;

            case (int)pFlowState.PLAYER_DEAD:
                break;

            case (int)pFlowState.LEVEL_COMPLETE:
                break;
        }

        // Keys are polled only while play is running, the InputManager exists and the character
        // has been unlocked.
        if (Data.raceInProgress && Scripts.inputManager != null && acceptUserInput)
        {
            Scripts.inputManager.UpdateKeys();
        }

        //Horde levels: start the next wave once the current one is cleared.
        if (pWaveManager != null && !GameData.player.playerScript.IsDead() && pEnemyManager.GetActiveEnemies() == 0 && pWaveManager.IsWaveDone())
        {
            // This block runs only while the player is alive, no enemies are left and the wave is
            // done. A positive delay counts down and starts the next wave when it reaches zero. A
            // delay already at or below zero means a wave was just cleared, so the interface is
            // told and a 3 second delay begins.
            if (pDelayNewWave > 0.0f)
            {
                pDelayNewWave -= Time.deltaTime;
                if (pDelayNewWave <= 0.0f)
                {
                    pWaveManager.StartNextWave();
                    Scripts.interfaceScript.NewWave();
                }
            }
            else
            {
                Scripts.interfaceScript.CompletedWave();
                pDelayNewWave = 3.0f;
            }
        }
    }

    /// <summary>
    /// Ends the start-up lock from Awake. It allows pausing and pickups, accepts input, unlocks the
    /// player except on level 5, and shows the next checkpoint map icon except on level 6. It uses
    /// managers created in Awake, so it must be called after Awake.
    /// </summary>
    public void StartLevel()
    {
        Application.runInBackground = false;
        Data.pausingAllowed = true;
        pPickUpManager.pickUpsActive = true;

        UnlockCharacter();
        if(Data.level != 5)
        {
            GameData.player.playerScript.UnlockCharacter();
        }

        // Procedurally create the next checkpoint tracker on the map.
        if(Data.level != 6)
        {
            CheckpointScript.CreateNextCheckpointMapIcon();
        }

        GameData.disableInput = false;
    }

    /// <summary>
    /// Only raises the death signal here, and the interface reacts in the next Update. Pausing is
    /// blocked, enemies end their combo counting and are told of the death, and the nearest enemy,
    /// if there is one, taunts.
    /// </summary>
    public void PlayerDied()
    {
        pPlayerDiedSignal = true;
        Data.pausingAllowed = false;
        pEnemyManager.EndComboCounter();
        pEnemyManager.SignalPlayerDiedToEnemies();

        EnemyScript enemyScript = pEnemyManager.GetClosestEnemyToPosition(GameData.player.playerScript.transform.position);

        if (enemyScript != null)
        {
            enemyScript.PlayTauntSound();
        }
    }

    /// <summary>
    /// Saves the current time scale and freezes scaled time. It locks the player, mutes effects
    /// when sound effects are on and sound is not fully muted, and shows the pause interface.
    /// UnPauseGame reverses each step.
    /// </summary>
    public void PauseGame()
    {
        GameData.LockCursor = false;
        Debug.Log("Game paused");
        pTimeScale = Time.timeScale;
        Time.timeScale = 0;
        GameData.player.playerScript.LockCharacter();
        //mute game sounds    
        if (Data.sfx && !Data.muteAllSound)
        {
            Scripts.audioManager.MuteSFX(true);
        }
        interfaceScript.pauseGame();
        Data.pause = true;

    }

    public void UnPauseGame()
    {
        GameData.LockCursor = true;
        GameData.player.playerScript.UnlockCharacter();
        Time.timeScale = pTimeScale;
        interfaceScript.unPauseGame();
        //unmute game sounds    
        if (Data.sfx && !Data.muteAllSound)
        {
            Scripts.audioManager.MuteSFX(false);
        }

        Data.pause = false;
    }

    /// <summary>
    /// Freezes time like PauseGame but without the pause menu or muting. It also clears
    /// pausingAllowed until ResumeFromPopUpMessage restores the saved time scale.
    /// </summary>
    public void ShowPopUpMessage(string aPopUpMessage)
    {
        Data.pausingAllowed = false;
        GameData.LockCursor = false;
        pTimeScale = Time.timeScale;
        Time.timeScale = 0;
        Data.pause = true;
        GameData.player.playerScript.LockCharacter();
    }

    public void ResumeFromPopUpMessage()
    {
        Data.pausingAllowed = true;
        GameData.LockCursor = true;
        Time.timeScale = pTimeScale;
        Data.pause = false;
        GameData.player.playerScript.UnlockCharacter();
    }

    /// <summary>
    /// Only blocks pausing and raises the signal. The completion itself runs in the next IN_GAME
    /// Update.
    /// </summary>
    public void SignalLevelComplete()
    {
        Data.pausingAllowed = false;
        pLevelCompleteSignal = true;
    }

    /// <summary>
    /// Leaves IN_GAME so it runs once, then tells the player and the interface. It adds each level
    /// listed under UnlockedLevels for this level that is not yet unlocked, checked by the entry's
    /// integer, so no duplicates are added. The user data are then saved.
    /// </summary>
    private void LevelComplete()
    {
        pEnemyManager.EndComboCounter();
        pFlow = (int)pFlowState.LEVEL_COMPLETE;
        GameData.player.playerScript.LevelComplete();
        interfaceScript.LevelComplete();

        List<DicEntry> unlockedLevelList = Data.Shared["UnlockedLevels"].d["Level" + Data.level].l;
        foreach (DicEntry entry in unlockedLevelList)
        {
            if (!GameData.IsLevelUnlocked(entry.i))
            {
                GameData.unlockedLevels.Add(entry);
            }
        }

        UserData.Save();
    }

    /// <summary>
    /// Prepares the next level: the start spawn as checkpoint, the current score as checkpoint
    /// score, the level number plus one and that level's bundle marked as required. The Loading
    /// scene is then loaded. Unpausing first restores the time scale and sound.
    /// </summary>
    public void NextLevel()
    {
        //HACK: MAKE SURE NOTHING IN THE FUTURE SHOULD REALLY STOP FAST FORWARDING LIKE THIS
        GameData.InCutScene = false;
        GameData.playerInvulnerable = false;

        GameData.disableInput = true;
        Data.pausingAllowed = true;
        GameData.lastCheckpoint = "Spawner_Candy";
        GameData.player.lastCheckPointScore = GameData.player.score;

        // For example, from level 3 this requests the Levels bundle entry Level4.
        Data.level++;

        if (Data.pause)
        {
            UnPauseGame();
        }

        Debug.Log("Attempt to go to next Level");
        GameData.player.NextLevel();

        Data.requiredBundles.Add(new BundleEntry("Levels", "Level" + Data.level));
        LoadApplicationLevel("Loading");
    }

    /// <summary>
    /// Reloads the Game scene. Unlike NextLevel and QuitGame, it leaves the checkpoint data as they
    /// are.
    /// </summary>
    public void RetryGame()
    {
        //HACK: MAKE SURE NOTHING IN THE FUTURE SHOULD REALLY STOP FAST FORWARDING LIKE THIS
        GameData.InCutScene = false;
        GameData.playerInvulnerable = false;

        GameData.disableInput = true;
        Data.pausingAllowed = true;
        if (Data.pause)
        {
            UnPauseGame();
        }

        Debug.Log("Attempt to retry Level");
        GameData.player.RetryLevel();
        LoadApplicationLevel("Game");
    }

    /// <summary>
    /// Resets progress to the level start: zero checkpoint score, default level 5 checkpoint
    /// animation values, and then the Game scene is loaded. The easter egg ammo, the egg flag and
    /// weapon id 1 are reset after the load call, still within this call.
    /// </summary>
    public void QuitGame()
    {
        //HACK: MAKE SURE NOTHING IN THE FUTURE SHOULD REALLY STOP FAST FORWARDING LIKE THIS
        GameData.InCutScene = false;
        GameData.playerInvulnerable = false;

        GameData.disableInput = true;
        Data.pausingAllowed = true;

        GameData.lastCheckpoint = "Spawner_Candy";
        GameData.player.lastCheckPointScore = 0;
        GameData.level5CheckpointAnimationTime = 0;
        GameData.level5CheckpointAnimationSpeed = 0.2f;

        if (Data.pause)
        {
            UnPauseGame();
        }

        Debug.Log("Attempt to quit Level");
        GameData.player.QuitLevel();
      
        Data.retried = false;

        LoadApplicationLevel("Game");

        GameData.player.ammoList["EasterEgg"] = 0;
        GameData.alreadyObtainedEggs = false;
        GameData.player.currentWeaponId = 1;
    }

    /// <summary>
    /// Behaves exactly like RetryGame.
    /// </summary>
    public void ContinueTrackNoUnlockScreen()
    {
        RetryGame();
    }

    public void ContinueTrackWithUnlockScreen()
    {
    }

    /// <summary>
    /// Only lets Update pass keys to the InputManager. Locking and unlocking the player object goes
    /// through playerScript.
    /// </summary>
    public void UnlockCharacter()
    {
        acceptUserInput = true;
    }

    /// <summary>
    /// Forwards to the trigger manager, which is created only on levels that are not horde levels.
    /// </summary>
    public void PlayerEnteredTrigger(Collider aCollider)
    {
        pTriggerManager.PlayerEnteredTrigger(aCollider);
    }

    public void SpawnNewEnemy(string anEnemy, Vector3 aPosition, float anAngle, string anAssociatedTrigger)
    {
        // Forwards to EnemyManager. The second overload also passes a position to walk to.
        pEnemyManager.SpawnNewEnemy(anEnemy, aPosition, anAngle, anAssociatedTrigger);
    }

    public void SpawnNewEnemy(string anEnemy, Vector3 aPosition, float anAngle, string anAssociatedTrigger, Vector3 aWalkToPos)
    {
        pEnemyManager.SpawnNewEnemy(anEnemy, aPosition, anAngle, anAssociatedTrigger, aWalkToPos);
    }

    public BossScript SpawnMotherShipBoss()
    {
        return pEnemyManager.SpawnMotherShipBoss();
    }

    public void EnemyKilled(int aScore, bool aHeadShot)
    {
        pEnemyManager.EnemyKilled(aScore, aHeadShot);
    }

    public void EnemyKilledNoScore()
    {
        pEnemyManager.EnemyKilledNoScore();
    }

    public void RemoveEnemiesBeforeTrigger(string aTriggerID)
    {
        pEnemyManager.RemoveEnemiesBeforeTrigger(aTriggerID);
    }

    /// <summary>
    /// Starts the slow motion kill cam for a bullet and its target enemy unless skipKillCam is set.
    /// Input and pausing are blocked, the player becomes invulnerable and time slows to the
    /// KillCamSlowMotion value. The player camera is swapped for a new kill camera parented to the
    /// bullet, so it travels with it. KillCamToKillShot later detaches the camera, and
    /// DisableKillCam undoes all of this.
    /// </summary>
    public void EnableKillCam(GameObject aBulletGO, EnemyScript anEnemyScript)
    {
        if(GameData.skipKillCam)
        {
            return;
        }

        GameData.disableInput = true;
        GameData.playerInvulnerable = true;
        GameData.killCamMode = true;
        Data.pausingAllowed = false;

        Time.timeScale = Data.Shared["KillCam"].d["KillCamSlowMotion"].f;

        pCameraModeSwitch.DisablePlayerCam();
        Scripts.interfaceScript.KillCam(true);

        pKillCamEnemy = anEnemyScript;
        pKillCamBullet = aBulletGO;

        pKillCamera = Loader.LoadGameObject("Shared", "KillCamera_Prefab");
        pKillCamera.transform.parent = aBulletGO.transform;

        Vector3 killCamOffset = GenericFunctionsScript.VectorFromList(Data.Shared["KillCam"].d["KillCamSetting1"].d["Offset"].l);
        // The configured offset is swizzled and negated, so an offset of (1, 2, 3) becomes local
        // (-1, -3, -2). The camera then looks at the bullet with down as its up vector.
        pKillCamera.transform.localPosition = new Vector3(-killCamOffset.x, -killCamOffset.z, -killCamOffset.y);
        pKillCamera.transform.LookAt(aBulletGO.transform.position, Vector3.down);

        pKillCamToRealTime = false;
        // A kill cam skipped with space during its kill shot leaves its timer running.
        pFinishKillCamTimer = -1;

        // The skybox camera is linked to the new kill camera.
        GameData.skyboxScript.LinkToCamera(pKillCamera.camera);
        Options.SetVisuals();
    }

    /// <summary>
    /// Switches from following the bullet to a fixed shot of the enemy. It acts only while the kill
    /// cam is on and only the first time: a camera still parented to the bullet has not switched
    /// yet.
    /// </summary>
    public void KillCamToKillShot()
    {
        if (!GameData.killCamMode)
        {
            return;
        }

        if (pKillCamera.transform.parent != null)
        {
            pKillCamera.transform.parent = null;

            //remove possible tilt shift script, having just it there is not enough anymore when slowing time
            TiltShift tiltShift = pKillCamera.GetComponent<TiltShift>();
            if (tiltShift != null)
            {
                Destroy(tiltShift);
            }

            // The direction from the bullet to the enemy is flattened to the ground plane. The
            // camera sits 1.5 above the enemy, 1.5 back toward the bullet and 2.5 to the right of
            // that direction. It looks at a point 2 units back from the enemy.
            Vector3 enemyDir = pKillCamEnemy.transform.position - pKillCamBullet.transform.position;
            enemyDir.y = 0.0f;
            Quaternion dirRotation = Quaternion.LookRotation(enemyDir);
            pKillCamera.transform.position = pKillCamEnemy.transform.position + Vector3.up * 1.5f - dirRotation * (Vector3.forward * 1.5f + Vector3.left * 2.5f);
            pKillCamera.transform.LookAt(pKillCamEnemy.transform.position - dirRotation * (Vector3.forward * 2.0f));

            // The timer is in scaled seconds: ViewKillTime times the current scale. For example, 2
            // * 0.2 = 0.4 scaled seconds lasts 2 real seconds at that scale.
            pFinishKillCamTimer = Data.Shared["KillCam"].d["ViewKillTime"].f * Time.timeScale;
        }
    }

    /// <summary>
    /// The killCamMode guard makes a second call in the same frame, from Space and the timer, do
    /// nothing. The time scale is set straight to 1, not to a saved value, and the scope is turned
    /// off on the player and the interface.
    /// </summary>
    public void DisableKillCam()
    {
        if (!GameData.killCamMode)
        {
            return;
        }

        GameData.playerInvulnerable = false;
        GameData.player.playerScript.DisableScope();
        GameData.disableInput = false;

        Destroy(pKillCamera);
        GameData.killCamMode = false;
        Data.pausingAllowed = true;
        Time.timeScale = 1.0f;

        pCameraModeSwitch.EnablePlayerCam();
        Scripts.interfaceScript.KillCam(false);

        Scripts.interfaceScript.Scope(false);
    }

    /// <summary>
    /// Classifies by the fractional part of U: 0.021 to 0.25 is WALL, 0.291 to 0.459 is PATH and
    /// anything else is GROUND. For example, 1.3 gives 0.3, a PATH. Because Floor rounds down, -0.8
    /// gives 0.2, a WALL.
    /// </summary>
    public static GroundType GroundTypeUV(float aCoordU)
    {
        GroundType groundType = GroundType.GROUND;
        aCoordU = aCoordU - Mathf.Floor(aCoordU);
        if (0.021f <= aCoordU && aCoordU <= 0.25f)
        {
            groundType = GroundType.WALL;
        }
        else if (0.291f <= aCoordU && aCoordU <= 0.459f)
        {
            groundType = GroundType.PATH;
        }
        return groundType;
    }


    public void AddCameraShake(Vector3 anOrigin)
    {
        // Uses a multiplier of 1.
        AddCameraShake(anOrigin, 1.0f);
    }

    /// <summary>
    /// Shakes only for origins within 30 units of the player. The distance is clamped to at least
    /// 10, then intensity = (1 - (d - 10) * 0.05) * multiplier * 0.5. So 10 units or closer gives
    /// 0.5, 20 gives 0.25 and 29 gives 0.025. A new shake weaker than the current one adds a fifth
    /// of its value, so 0.4 and a new 0.25 give 0.45.
    /// </summary>
    public void AddCameraShake(Vector3 anOrigin, float aMultiplier)
    {
        float d = (anOrigin - GameData.player.playerScript.transform.position).sqrMagnitude;

        if (d < 30 * 30) // Using squared magnitude for better performance.
        {
            d = Mathf.Sqrt(d); //real distance for the calculation.
            if (d < 10)
            {
                d = 10;
            }
            float intensity = (1 - (d - 10) * 0.05f) * aMultiplier * 0.5f;
            if (GameData.camShakeIntensity > intensity)
            {
                GameData.camShakeIntensity += intensity * 0.2f;
            }
            else
            {
                GameData.camShakeIntensity = intensity;
            }
        }
    }

    public void EnemyTalk(string aBundle, string aSoundName, GameObject aGameObject)
    {
        EnemyTalk(aBundle, aSoundName, aGameObject, false);
    }
    public void EnemyTalk(string aBundle, string aSoundName, GameObject aGameObject, bool aRandomPlay)
    {
      // Plays at most one enemy line at a time. While the previous clip's length is still counting
      // down, the call is dropped. With aRandomPlay, Random.Range(0, 3) returns 0, 1 or 2, so one
      // call in three is skipped at random.
      if (pEnemyTalkTimer <= 0)
      {
          if(aRandomPlay && Random.Range(0, 3) == 2)
          {
            return;
          }

          AudioSource sound = Scripts.audioManager.PlaySFX(aBundle, aSoundName, aGameObject);
          pEnemyTalkTimer = sound.clip.length;
      }
    }

    // BossLevel things
    public void SetLevel5AnimationSpeed(float aSpeed)
    {
        pBossLevelScript.SetLevel5AnimationSpeed(aSpeed);
    }

    public void SetLevel5CameraLockForward(bool aLock)
    {
        PlayerGumshipScript playerGumshipScript = GameData.player.playerScript as PlayerGumshipScript;
        playerGumshipScript.LockCameraForward(aLock);
    }

    /// <summary>
    /// GameObject.Find only finds active objects and returns the first match. A name that is not
    /// found is ignored.
    /// </summary>
    public void RemoveObject(string aGameObjectName)
    {
        GameObject foundObject = GameObject.Find(aGameObjectName);
        if (foundObject != null)
        {
            Destroy(foundObject);
        }
    }

    public BossLevelScript.PHASESTATE GetRoutePhase()
    {
        return pBossLevelScript.phaseState;
    }

    public void EnterCutScene(string aCutSceneName)
    {
        EnterCutScene(aCutSceneName, null, null);
    }

    /// <summary>
    /// Starts a cut scene between two dummy transforms. Unless they are passed in, they come from
    /// level children named &lt;name&gt;_Start and &lt;name&gt;_End. A running cut scene is
    /// force-quit first, so only one CutSceneScript is active. Input and pausing stay blocked and
    /// the player stays invulnerable until ExitCutScene. Level 1, level 5 and CamOutro1 each add
    /// their own set up.
    /// </summary>
    public void EnterCutScene(string aCutSceneName, Transform aGivenStartDummy, Transform aGivenEndDummy)
    {
        // For each sound, cut it short.
        for (int i = 1; i < 8; i++)
        {
            // Stops PlayerTaunt1 through PlayerTaunt7.
            Scripts.audioManager.StopSound("PlayerTaunt" + i);
        }
        // Destroy the previous cutscene if there is any left across tis new cut scene entry
        if (pCutSceneScript != null)
        {
            pCutSceneScript.ForceQuit();
        }

        GameData.playerInvulnerable = true;
        Application.runInBackground = true; // allow the game to be run in the background

        Transform cutSceneStartDummy;
        Transform cutSceneEndDummy;
        if (aGivenStartDummy == null)
        {
            // Find with a plain name searches only the level's direct children. A missing dummy
            // cancels the cut scene with a warning.
            cutSceneStartDummy = pLevel.transform.Find(aCutSceneName + "_Start");
            cutSceneEndDummy = pLevel.transform.Find(aCutSceneName + "_End");
            if (cutSceneStartDummy == null || cutSceneEndDummy == null)
            {
                Debug.LogWarning("Could not find " + aCutSceneName + "_Start or _End in the level, cutscene " + aCutSceneName + " skipped");
                return;
            }
        }
        else
        {
            cutSceneStartDummy = aGivenStartDummy;
            cutSceneEndDummy = aGivenEndDummy;
        }

        if (Data.level == 1 && aCutSceneName == "CamIntroMotherShipEnter")
        {
            // The first level 1 intro scene records the camera mode, to be restored after
            // CamIntroEnemyDrop, and forces third person. It moves the player to
            // Spawner_CandyIntro with the same signed angle rule the spawns use.
            pLevel1InFPSBeforeCutScene = pCameraModeSwitch.pState == CameraModeSwitch.CameraState.STATE_FPS;
            pCameraModeSwitch.SwitchToTPS();

            Transform candyIntroWaypoint = pLevel.transform.Find("Spawner_CandyIntro");
            float candyIntroAngle = Vector3.Angle(candyIntroWaypoint.forward, Vector3.forward);
            Vector3 candyIntroForward = candyIntroWaypoint.forward;
            if (candyIntroForward.x < 0) { candyIntroAngle = -candyIntroAngle; }
            GameData.player.playerScript.SetToPositionAndAngle(candyIntroWaypoint.position, candyIntroAngle);
        }

        if (Data.level == 5)
        {
            GameObject gumShip = GenericFunctionsScript.Search(GameObject.Find("Level5").transform, "PlayerGumship_Prefab").gameObject;
            GumshipCameraScript gumShipCamScript = gumShip.GetComponentInChildren<GumshipCameraScript>();
            // The gumship camera mode is recorded and forced to third person for the cut scene.
            // ExitCutScene restores first person if it was set.
            pLevel5InFPSBeforeCutScene = gumShipCamScript.pState == GumshipCameraScript.pStateMachine.STATE_FIRSTPERSON;
            gumShipCamScript.SwitchToTPS();
        }

        // Null on level 5, where no CameraModeSwitch is created.
        if (pCameraModeSwitch != null)
        {
            pCameraModeSwitch.DisablePlayerCam();
        }

        GameData.disableInput = true;
        GameData.InCutScene = true;

        Data.pausingAllowed = false;

        GameData.player.playerScript.EnterCutScene();

        GameObject cutSceneObject = new GameObject("CutSceneObject");
        pCutSceneScript = cutSceneObject.AddComponent<CutSceneScript>();
        pCutSceneScript.Initialize(cutSceneStartDummy, cutSceneEndDummy, aCutSceneName);

        if (pBossLevelScript != null)
        {
            pBossLevelScript.EnterCutScene(aCutSceneName);
        }

        if (Data.level == 1)
        {
            // Each level 1 cut scene stops key polling until CamIntroEnemyDrop exits.
            acceptUserInput  = false;
            pCurLevel1CutScene = aCutSceneName;

            switch (aCutSceneName)
            {
                case "CamIntroMotherShipEnter":
                    // Starts the intro animation that Level1Setup stopped. The mothership follows
                    // it by being parented to the approach waypoint, and UpdateLevel1Intro later
                    // moves it between waypoints.
                    pLevel.animation.Play();

                    Transform approachWaypoint = pLevel.transform.Find("MotherShipIntroApproach");

                    pMotherShipIntro = Loader.LoadGameObject("Shared", "MotherShipIntro_Prefab");
                    pMotherShipIntro.transform.parent = approachWaypoint;
                    pMotherShipIntro.transform.localPosition = Vector3.zero;
                    pMotherShipIntro.transform.localRotation = Quaternion.identity;

                    AudioSource motherShipEngineSound = Scripts.audioManager.PlaySFX("Misc/MotherShipEngine", 1.0f, -1, pMotherShipIntro);
                    motherShipEngineSound.minDistance = 150.0f;
                    Scripts.audioManager.PlaySFX("Misc/MotherShipIntroLevel1", pMotherShipIntro);

                    // Held keys are cleared and the player is locked for the intro.
                    Scripts.inputManager.ResetKeys();
                    GameData.player.playerScript.LockCharacter();
                    break;

                case "CamIntroCandy":
                    PlayerScript playerScript = GameData.player.playerScript as PlayerScript;
                    playerScript.Level1ShowIntro();
                    break;

                case "CamIntroEnemyDrop":
                    // Resets the intro clock that drives the hatches and the leprechaun drop in
                    // UpdateLevel1Intro.
                    pLevel1IntroTimer = 0.0f;
                    pLevel.animation["Level1Intro"].time = 1.0f; //blocks 1..

                    pLevel.animation.Play();
                    Scripts.audioManager.PlaySFX("Misc/MotherShipGunAiming", 1.0f, 1);
                    break;
            }
        }
        else if (aCutSceneName == "CamOutro1")
        {
            // Spawn the fireworks in the center of the level
            GameObject fireWorks = Loader.LoadGameObject("Shared", "Effects/Ambient/AmbientFireWorks");
            // This branch runs on any level other than 1. The fireworks are placed at the world
            // origin.
            fireWorks.transform.position = Vector3.zero;
            fireWorks.transform.rotation = Quaternion.identity;

            // Spawn the Cupcakes with animations on the 6 places the dummies are located
            for (int i = 1; i <= 6; i++)
            {
                Transform cupCakeDummy = pLevel.transform.Find("OutroCupCake" + i + "_Dummy");
                GameObject cupCake = Loader.LoadGameObject("Shared", "Characters/CupCake_Prefab");

                RaycastHit hit;
                // Each cupcake is dropped onto ground found within 20 units below a point 10 units
                // above its dummy. Dummies 1 and 3 share OutroDance1. Without ground, the cupcake
                // stays where the loader put it, with no animation and no shadow.
                if (Physics.Raycast(cupCakeDummy.position + Vector3.up * 10, Vector3.down, out hit, 20.0f, 1 << GameData.defaultLayer))
                {
                    cupCake.transform.position = hit.point;
                    cupCake.transform.rotation = cupCakeDummy.rotation * Quaternion.Euler(-90.0f, 0.0f, 180.0f);
                    cupCake.animation.wrapMode = WrapMode.Loop;

                    switch (i)
                    {
                        case 1: cupCake.animation.Play("OutroDance1"); break;
                        case 2: cupCake.animation.Play("OutroDance2"); break;
                        case 3: cupCake.animation.Play("OutroDance1"); break;
                        case 4: cupCake.animation.Play("OutroWave3"); break;
                        case 5: cupCake.animation.Play("OutroWave2"); break;
                        case 6: cupCake.animation.Play("OutroWave1"); break;
                    }

                    // Spawn a shadow for the cupcake.
                    GameObject enemyShadow = Loader.LoadGameObject("Shared", "Characters/EnemyShadow_Prefab");
                    // Lifted 0.05 along the surface normal so the shadow does not sit inside the
                    // ground, and turned to face along that normal.
                    enemyShadow.transform.position = hit.point + hit.normal * 0.05f;
                    enemyShadow.transform.rotation = Quaternion.LookRotation(hit.normal, Vector3.forward);

                }
                else
                {
                    Debug.LogWarning("Outro CupCake dummy has no ground below it?!");
                }
            }
        }


    }

    /// <summary>
    /// Called when a cut scene ends, and also directly when the level 1 intro is skipped. Clearing
    /// the reference first keeps the next EnterCutScene from force-quitting a finished scene. It
    /// restores input, pausing, vulnerability and the player camera, then chains the next scene by
    /// name. On level 5, CamOutro1 leads to CamOutro2 and that to CamOutro3. On level 1 the intro
    /// runs MotherShipEnter, then Candy, then EnemyDrop.
    /// </summary>
    public void ExitCutScene(string aCutSceneName)
    {
        pCutSceneScript = null;

        GameData.InCutScene = false;
        Data.pausingAllowed = true;
        GameData.playerInvulnerable = false;
        GameData.player.playerScript.ExitCutScene();
        GameData.disableInput = false;
        Application.runInBackground = false;

        if (pCameraModeSwitch != null)
        {
            pCameraModeSwitch.EnablePlayerCam();
        }

        if (Data.level == 5)
        {
            if (pLevel5InFPSBeforeCutScene)
            {
                GameObject gumShip = GenericFunctionsScript.Search(GameObject.Find("Level5").transform, "PlayerGumship_Prefab").gameObject;
                GumshipCameraScript gumShipCamScript = gumShip.GetComponentInChildren<GumshipCameraScript>();
                gumShipCamScript.SwitchToFPS();
            }

            if (pBossLevelScript != null)
            {
                pBossLevelScript.ExitCutScene(aCutSceneName);
            }

            if (aCutSceneName == "CamOutro1")
            {
                // CamOutro2 uses two dummies created as children of the player with the same pose,
                // so the camera stays fixed relative to the gumship while it moves.
                GameObject camOutro2Start = new GameObject("CamOutro2_Start");
                GameObject camOutro2End = new GameObject("CamOutro2_End");

                camOutro2Start.transform.parent = GameData.player.playerScript.transform;
                camOutro2Start.transform.localPosition = new Vector3(-2.24f, 0.48f, 1.41f);
                camOutro2Start.transform.localRotation = Quaternion.Euler(5.4f + 0.000020f, 9.3f, 78.0f);

                camOutro2End.transform.parent = GameData.player.playerScript.transform;
                camOutro2End.transform.localPosition = camOutro2Start.transform.localPosition;
                camOutro2End.transform.localRotation = camOutro2Start.transform.localRotation;

                EnterCutScene("CamOutro2", camOutro2Start.transform, camOutro2End.transform);
                (GameData.player.playerScript as PlayerGumshipScript).StartWaving();
            }

            if (aCutSceneName == "CamOutro2")
            {
                (GameData.player.playerScript as PlayerGumshipScript).StopEngineSound();
                EnterCutScene("CamOutro3");
            }
        }

        if (Data.level == 1)
        {
            switch (aCutSceneName)
            {
                case "CamIntroMotherShipEnter":
                    EnterCutScene("CamIntroCandy");

                    // Stop the CUPCAKE INVASION sound
                    AudioSource cupcakeSound = Scripts.audioManager.GetSound("MotherShipIntroLevel1");
                    if (cupcakeSound != null)
                    {
                        Destroy(cupcakeSound);
                    }
                    break;

                case "CamIntroCandy":
                    PlayerScript playerScript = (GameData.player.playerScript as PlayerScript);
                    playerScript.Level1ExitIntro();
                    EnterCutScene("CamIntroEnemyDrop");
                    break;
                
                	case "CamIntroEnemyDrop":
                    // Ends the intro. It removes the mothership, spawns two blue leprechauns for
                    // trigger A and two regular ones for trigger B, unlocks the player and key
                    // polling, and returns to first person if the player was there before.
                    Destroy(pMotherShipIntro);

                    pCurLevel1CutScene = string.Empty;
                    Transform triggerA1 = pLevel.transform.Find("Trigger_A1");
                    Transform triggerB = pLevel.transform.Find("Trigger_B");
                    
                    SpawnNewEnemy("LeprechaunBlue", triggerA1.Find("Spawner_A1").position, 50.0f, "A");
                    SpawnNewEnemy("LeprechaunBlue", triggerA1.Find("Spawner_A2").position, 50.0f, "A");
                    SpawnNewEnemy("Leprechaun", triggerB.Find("Spawner_B1").position, 50.0f, "B");
                    SpawnNewEnemy("Leprechaun", triggerB.Find("Spawner_B2").position, 50.0f, "B");

                    GameData.player.playerScript.UnlockCharacter();
                    acceptUserInput = true;
                    
                    if (pLevel1InFPSBeforeCutScene)
                    {
                        pCameraModeSwitch.SwitchToFPS();
                    }
                    break;
            }
            
            // Runs after every level 1 cut scene exit, including the exits that start the next
            // scene at once, and re-initialises the third person camera.
            CameraScript cameraScript = pCameraModeSwitch.pCam.GetComponent<CameraScript>();
            cameraScript.Start();
            cameraScript.SetBegin();
        }
    }

    /// <summary>
    /// Handles the two ending cut scenes: the boss death fades to the end and the last outro shows
    /// the end screen. Other names do nothing.
    /// </summary>
    public void FinishedCutScene(string aCutSceneName)
    {
        if (aCutSceneName == "CamBossPhase3Death")
        {
            GenericFunctionsScript.Fade("FadeToEnd");
        }
        if (aCutSceneName == "CamOutro3")
        {
            Scripts.interfaceScript.TheEnd();
        }
    }

    /// <summary>
    /// Ticks the level 1 intro on each frame of a cut scene. Space skips by jumping straight to the
    /// end of CamIntroEnemyDrop. Otherwise the mothership moves between its waypoints whenever the
    /// intro animation passes the Length from Level1Intro scaled by 0.033. During the enemy drop,
    /// the hatches open and leprechauns fall.
    /// </summary>
    private void UpdateLevel1Intro()
    {
        // Allow exiting cutscene
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (pCutSceneScript != null)
            {
                // The cut scene object is destroyed and ExitCutScene is called with the last intro
                // name, whichever scene was playing, so enemies spawn and controls return.
                Destroy(pCutSceneScript.gameObject);
            }
            
            ExitCutScene("CamIntroEnemyDrop");
            (GameData.player.playerScript as PlayerScript).Level1ExitIntro();
            Scripts.interfaceScript.ExitCutScene();

            // WORKAROUND HACK: The moment the player skips the cutscene before he takes on jump action, 
            //                  the shooting is also triggered through the InputManager. This prevents that.
            GameData.HACKFixJumpAfterCamSkip = true;
            return;
        }

        // The name of the mothership's parent waypoint serves as its state.
        switch (pMotherShipIntro.transform.parent.name)
        {
            case "MotherShipIntroApproach":
                if (pLevel.animation["Level1Intro"].time >= pLevel1IntroData["MotherShipIntroApproach"].d["Length"].i * 0.033f)
                {
                    Transform hooverWaypoint = pLevel.transform.Find("MotherShipIntroHoover");
                    pMotherShipIntro.transform.parent = hooverWaypoint;
                    pMotherShipIntro.transform.localPosition = Vector3.zero;
                    pMotherShipIntro.transform.localRotation = Quaternion.identity;

                    pLevel.animation["Level1Intro"].time = 0.0f;
                    pLevel.animation.Play();
                }
                break;

            case "MotherShipIntroHoover":
                // On the MotherShipIntroHoover waypoint, the animation restarts after passing the
                // length only while the intro clock is still near 0, that is, before the enemy
                // drop has begun.
                if (pLevel.animation["Level1Intro"].time >= (pLevel1IntroData["MotherShipIntroApproach"].d["Length"].i * 0.033f) && pLevel1IntroTimer < 0.01f)
                {
                    // prevent looping of hooving, this animation must only be played once
                    pLevel.animation["Level1Intro"].time = 0.0f;
                    pLevel.animation.Play();
                }
                break;
        }

        switch (pCurLevel1CutScene)
        {
            case "CamIntroEnemyDrop":
                float prevTimer = pLevel1IntroTimer;
                pLevel1IntroTimer += Time.deltaTime;

                if (pLevel1IntroTimer < 1.0f)
                {
                    // Over the first second the hatches turn 90 degrees in opposite directions. At
                    // 0.5 seconds the lower hatch is at -225 and the upper at -135 degrees on Y.
                    pMotherShipIntro.transform.Find("MotherShipHatchLower002").localRotation = Quaternion.Euler(0.0f, -180.0f - pLevel1IntroTimer * 90.0f, 90.0f);
                    pMotherShipIntro.transform.Find("MotherShipHatchUpper002").localRotation = Quaternion.Euler(0.0f, -180.0f + pLevel1IntroTimer * 90.0f, -90.0f);
                }

                // The frame that crosses one second snaps both hatches to their fully open angles,
                // because the block above never runs at exactly 1.
                if (prevTimer < 1.0f && pLevel1IntroTimer >= 1.0f)
                {
                    pMotherShipIntro.transform.Find("MotherShipHatchLower002").localRotation = Quaternion.Euler(0.0f, -180.0f - 90.0f, 90.0f);
                    pMotherShipIntro.transform.Find("MotherShipHatchUpper002").localRotation = Quaternion.Euler(0.0f, -180.0f + 90.0f, -90.0f);
                }

                // After the drop begins, the animation running past the length on
                // MotherShipIntroHoover sends the mothership to MotherShipIntroExit and restarts
                // the animation.
                if (pMotherShipIntro.transform.parent.name == "MotherShipIntroHoover" && pLevel.animation["Level1Intro"].time > (pLevel1IntroData["MotherShipIntroApproach"].d["Length"].i * 0.033f))
                {
                    pLevel.animation["Level1Intro"].time = 0.0f;
                    pLevel.animation.Play();

                    Transform exitWaypoint = pLevel.transform.Find("MotherShipIntroExit");
                    pMotherShipIntro.transform.parent = exitWaypoint;
                    pMotherShipIntro.transform.localPosition = Vector3.zero;
                    pMotherShipIntro.transform.localRotation = Quaternion.identity;
                }

                // Between 1 and 7 seconds, at most one leprechaun falls per frame, each time the
                // clock minus 1.5 passes the spawn count times LeprechaunSpawnRate. With a rate of
                // 0.5 the first falls after 1.5 seconds and the eleventh after 6.5. A twelfth
                // would need more than 7, so none follows.
                if (pLevel1IntroTimer >= 1.0f && pLevel1IntroTimer <= 7.0f && (pLevel1IntroTimer - 1.5f) > pSpawnedLeprechauns * Data.Shared["Level1Intro"].d["LeprechaunSpawnRate"].f)
                {
                    GameObject leprechaun = Loader.LoadGameObject("Leprechaun", "Leprechaun_Prefab");
                    leprechaun.renderer.material = Loader.LoadMaterial("Leprechaun", "LeprechaunBlue_Material");
                    leprechaun.transform.position = pMotherShipIntro.transform.position + new Vector3(Random.Range(-3.0f, 3.0f), -26.0f, Random.Range(-3.0f, 3.0f));
                    // Each leprechaun is turned 72 degrees further than the one before. It appears
                    // 26 units below the mothership within 3 units sideways, is scaled by 5, falls
                    // at 3 to 6 units per second and is destroyed after 3 seconds.
                    leprechaun.transform.rotation = Quaternion.Euler(0, 72 * pSpawnedLeprechauns, 0);
                    leprechaun.transform.localScale = Vector3.one * 5.0f;
                    leprechaun.AddComponent<Rigidbody>();
                    leprechaun.rigidbody.velocity = Vector3.down * Random.Range(3.0f, 6.0f);
                    leprechaun.animation.wrapMode = WrapMode.Once;
                    leprechaun.animation.Play("Falling");

                    // Random.Range(1, 6) returns 1 to 5, so modulo 6 the new index never equals
                    // the last one. From 4, adding 3 gives 1, which plays LeprechaunFall2.
                    pLastLeprechaunAaahSound = (pLastLeprechaunAaahSound + Random.Range(1, 6)) % 6;
                    AudioSource fallingSound = Scripts.audioManager.PlaySFX("Leprechaun", "LeprechaunFall" + (pLastLeprechaunAaahSound + 1), leprechaun);
                    fallingSound.minDistance = 150.0f;
                    Destroy(leprechaun, 3.0f);
                    pSpawnedLeprechauns++;
                }
                break;
        }
    }

    public Collider GetInvisibleWallsCollider()
    {
        // Null when the level has no InvisibleWall child.
        return pInvisibleWallsCollider;
    }

    public BossScript GetBossScript()
    {
        if (pBossLevelScript == null)
        {
            return null;
        }

        return pBossLevelScript.GetBossScript();
    }

    /// <summary>
    /// Stops every sound and detaches the audio manager from its parent before switching scenes,
    /// which makes it a root object while the current scene unloads.
    /// </summary>
    private static void LoadApplicationLevel(string aScene)
    {
        Scripts.audioManager.StopAllSounds();
        Scripts.audioManager.transform.parent = null;
        Application.LoadLevel(aScene);
    }

    /// <summary>
    /// Restores global state when this component goes away: an unlocked cursor, normal time scale,
    /// full listener volume when music is on, and a cleared Scripts reference.
    /// </summary>
    private void OnDestroy()
    {
        Screen.lockCursor = false;
        Time.timeScale = 1.0f;

        if (Data.music)
        {
            AudioListener.volume = 1.0f;
        }

        Scripts.levelScript = null;
    }

    /// <summary>
    /// Values start at 1 and are stored in pFlow as ints.
    /// </summary>
    private enum pFlowState
    {
        IN_GAME = 1,
        PLAYER_DEAD = 2,
        LEVEL_COMPLETE = 3
    }
}
