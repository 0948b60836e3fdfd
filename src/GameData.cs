/*
 * Holds game-wide state in static fields and moves settings between them and the Globals
 * dictionary fetched from Data. Init must run first: it loads Globals, creates the player and
 * resolves layer indices. Start then binds the medal, level and hidden-package collections from
 * Globals and, in the Level scene, queues asset bundles. CopyFromGlobalsToGameData and
 * CopyFromGameDataToGlobals mirror the same seven settings plus the obtained-weapons list in
 * opposite directions.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameData {

    private static Dictionary<string, DicEntry> Globals;

    //Globals Data

    public static Dictionary<string, DicEntry> medalProgression;
    public static List<DicEntry> unlockedLevels;

    public static string difficulty = "Easy";
    public static bool jetpack = false;
    public static string playerModel = string.Empty;
    public static int playerTexture = 1;
    public static List<DicEntry> obtainedHiddenPackages;
    public static bool skipKillCam = false;
    public static float sensitivity = 2.0f;
    public static bool invertMouse = false;

    public static List<PlayerData> playerList;

    public static PlayerData player;

    private static bool pLockCursor = true;

    public static bool skipHowToPlay = false;

    public static SkyBoxScript skyboxScript;

    public static int defaultLayer;
    public static int buildingsLayer;
    public static int enemyLayer;
    public static int waterLayer;
    public static int gibsLayer;
    public static int playerLayer;

    public static bool killCamMode = false;
    public static bool sniperZoomActive = false;
    public static bool wasInThirdPerson = false;
    public static bool showKillComboCounter = false;
    public static int currentKillComboCounter = 0;
    public static float killComboCounterTimeLeft = -1;

    public static int currentWave = 12;

    public static bool hordeLevel = false;
    public static float bossHealth;
    public static float camShakeIntensity = 0;
    public static string lastCheckpoint = "Spawner_Candy";
    public static bool alreadyObtainedEggs = false;

    public static bool FinishedGame = false;
    public static bool InCutScene = false;
    public static float level5CheckpointAnimationTime = 0;
    public static float level5CheckpointAnimationSpeed = 0.05f;

    public static bool jetpackBurnout = false;
    public static float jetpackFuel = 1.0f;
    public static bool jetpackInUse = false;

    public static string LastView = string.Empty;

    public static bool disableInput = false;

    public static bool skipJump = false;

    public static bool playerInvulnerable = false;

    public static bool HACKFixJumpAfterCamSkip = false;

    public static void Init()
    {
        Globals = Data.GetGlobals();

        playerList = new List<PlayerData>();
        // playerList was just created empty, so the next line only succeeds if constructing a
        // PlayerData adds it to that list; the constructed object is not otherwise kept.
        new PlayerData("Player1");
        player = playerList[0];

        // LayerMask.NameToLayer returns -1 for a layer name that does not exist in the project's
        // settings.
        defaultLayer = LayerMask.NameToLayer("Default");
        buildingsLayer = LayerMask.NameToLayer("Buildings");
        enemyLayer = LayerMask.NameToLayer("Enemy");
        waterLayer = LayerMask.NameToLayer("Water");
        gibsLayer = LayerMask.NameToLayer("Gibs");
        playerLayer = LayerMask.NameToLayer("Player");
    }

    /// <summary>
    /// Setting this also sets Screen.lockCursor, while the getter returns only the stored flag, not
    /// the screen's actual cursor state.
    /// </summary>
    public static bool LockCursor
    {
        get
        {
            return pLockCursor;
        }
        set
        {
            pLockCursor = value;
            Screen.lockCursor = value;
        }
    }
   
    public static void Start()
    {
        // For the Level scene the shared bundle and a level-specific one are queued, e.g.
        // Data.level 3 gives the name "Level3".
        if (Data.scene == "Level")
        {
            Data.requiredBundles.Add(new BundleEntry("Shared", "Shared"));
            Data.requiredBundles.Add(new BundleEntry("Levels", "Level" + Data.level));
        }

        // These indexers throw if Globals lacks a key, and Globals stays null until Init has run.
        medalProgression = Globals["MedalProgression"].d;
        unlockedLevels = Globals["UnlockedLevels"].l;
        obtainedHiddenPackages = Globals["ObtainedHiddenPackages"].l;
        Scripts.medalsManager = new MedalsManager();

        Options.SetVisuals();
    }

    public static bool IsLevelUnlocked(int aLevel)
    {
        // Linear scan by each entry's i value; an empty list returns false.
        foreach (DicEntry lDic in unlockedLevels)
        {
            if (lDic.i == aLevel)
            {
                return true;
            }
        }

        return false;
    }

    public static void CopyFromGlobalsToGameData()
    {
        difficulty = Globals["Difficulty"].s;
        playerModel = Globals["PlayerModel"].s;
        playerTexture = Globals["PlayerTexture"].i;
        jetpack = Globals["Jetpack"].b;
        skipKillCam = Globals["SkipKillCams"].b;
        invertMouse = Globals["InvertMouse"].b;
        LastView = Globals["LastViewMode"].s;

        // The list is cleared first, so running this twice gives no duplicate entries.
        player.obtainedWeapons.Clear();
        // Each stored weapon is a DicEntry whose s field holds the weapon name.
        foreach(DicEntry lEntry in Globals["ObtainedWeapons"].l)
        {
            player.obtainedWeapons.Add(lEntry.s);
        }
    }

    public static void CopyFromGameDataToGlobals()
    {
        // Field-for-field inverse of CopyFromGlobalsToGameData, so a round trip leaves these
        // settings unchanged.
        Globals["Difficulty"].s = difficulty;
        Globals["PlayerModel"].s = playerModel;
        Globals["PlayerTexture"].i = playerTexture;
        Globals["Jetpack"].b = jetpack;
        Globals["SkipKillCams"].b = skipKillCam;
        Globals["InvertMouse"].b = invertMouse;
        Globals["LastViewMode"].s = LastView;

        // Cleared before refilling so the stored list matches the player's list exactly instead of
        // accumulating repeats.
        Globals["ObtainedWeapons"].l.Clear();

        foreach (string lEntry in player.obtainedWeapons)
        {
            Globals["ObtainedWeapons"].l.Add(new DicEntry(lEntry));
        }
    }
}
