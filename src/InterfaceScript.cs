/*
 * Routes every interface button through one switch on the button's name. Each case swaps which
 * panel GameObject is active, writes the player's choices into the static Data and GameData
 * stores, and plays a click sound. In the menu scene the buttons lead through costume, level,
 * difficulty, story and controls. Skip flags bypass a step by calling OnButton again with the next
 * step's button name. In a level, other scripts reach this object through Scripts.interfaceScript
 * to pause, show the game over or end screens, switch the scope and kill cam overlays, and forward
 * HUD and minimap updates. currentPanel, controlsOriginPanel and confirmationOriginPanel record
 * which panel a window closes back to, so they must be set before the close buttons run.
 */
using UnityEngine;
using System.Collections;

//Interface script.

public class InterfaceScript : MonoBehaviour
{
    #region Public members

    /// <summary>
    /// Looked up again by the name "Localization" in Awake and in every Update, so a GameObject
    /// with that name and component must exist in the scene.
    /// </summary>
    public Localization localization;
    
    //General
    public GameObject interfaceRoot;
    /// <summary>
    /// Both the camera and the anchor are switched on in Awake, so they can be left inactive in the
    /// scene.
    /// </summary>
    public GameObject interfaceCamera;
    public GameObject interfaceAnchor;
    /// <summary>
    /// Hidden at menu start and when leaving the main menu. It is shown again whenever a path
    /// returns to menuPanel.
    /// </summary>
    public GameObject brandingPanel;
    public GameObject selectionBackgroundPanel;
    //Confirmation
    public GameObject confirmationPanel;
    //Controls
    public GameObject controlsPanel;
    /// <summary>
    /// Parent of ControlsCloseButton and ControlsNextButton. Next shows when controls are a step
    /// before starting the game. Close shows when controls are opened for help.
    /// </summary>
    public GameObject controlsButtons;    
    //Credits
    public GameObject creditsPanel;
    //Game over
    public GameObject gameOverPanel;
    /// <summary>
    /// Parent of RetryButton, MainMenuButton and QuitButton, whose visibility GameOverSequence sets
    /// from endOfGame.
    /// </summary>
    public GameObject gameOverButtons;
    //Interface
    public GameObject interfacePanel;
    /// <summary>
    /// HUD component that most level wrappers forward to. Its miniMap.mapSystemObject is hidden,
    /// shown or destroyed by several methods below.
    /// </summary>
    public InterfacePanel interfacePanelScript;
    public PausePanel pauseScript;
    /// <summary>
    /// Mirrors the last LowHealth call. Blood sets it once health is at or below 20, and Update
    /// clears it once health rises above 20.
    /// </summary>
    public bool lowHealth;
    //Menu
    public GameObject menuPanel;
    //Options
    public GameObject optionsPanel;
    //Overlay
    public GameObject overlayPanel;
    //Pause
    public GameObject pausePanel;
    //Select costume
    public GameObject selectYourCostumePanel;
    /// <summary>
    /// Preview sprites whose names the outfit swatch buttons change, for example to "Candy2Skin3".
    /// </summary>
    public UISprite candy1Sprite;
    public UISprite candy2Sprite;
    public UISprite candy3Sprite;
    /// <summary>
    /// Outfit index from 1 to 3 for each candy, set by the swatch buttons. It is copied into
    /// GameData.playerTexture only when that candy is selected.
    /// </summary>
    public int currentCandy1Outfit = 1;
    public int currentCandy2Outfit = 1;
    public int currentCandy3Outfit = 1;
    //Select difficulty
    public GameObject selectDifficultyPanel;
    //Select level
    public GameObject selectLevelPanel;
    //Story
    public GameObject storyPanel;
    //The End
    public GameObject theEndPanel;
    //Misc
    public static bool pauseMenuHowTo;
    public static bool unlockedItem;
    //Options buttons
    public UISprite invertMouseToggleButtonSprite;
    /// <summary>
    /// Like the invert mouse sprite, this one is redrawn every frame from GameData, so it never
    /// needs updating when the setting changes.
    /// </summary>
    public UISprite killCamToggleButtonSprite;
    //Minimap
    public Minimap minimap;
   
    /// <summary>
    /// Reset to false by PauseButton at the same moment pauseMenuHowTo is set true.
    /// </summary>
    public static bool howToPlayPause = false;
    /// <summary>
    /// When true, StoryNextButton fades straight into the game instead of showing controls with a
    /// Next button.
    /// </summary>
    public bool skipControls = true;
    /// <summary>
    /// Set only by the level 6 button, which then makes SelectLevel choose Easy automatically.
    /// </summary>
    public bool skipDifficulty;
    /// <summary>
    /// Every level button sets this, so the story panel is passed over after difficulty selection.
    /// </summary>
    public bool skipStory;
    /// <summary>
    /// Cleared in Start and set by EndCutScene. The game over screen then offers only the main menu
    /// button instead of retry and quit.
    /// </summary>
    public bool endOfGame;
    /// <summary>
    /// Reactivated by ControlsCloseButton. It is also compared with menuPanel to decide whether to
    /// show branding, and with controlsPanel to stop HowToPlay reopening controls during the start
    /// chain.
    /// </summary>
    private GameObject controlsOriginPanel = null;   //What panel is controls accessed from?
    /// <summary>
    /// Either the pause or the game over panel. QuitButton hides it behind the confirmation dialog
    /// and NoButton brings it back.
    /// </summary>
    private GameObject confirmationOriginPanel = null;   //What panel is confirmation accessed from?
    /// <summary>
    /// BackButton and TweenDone find this panel's children by the names "&lt;panel name&gt;Content"
    /// and "&lt;panel name&gt;Window", so every panel assigned here needs children named that way.
    /// </summary>
    public GameObject currentPanel;    
    #endregion

    #region Private members

    /// <summary>
    /// Toggle states for the three debug cheats, flipped by the key handlers in Update.
    /// </summary>
    private bool interfaceInvisibleCheat;
    private bool candyInvisibleCheat;
    private bool invisibleWallCheat;

    /// <summary>
    /// Set by EndCutScene so that any later EnterCutScene keeps the end credits music at full
    /// volume instead of dropping to the pause volume.
    /// </summary>
    private bool pFinalCutSceneFullVolume = false;
    #endregion

    #region Initialization

    /// <summary>
    /// Registration happens in Awake so that Scripts.interfaceScript is already set when other
    /// scripts' Start methods run.
    /// </summary>
    private void Awake()
    {        
        interfaceCamera.gameObject.SetActive(true);
        interfaceAnchor.gameObject.SetActive(true);
        localization = GameObject.Find("Localization").GetComponent< Localization >();
        
        Scripts.interfaceScript = this;
    }

    #endregion

    #region Frame update

    /// <summary>
    /// Data.scene picks the starting panel: the main menu in "Menu", and the HUD otherwise.
    /// </summary>
    void Start()
    {
        if (Data.scene == "Menu")
        {
            brandingPanel.SetActive(false);  //The branding texture panel is disabled until the main menu had played his intro.
            selectionBackgroundPanel.SetActive(true);

            currentPanel = menuPanel;
            menuPanel.SetActive(true);

            GenericFunctionsScript.Fade("FromBlackToMenu");  //Main menu uses a custom fade direction to transition from the book opening to the main menu.
        }
        else
        {
            currentPanel = interfacePanel;
            interfacePanel.SetActive(true);
            brandingPanel.SetActive(false);
        }

        // Both scenes default to menuPanel, so closing controls before any other panel sets the
        // origin returns to the main menu.
        controlsOriginPanel = menuPanel;
        
        endOfGame = false;
    }


    // Update is called once per frame
    void Update()
    {
        // Repeats the Awake lookup each frame, so the field follows whichever object currently
        // carries the name.
        localization = GameObject.Find("Localization").GetComponent< Localization >();

        //Low health.
        if (GameData.player.health > 20.0f && lowHealth == true)
        {
            // Only clears the warning here; turning it on happens in Blood when damage is taken.
            LowHealth(false);
        }

        //Checkboxes for invert mouse.
        if (GameData.invertMouse == true)
        {
            // Checkbox sprites are redrawn from GameData every frame, so they stay correct after a
            // toggle button or a settings load.
            invertMouseToggleButtonSprite.spriteName = "BtnCheck";
        }
        else
        {
            invertMouseToggleButtonSprite.spriteName = "BtnEmpty";
        }

        //Checkboxes for skip kill cam.
        if (GameData.skipKillCam == true)
        {
            killCamToggleButtonSprite.spriteName = "BtnCheck";
        }
        else
        {
            killCamToggleButtonSprite.spriteName = "BtnEmpty";
        }

        //debug cheat.
        if (Data.cheats == true && Data.scene == "Level")
        {            
            //Interface Invisible cheat.
            if (Input.GetKeyUp("o"))
            {
                InterfaceInvisibleCheat();                
            }
            
            //Candy Invisible cheat.
            if (Input.GetKeyUp("c"))
            {
                CandyInvisibleCheat();               
            }

            //Invisible wall cheat.
            if (Input.GetKeyUp("v"))
            {
                InvisibleWallCheat();
                
            }

            if (interfaceInvisibleCheat == true)
            {
                // Repeated every frame because unPauseGame and Scope switch the minimap back on.
                interfacePanelScript.miniMap.mapSystemObject.SetActive(false);
            }
            
        }
        
    }

    #endregion

    #region Button functionality

    public void OnRollover()
    {
        Scripts.audioManager.PlaySFX("Misc/Rollover");
    }
        
    /// <summary>
    /// Uses the GameObject's name, so each button object must be named exactly like one of the case
    /// labels below.
    /// </summary>
    public void OnButton(GameObject go)
    {
        OnButton(go.name);
    }
        
    /// <summary>
    /// Unknown names reach the default case and only log a warning, so a renamed button silently
    /// stops working.
    /// </summary>
    public void OnButton(string aButtonName)
    {
        Debug.Log("Interface OnButton received: " + aButtonName);
        
        switch (aButtonName)
        {
            //MENU
            case "StartGameButton":
                // Options stay visible from costume selection onward, so How to play can be
                // reached during the start chain.
                menuPanel.SetActive(false);
                brandingPanel.SetActive(false);
                
                currentPanel = selectYourCostumePanel;
                selectYourCostumePanel.SetActive(true);
                optionsPanel.SetActive(true);
                controlsOriginPanel = selectYourCostumePanel;
                
                Scripts.audioManager.PlaySFX("Misc/StartGame");
                
                break;
            case "CreditsButton":
                menuPanel.SetActive(false);
                brandingPanel.SetActive(false);
                
                currentPanel = creditsPanel;
                creditsPanel.SetActive(true);
                controlsOriginPanel = creditsPanel;
                
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                
                break;
            case "BackButton":
                // Collapses the current window: hides its Content child, then resets and
                // re-enables its TweenScale so the window animation replays from the start next
                // time.
                currentPanel.transform.Find(currentPanel.name + "Content").gameObject.SetActive(false);
                currentPanel.transform.Find(currentPanel.name + "Window").gameObject.GetComponent<TweenScale>().Reset();
                currentPanel.transform.Find(currentPanel.name + "Window").gameObject.GetComponent<TweenScale>().enabled = true;
                
                // Only the credits panel is switched off explicitly, because BackButton leads from
                // credits to the main menu.
                creditsPanel.SetActive(false);
                GenericFunctionsScript.Fade("FromBlackToZero");
                menuPanel.SetActive(true);
                brandingPanel.SetActive(true);
                
                controlsOriginPanel = menuPanel;
                
                Scripts.audioManager.PlaySFX("Misc/shellBeep2");
                
                break;
            
            //SELECT YOUR COSTUME
            case "SelectCandy1Button":
                // Stores the model name and the outfit index chosen earlier for this candy. The
                // same three steps follow for each candy.
                GameData.playerModel = "CandyCosplay";
                GameData.playerTexture = currentCandy1Outfit;
                
                selectYourCostumePanel.SetActive(false);
                
                currentPanel = selectLevelPanel;
                selectLevelPanel.SetActive(true);
                controlsOriginPanel = selectLevelPanel;
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                Scripts.audioManager.PlaySFX("Misc/Outfit");
                
                break;
            case "SelectCandy2Button":
                GameData.playerModel = "CandyAgent";
                GameData.playerTexture = currentCandy2Outfit;
                
                selectYourCostumePanel.SetActive(false);
                
                currentPanel = selectLevelPanel;
                selectLevelPanel.SetActive(true);
                controlsOriginPanel = selectLevelPanel;
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                Scripts.audioManager.PlaySFX("Misc/Outfit");
                
                break;
            case "SelectCandy3Button":
                GameData.playerModel = "CandyExterminator";
                GameData.playerTexture = currentCandy3Outfit;
                
                selectYourCostumePanel.SetActive(false);
                
                currentPanel = selectLevelPanel;
                selectLevelPanel.SetActive(true);
                controlsOriginPanel = selectLevelPanel;
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                Scripts.audioManager.PlaySFX("Misc/Outfit");
                
                break;
            
            //Candy 1 swatches
            case "SelectCandy1Outfit1Button":
                // Each swatch sets the candy's outfit index and matching preview sprite, for
                // example Outfit2 on candy 1 gives 2 and "Candy1Skin2".
                currentCandy1Outfit = 1;
                candy1Sprite.spriteName = "Candy1Skin1";
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
            case "SelectCandy1Outfit2Button":
                currentCandy1Outfit = 2;
                candy1Sprite.spriteName = "Candy1Skin2";
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
            case "SelectCandy1Outfit3Button":
                currentCandy1Outfit = 3;
                candy1Sprite.spriteName = "Candy1Skin3";
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
            
            //Candy 2 swatches
            case "SelectCandy2Outfit1Button":
                currentCandy2Outfit = 1;
                candy2Sprite.spriteName = "Candy2Skin1";
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
            case "SelectCandy2Outfit2Button":
                currentCandy2Outfit = 2;
                candy2Sprite.spriteName = "Candy2Skin2";
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
            case "SelectCandy2Outfit3Button":
                currentCandy2Outfit = 3;
                candy2Sprite.spriteName = "Candy2Skin3";
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
                
            //Candy 3 swatches
            case "SelectCandy3Outfit1Button":
                currentCandy3Outfit = 1;
                candy3Sprite.spriteName = "Candy3Skin1";
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
            case "SelectCandy3Outfit2Button":
                currentCandy3Outfit = 2;
                candy3Sprite.spriteName = "Candy3Skin2";
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
            case "SelectCandy3Outfit3Button":
                currentCandy3Outfit = 3;
                candy3Sprite.spriteName = "Candy3Skin3";
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
                
            //SELECT LEVEL
            case "SelectLevel1Button":
                // Each level button stores its number in Data.level, marks the story as skipped
                // and moves on through SelectLevel.
                Data.level = 1;
                skipStory = true;
                SelectLevel();
                
                break;
            case "SelectLevel2Button":
                Data.level = 2;
                skipStory = true;
                SelectLevel();
                
                break;
            case "SelectLevel3Button":
                Data.level = 3;
                skipStory = true;
                SelectLevel();
                
                break;
            case "SelectLevel4Button":
                Data.level = 4;
                skipStory = true;
                SelectLevel();
                
                break;
            case "SelectLevel5Button":
                Data.level = 5;
                skipStory = true;
                SelectLevel();
                
                break;
            case "SelectLevel6Button":
                Data.level = 6;
                skipStory = true;
                // Level 6 chains straight to the game: SelectLevel presses DifficultyEasyButton,
                // SelectDifficulty presses StoryNextButton, and with skipControls set that fades
                // into the game.
                skipDifficulty = true;
                skipControls = true;
                optionsPanel.SetActive(false);
                SelectLevel();
                
                break;
            
            //DIFFICULTY
            case "DifficultyEasyButton":
                GameData.difficulty = "Easy";
                SelectDifficulty();                
                break;
            case "DifficultyAverageButton":
                GameData.difficulty = "Average";
                SelectDifficulty();                
                break;
            case "DifficultyHardButton":
                // The Hard button stores the string "Difficult", not "Hard".
                GameData.difficulty = "Difficult";
                SelectDifficulty();                
                break;
            case "DifficultyHeroicButton":
                GameData.difficulty = "Heroic";
                SelectDifficulty();               
                break;
            
            //STORY
            case "StoryNextButton":
                storyPanel.SetActive(false);
                
                Debug.Log("SkipControls is: " + skipControls);
                
                // Controls appear here as a step before play, so Next is shown and Close hidden,
                // the reverse of the help view.
                if (skipControls == false)
                {
                    currentPanel = controlsPanel;
                    
                    controlsPanel.SetActive(true);
                    controlsOriginPanel = controlsPanel;
                    controlsButtons.transform.FindChild("ControlsCloseButton").gameObject.SetActive(false);
                    controlsButtons.transform.FindChild("ControlsNextButton").gameObject.SetActive(true);
                    Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
                }
                else
                {
                    // Starting the game is left to the fade named here. This method only starts
                    // the fade and the music fade out.
                    GenericFunctionsScript.Fade("FromZeroToBlackStartGame");
                    MusicFadeOut();
                }
                
                break;
            
            //CONTROLS
            case "ControlsNextButton":
                // Hides controls and options as the start fade begins, and resets the controls
                // origin to the menu.
                GenericFunctionsScript.Fade("FromZeroToBlackStartGame");
                MusicFadeOut();
                optionsPanel.SetActive(false);
                controlsPanel.SetActive(false);
                
                controlsOriginPanel = menuPanel;
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
                
                break;
            case "ControlsCloseButton":
                controlsPanel.transform.Find("ControlsPanelContent").gameObject.SetActive(false);
                controlsPanel.transform.Find("ControlsPanelWindow").GetComponent< TweenScale >().Reset();
                controlsPanel.transform.Find("ControlsPanelWindow").GetComponent< TweenScale >().enabled = true;
                
                controlsPanel.SetActive(false);
                // Returns to whichever panel opened controls, as recorded in controlsOriginPanel.
                controlsOriginPanel.SetActive(true);
                
                if (controlsOriginPanel == menuPanel)
                {
                    brandingPanel.SetActive(true);
                }

                Scripts.audioManager.PlaySFX("Misc/shellBeep1");;

                break;
            
            //Toggles
            case "InvertMouseToggleButton":
                // Settings toggles are saved straight away. Update redraws the matching checkbox
                // on the next frame.
                GameData.invertMouse = !GameData.invertMouse;
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
                UserData.Save();
                break;
            case "KillCamToggleButton":
                GameData.skipKillCam = !GameData.skipKillCam;
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
                UserData.Save();
                break;
            
            //OPTIONS
            case "QuitButton":
                // The confirmation dialog's origin depends on which panel is active. Game over is
                // checked last, so it wins if both are active. If neither is, the origin stored
                // from an earlier quit is used, which is null on the first quit.
                if (pausePanel.activeSelf == true)
                {
                    confirmationOriginPanel = pausePanel;
                }
                
                if (gameOverPanel.activeSelf == true)
                {
                    confirmationOriginPanel = gameOverPanel;
                }

                confirmationOriginPanel.SetActive(false);
                optionsPanel.SetActive(false);
                confirmationPanel.SetActive(true);
                Scripts.audioManager.PlaySFX("Misc/shellBeep2");;
                break;           
            
            //PAUSE MENU
            case "ResumeButton":
                pausePanel.SetActive(false);
                //How to play isn't shown before a game, so it's disabled on unpause.
                optionsPanel.SetActive(false);
                // Unpausing goes through the level script, and the cursor is locked again in both
                // GameData and Screen.
                Scripts.levelScript.UnPauseGame();
                GameData.LockCursor = true;
                Screen.lockCursor = true;                
                Scripts.audioManager.PlaySFX("Misc/shellBeep2");;
                break;
            
            //GAME OVER
            case "SubmitScoreButton":
                // Submits the current score with the fixed numeric ID that the log line below
                // repeats.
                LanriVikHighScores.Submit(GameData.player.score, 5517);
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                Debug.Log("Submitted score: " +  GameData.player.score.ToString() + " for ID: " + "5517");               
                break; 
            case "RetryButton":
                // Only plays the fade and a click; nothing in this case resets the level itself.
                GenericFunctionsScript.Fade("FromZeroToWhiteRetry");
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                break;
            case "MainMenuButton":
                // Clears every level panel before the quit fade begins.
                gameOverPanel.SetActive(false);
                optionsPanel.SetActive(false);
                interfacePanel.SetActive(false);
                GenericFunctionsScript.Fade("FromZeroToBlackQuit");
                Scripts.audioManager.PlaySFX("Misc/shellBeep2");
                break;
            
            //MESSAGE
            case "MessageCloseButton":
                // Closes the pop-up message, restores the HUD, resumes the level and returns music
                // to the normal volume from the shared "Misc" settings.
                interfacePanel.GetComponent< InterfacePanel >().message.SetActive(false);
                interfacePanel.GetComponent< InterfacePanel >().InterfaceActive(true);
                Scripts.levelScript.ResumeFromPopUpMessage();
                Scripts.audioManager.PlaySFX("Misc/shellBeep2");
                Scripts.audioManager.SetMusicVolume(Data.Shared["Misc"].d["MusicVolume"].f);
                break;
            
            //CONFIRMATION
            case "ContinueButton":
                // Clears the retried flag before handing over to the level script's RetryGame.
                Data.retried = false;
                Scripts.levelScript.RetryGame();
                break;
            
            //CREDITS
            case "ToStartButton":
                //If in menu.
                if (Data.scene == "Menu")
                {
                    //Close credits.
                    creditsPanel.transform.Find("CreditsPanelContent").gameObject.SetActive(false);
                    // Each menu step window is closed with the same reset so that its opening
                    // tween plays again from the start. Outside the menu only the click sound
                    // plays.
                    creditsPanel.transform.Find("CreditsPanelWindow").GetComponent< TweenScale >().Reset();
                    creditsPanel.transform.Find("CreditsPanelWindow").GetComponent< TweenScale >().enabled = true;
                    creditsPanel.SetActive(false);
                    
                    //Close select your costume.
                    selectYourCostumePanel.transform.Find("SelectYourCostumePanelContent").gameObject.SetActive(false);
                    selectYourCostumePanel.transform.Find("SelectYourCostumePanelWindow").GetComponent< TweenScale >().Reset();
                    selectYourCostumePanel.transform.Find("SelectYourCostumePanelWindow").GetComponent< TweenScale>().enabled = true;
                    selectYourCostumePanel.SetActive(false);
                    
                    //Close select level.
                    selectLevelPanel.transform.Find("SelectLevelPanelContent").gameObject.SetActive(false);
                    selectLevelPanel.transform.Find("SelectLevelPanelWindow").GetComponent< TweenScale >().Reset();
                    selectLevelPanel.transform.Find("SelectLevelPanelWindow").GetComponent< TweenScale >().enabled = true;
                    selectLevelPanel.SetActive(false);
                    
                    //Close story.
                    storyPanel.SetActive(false);
                    
                    //Close select difficulty.
                    selectDifficultyPanel.transform.Find("SelectDifficultyPanelContent").gameObject.SetActive(false);
                    selectDifficultyPanel.transform.Find("SelectDifficultyPanelWindow").GetComponent< TweenScale >().Reset();
                    selectDifficultyPanel.transform.Find("SelectDifficultyPanelWindow").GetComponent< TweenScale >().enabled = true;
                    selectDifficultyPanel.SetActive(false);
                    
                    //Close Controls.
                    controlsPanel.transform.Find("ControlsPanelContent").gameObject.SetActive(false);
                    controlsPanel.transform.Find("ControlsPanelWindow").GetComponent< TweenScale >().Reset();
                    controlsPanel.transform.Find("ControlsPanelWindow").GetComponent< TweenScale >().enabled = true;
                    controlsPanel.SetActive(false);

                    // Returns to the main menu with a fade and resets the controls origin to it.
                    GenericFunctionsScript.Fade("FromBlackToZero");
                    currentPanel = menuPanel;
                    menuPanel.SetActive(true);
                    brandingPanel.SetActive(true);
                    
                    controlsOriginPanel = menuPanel;
                }
                
                Scripts.audioManager.PlaySFX("Misc/shellBeep2");
                break;
            
            //CONFIRM
            case "YesButton":
                //Disabled interface panels so the user can have a crappy wait without feeling like they're still in game.
                interfacePanel.SetActive(false);
                // Hides the confirmation and the minimap before the quit fade, so nothing playable
                // remains on screen.
                confirmationPanel.SetActive(false);
                //Hide minimap.
                minimap.gameObject.SetActive(false);
                GenericFunctionsScript.Fade("FromZeroToBlackQuit");
                Scripts.audioManager.PlaySFX("Misc/shellBeep2");
                break;
            case "NoButton":
                confirmationPanel.SetActive(false);
                // Restores the pause or game over panel that QuitButton hid.
                confirmationOriginPanel.SetActive(true);
                optionsPanel.SetActive(true);
                Scripts.audioManager.PlaySFX("Misc/shellBeep2");
                break;

            //Toggle music.
            case "MusicToggleButton":
                // Turning music back on also clears muteAllSound. MuteMusic receives the inverse
                // of the new flag, so music on means unmuted.
                if (Data.music == false)
                {
                    Data.muteAllSound = false;
                }
                
                Data.music = !Data.music;
                Scripts.audioManager.MuteMusic(!Data.music);
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");;                
                UserData.Save();
                break;
            case "SFXToggleButton":
                if (Data.sfx == false)
                {
                    Data.muteAllSound = false;
                }
                
                // The click is requested before the SFX flag flips and MuteSFX runs.
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
                Data.sfx = !Data.sfx;
                Scripts.audioManager.MuteSFX(!Data.sfx);                
                UserData.Save();
                break;
            case "QualityToggleButton":
                Data.highDetails = !Data.highDetails;
                // Flips the detail flag, applies it through Options.SetVisuals and saves.
                Options.SetVisuals();
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
                UserData.Save();
                break;
            
            //How to play
            case "HowToPlayButton":
                // In the menu, help opens only when controls are not already the origin, that is,
                // when controls were not reached as a step in the start chain. It then hides every
                // step panel and shows Close instead of Next.
                if (Data.scene == "Menu" && controlsOriginPanel != controlsPanel)
                {
                    creditsPanel.SetActive(false);
                    selectYourCostumePanel.SetActive(false);
                    selectLevelPanel.SetActive(false);
                    storyPanel.SetActive(false);
                    selectDifficultyPanel.SetActive(false);

                    menuPanel.SetActive(false);
                    brandingPanel.SetActive(false);

                    currentPanel = controlsPanel;
                    controlsPanel.SetActive(true);
                                    
                    controlsButtons.transform.FindChild("ControlsCloseButton").gameObject.SetActive(true);
                    controlsButtons.transform.FindChild("ControlsNextButton").gameObject.SetActive(false);
                }

                if (Data.scene == "Level")
                {
                    // In a level the pause or game over panel is recorded as the origin, so
                    // ControlsCloseButton brings back the one that was open.
                    if (pausePanel.activeSelf == true)
                    {
                        controlsOriginPanel = pausePanel;
                    }
                    
                    if (gameOverPanel.activeSelf == true)
                    {
                        controlsOriginPanel = gameOverPanel;
                    }

                    interfacePanel.SetActive(false);
                    
                    pausePanel.SetActive(false);
                    gameOverPanel.SetActive(false);
                    
                    currentPanel = controlsPanel;
                    controlsPanel.SetActive(true);
                                    
                    controlsButtons.transform.FindChild("ControlsCloseButton").gameObject.SetActive(true);
                    controlsButtons.transform.FindChild("ControlsNextButton").gameObject.SetActive(false);
                }

                Scripts.audioManager.PlaySFX("Misc/shellBeep2");                
                break;
                
            //More games
            case "MoreGamesButton":
                // These two buttons only play the click sound.
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
                break;
            //Branding
            case "BrandingButton":
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
                break;
            
            case "PauseButton":
                // Acts as a toggle: when already paused it reuses the ResumeButton case through a
                // recursive call.
                if (Data.pause == false)
                {
                    pauseMenuHowTo = true;
                    howToPlayPause = false;
                    Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                    Scripts.levelScript.PauseGame();
                }
                else
                {
                    OnButton("ResumeButton");
                }
                
                break;

            //Full screen
            case "FullScreenButton":
                Scripts.audioManager.PlaySFX("Misc/shellBeep1");
                Options.ToggleFullScreen();
                break;

            default:
                Debug.LogWarning("Button named " + aButtonName + " is not handled in InterfaceScript");
                break;
        }
    }

    //Wrappers.
    public void SelectDifficulty()
    {
        Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
        selectDifficultyPanel.SetActive(false);
        
        if (skipStory == false)
        {
            currentPanel = storyPanel;
            storyPanel.SetActive(true);
            controlsOriginPanel = storyPanel;
        }
        else
        {
            OnButton("StoryNextButton");
        }
        
    }
    
    /// <summary>
    /// Runs after a level button has set Data.level. It either shows difficulty selection or
    /// chooses Easy directly when skipDifficulty is set.
    /// </summary>
    public void SelectLevel()
    {
        selectLevelPanel.SetActive(false);
        Scripts.audioManager.PlaySFX("Misc/shellBeep1");;
               
        if (skipDifficulty == false)
        {
            currentPanel = selectDifficultyPanel;
            selectDifficultyPanel.SetActive(true);
            controlsOriginPanel = selectDifficultyPanel;
        }
        else
        {
            OnButton("DifficultyEasyButton");
        }
    }
 
    /// <summary>
    /// Unpauses, removes the existing fade instance found by the name "Fade(Clone)", then starts
    /// the white-to-clear unpause fade.
    /// </summary>
    public void UnpauseFade()
    {
        Scripts.levelScript.UnPauseGame();
        Destroy(GameObject.Find("Fade(Clone)"));
        GenericFunctionsScript.Fade("FromWhiteToZeroUnpause");
    }

    //Interface manager.  This handles all interactions between the interface and the other game components.
    //Menu.   
    public void StartGame()
    {
        // Thin forwarders to the menu and level scripts.
        Scripts.menuScript.StartGame();
    }

    //Level.
    public void StartLevel()
    {
        Scripts.levelScript.StartLevel();
    }
    
    public void ResumeGame()
    {
        Scripts.levelScript.UnPauseGame();
    }
        
    public void QuitGame()
    {
        // Tears down the level interface: hides its panels and destroys the minimap system object.
        pausePanel.SetActive(false);
        gameOverPanel.SetActive(false);
        
        Destroy(interfacePanelScript.miniMap.mapSystemObject.gameObject);
        
        interfacePanel.SetActive(false);
        
        // All menu return flags are set before the level script's QuitGame is called, which is the
        // last step.
        Data.skipToChallenges = true;
        Data.scene = "Menu";
        Data.retried = false;
        
        optionsPanel.SetActive(false);
        GameData.skipHowToPlay = false;
        
        Scripts.levelScript.QuitGame();
    }

    public void NextLevel()
    {
        // Same teardown as QuitGame, but Data.scene stays "Level" and control passes to the level
        // script's NextLevel.
        pausePanel.SetActive(false);
        gameOverPanel.SetActive(false);
        
        Destroy(interfacePanelScript.miniMap.mapSystemObject.gameObject);
        
        interfacePanel.SetActive(false);
        
        Data.skipToChallenges = true;
        Data.scene = "Level";
        Data.retried = false;
        
        optionsPanel.SetActive(false);
        GameData.skipHowToPlay = false;
        
        Scripts.levelScript.NextLevel();
    }

    public void RetryGame()
    {
        // Hides rather than destroys the minimap. The null check works because Unity's == treats
        // an already destroyed object as null.
        interfacePanelScript.score.SetActive(false);
        
        if (interfacePanelScript.miniMap.mapSystemObject != null)
        {
            interfacePanelScript.miniMap.mapSystemObject.SetActive(false);
        }
        
        pausePanel.SetActive(false);
        
        // Marks a retry and skips How to play for it before asking the level script to restart.
        Data.retried = true;
        GameData.skipHowToPlay = true;
        Scripts.levelScript.RetryGame();
    }

    public void BackToMenu()
    {
        // Clears skipToChallenges, then reuses the level script's retry path.
        Data.skipToChallenges = false;
        Scripts.levelScript.RetryGame();
    }

    public void pauseGame()
    {        
        Debug.Log("Pause Game called!");
        
        // Hides the HUD and minimap, shows the pause and options panels, and drops music to the
        // pause volume.
        interfacePanelScript.miniMap.mapSystemObject.SetActive(false);        
        interfacePanel.SetActive(false);
        // This clears lowHealth; unpause restores it from the player's health.
        LowHealth(false);
        
        pausePanel.SetActive(true);
        optionsPanel.SetActive(true);

        Scripts.audioManager.PlaySFX("Misc/Pause");
        Scripts.audioManager.SetMusicVolume(Data.Shared["Misc"].d["MusicPauseVolume"].f);
    }

    public void unPauseGame()
    {
        Debug.Log("Unpause game called");
        
        // Hides every pause-time panel, including controls if How to play was opened from pause.
        pausePanel.SetActive(false);
        
        optionsPanel.SetActive(false);
        controlsPanel.SetActive(false);

        interfacePanel.SetActive(true);
        // Pause turned the overlay off through LowHealth(false). If health is still low, calling it
        // again with true restores the overlay and heartbeat that were showing before the pause.
        if (GameData.player.health <= 20.0f)
        {
            lowHealth = false;
            LowHealth(true);
        }
        
        // The HUD, minimap, cursor lock and normal music volume are restored, the reverse of
        // pauseGame.
        interfacePanelScript.InterfaceActive(true);
        interfacePanelScript.miniMap.mapSystemObject.SetActive(true);
        GameData.LockCursor = true;        
        Screen.lockCursor = true;
        Scripts.audioManager.PlaySFX("Misc/Unpause");
        Scripts.audioManager.SetMusicVolume(Data.Shared["Misc"].d["MusicVolume"].f);
    }

    public void PickUp(string aPickUpName)
    {
        interfacePanelScript.PickUp(aPickUpName);
    }

    public void PlayerDied()
    {
        // Scope(false) is called first because it switches the minimap back on. The following
        // lines then hide the minimap and HUD again for the game over screen.
        Scope(false);
        interfacePanelScript.miniMap.mapSystemObject.SetActive(false);
        interfacePanel.SetActive(false);
        minimap.gameObject.SetActive(false);
        LowHealth(false);

        StartCoroutine(GameOverSequence());
    }

    private IEnumerator GameOverSequence()
    {
        Debug.Log("Game over sequence started");
        
        Scripts.audioManager.StopAllMusic();
        // Game over music starts straight away; the menu appears after the delay below.
        Scripts.audioManager.PlayMusic("Shared", "GameOver", Data.Shared["Misc"].d["MusicVolume"].f, -1);
        
        // WaitForSeconds counts scaled game time, so this two second delay stalls while
        // Time.timeScale is zero.
        yield return new WaitForSeconds(2.0f);

        GameData.LockCursor = false;
        Screen.lockCursor = false;

        optionsPanel.SetActive(true);
        
        gameOverPanel.SetActive(true);
        gameOverPanel.transform.Find("GameOverScoreValue").gameObject.GetComponent< UILabel >().text = GameData.player.score.ToString();
        // With endOfGame false, Retry and Quit show and Main menu hides; with it true, only Main
        // menu shows.
        gameOverButtons.transform.Find("RetryButton").gameObject.SetActive(!endOfGame);
        gameOverButtons.transform.Find("MainMenuButton").gameObject.SetActive(endOfGame);
        gameOverButtons.transform.Find("QuitButton").gameObject.SetActive(!endOfGame);
    }

    public void TheEnd()
    {
        // Shows the end panel for 16 seconds of game time, then runs the same game over sequence
        // as a death.
        StartCoroutine(TheEndSequence());
    }
    
    private IEnumerator TheEndSequence()
    {
        Debug.Log("The End Sequence sequence started");
        Scripts.audioManager.SetMusicVolume(Data.Shared["Misc"].d["MusicVolume"].f);
        
        theEndPanel.SetActive(true);
        
        yield return new WaitForSeconds(16.0f);
        
        theEndPanel.SetActive(false);
        
        StartCoroutine(GameOverSequence());
    }
    
    public void LevelComplete()
    {
        Scope(false);
        interfacePanelScript.InterfaceActive(false);
        interfacePanel.SetActive(false);
        // The minimap system object is destroyed here, so later users must check it for null.
        Destroy(interfacePanelScript.miniMap.mapSystemObject.gameObject);

        // Level 5 fades to the quit path; every other level fades to the next level path.
        if (Data.level == 5)
        {
            GenericFunctionsScript.Fade("FromZeroToBlackQuit");
        }
        else
        {
            GenericFunctionsScript.Fade("FromZeroToBlackNextLevel");
        }    
    }

    public void Blood()
    {
        // Restarts the blood flash on every hit by resetting its TweenColor before playing it.
        overlayPanel.transform.Find("OverlayBlood").gameObject.SetActive(true);
        overlayPanel.transform.Find("OverlayBlood").GetComponent< TweenColor >().Reset();
        overlayPanel.transform.Find("OverlayBlood").GetComponent< TweenColor >().Play(true);
        
        // The lowHealth check keeps repeated hits from calling LowHealth(true) again once the
        // warning is already on.
        if (GameData.player.health <= 20.0f && lowHealth == false)
        {
            LowHealth(true);
        }
    }

    /// <summary>
    /// true hides the ammo, crosshair, health, score, pickups and jetpack display, and shows
    /// OverlayScope; false does the reverse.
    /// </summary>
    public void Scope(bool active)
    {
        interfacePanelScript.ammo.SetActive(!active);
        interfacePanelScript.crosshair.SetActive(!active);
        interfacePanelScript.health.SetActive(!active);
        interfacePanelScript.score.SetActive(!active);
       
        // Unity's bool conversion is false for a destroyed object, so this skips the minimap after
        // LevelComplete or EndCutScene has destroyed it.
        if (interfacePanelScript.miniMap.mapSystemObject)
        {
            interfacePanelScript.miniMap.mapSystemObject.SetActive(!active);
        }
        
        interfacePanelScript.pickUps.SetActive(!active);
        overlayPanel.transform.Find("OverlayScope").gameObject.SetActive(active);
        interfacePanelScript.ShowJetPack(!active);
    }
    
    public void KillCam(bool active)
    {
        // Music drops to the pause volume while the kill cam runs and returns to normal when it
        // ends.
        if (active)
        {
            Scripts.audioManager.SetMusicVolume(Data.Shared["Misc"].d["MusicPauseVolume"].f);
        }
        else
        {
            Scripts.audioManager.SetMusicVolume(Data.Shared["Misc"].d["MusicVolume"].f);
        }
        
        if (active)
        {
            Scripts.audioManager.PlaySFX("Misc/KillCam");
        }
        
        // OverlayScope and the jetpack display are set to the opposite of active.
        overlayPanel.transform.Find("OverlayScope").gameObject.SetActive(!active);
        interfacePanelScript.ShowJetPack(!active);
    }

    //Killstreak combo counter.
    public void StartKillComboCounter()
    {
        // Kill streak and wave calls all forward to InterfacePanel.
        interfacePanelScript.KillStreakStart();
    }
    
    public void UpdateKillComboCounter()
    {
        interfacePanelScript.KillStreakUpdate();
    }
    
    public void EndKillComboCounter()
    {
        interfacePanelScript.KillStreakEnd();
    }
    
    public void KillComboBonus(string aKillComboSize, int aScore)
    {
        interfacePanelScript.PickUp(aKillComboSize, aScore);
    }

    public void NewWave()
    {
        // The wave number goes in as the second PickUp argument, the same slot KillComboBonus uses
        // for the score.
        interfacePanelScript.PickUp("Wave", GameData.currentWave);
    }

    public void CompletedWave()
    {
        interfacePanelScript.PickUp("WaveCleared", GameData.currentWave);
    }

    public void Message(string text)
    {
        interfacePanelScript.Message(text);
    }

    public void LowHealth(bool active)
    {
        // The flag is updated before the overlay checks, so it matches the last request even when
        // nothing visible changes.
        lowHealth = active;
        
        if (active == true)
        {
            // The heartbeat loop and overlay start only when the overlay is not already active, so
            // repeated calls do not stack heartbeat sounds.
            if (overlayPanel.transform.Find("OverlayLowHealth").gameObject.activeSelf == false)
            {
                Scripts.audioManager.PlaySFX("Misc/Heart", 1.0f, -1);
                overlayPanel.transform.Find("OverlayLowHealth").gameObject.SetActive(true);
                overlayPanel.transform.Find("OverlayLowHealth").GetComponent< TweenColor >().Reset();
                overlayPanel.transform.Find("OverlayLowHealth").GetComponent< TweenColor >().Play(true);
            }
        }
        else
        {
            // Turning the warning off stops the sound requested under the name "Heart" and hides
            // the overlay.
            Scripts.audioManager.StopSound("Heart");
            overlayPanel.transform.Find("OverlayLowHealth").gameObject.SetActive(false);
        }
    }

    public void CreateMapIcon(GameObject mapIconObject)
    {
        // Minimap icon and camera calls pass straight through to the Minimap component.
        minimap.CreateMapIcon(mapIconObject);
    }

    public void DestroyMapIcon(GameObject mapIconObject)
    {
        minimap.DestroyMapIcon(mapIconObject);
    }

    public void SetMinimapCamera(Camera minimapCamera)
    {
        minimap.SetMinimapCamera(minimapCamera);
    }

    public void EnterCutScene()
    {
          
        // Cutscenes lower music to the pause volume, unless EndCutScene has set the flag for
        // full-volume final music.
        if (pFinalCutSceneFullVolume == false)
        {
            Scripts.audioManager.SetMusicVolume(Data.Shared["Misc"].d["MusicPauseVolume"].f);
        }
        
        interfacePanelScript.InterfaceActive(false);
    }
    
    public void ExitCutScene()
    {
        Debug.Log("Exit cutscene called!");
        Scripts.audioManager.SetMusicVolume(Data.Shared["Misc"].d["MusicVolume"].f);
        interfacePanelScript.InterfaceActive(true);
    }

    public void TweenDone()
    {
        // Shows the current panel's Content child. BackButton and the close cases hide it again
        // and replay the window tween, so this and those cases work as a pair.
        currentPanel.transform.Find(currentPanel.name + "Content").gameObject.SetActive(true);
    }

    public void EndCutScene()
    {
        Debug.Log("EndCutScene received");
        
        // Marks the end of the game first, so the later game over screen offers only the main
        // menu.
        endOfGame = true;
        interfacePanelScript.InterfaceActive(false);
        interfacePanel.SetActive(false);
        
        Destroy(interfacePanelScript.miniMap.mapSystemObject.gameObject);
        Scripts.audioManager.StopAllMusic();
        
        // After the HUD and minimap are torn down, the outro camera cutscene runs over the end
        // credits music.
        Scripts.levelScript.EnterCutScene("CamOutro1");
        GenericFunctionsScript.Fade("FromBlackToZero");
        
        Scripts.audioManager.PlayMusic("Level5", "EndCredits", Data.Shared["Misc"].d["MusicVolume"].f, -1);
        pFinalCutSceneFullVolume = true;
        
        Scripts.audioManager.PlaySFX("Misc/Fireworks");
    }

    public void MusicFadeOut()
    {
        StartCoroutine(MusicFadeOutSequence());
    }
    
    private IEnumerator MusicFadeOutSequence()
    {
        // Fades music over 99 steps of 0.05 seconds, about 4.95 seconds. It stops at 1 percent,
        // for example 0.008 when MusicVolume is 0.8, and never reaches zero.
        Debug.Log("Music fade out started for: " + Scripts.audioManager.GetSound("Menu"));
        float musicVolume = Data.Shared["Misc"].d["MusicVolume"].f;
        int i = 99;
        
        while (i > 0)
        {
            // Each step scales the starting volume, so the fade is even: starting at 1.0 it
            // goes 0.99, then 0.98, then 0.97, down to 0.01 at the last step.
            musicVolume = Data.Shared["Misc"].d["MusicVolume"].f * i * 0.01f;

            Scripts.audioManager.SetMusicVolume(musicVolume);
            
            yield return new WaitForSeconds(0.05f);          
            i--;
        }

    }

    #endregion

    #region Cheat methods.

    public void InterfaceInvisibleCheat()
    {
        // Hiding the whole interface panel hides the HUD; Update also keeps the minimap hidden
        // while the cheat is on.
        interfaceInvisibleCheat = !interfaceInvisibleCheat;
        interfacePanel.SetActive(!interfaceInvisibleCheat);
        Scripts.audioManager.PlaySFX("Misc/Pause");
        
        Debug.Log("InterfaceInvisibleCheat: " + interfaceInvisibleCheat);
    }

    public void CandyInvisibleCheat()
    {
        candyInvisibleCheat = !candyInvisibleCheat;
        // Needs a GameObject named "Player_Prefab" with children named after GameData.playerModel,
        // "PlayerRoot" and "CandyArms_Prefab".
        GameObject player = GameObject.Find("Player_Prefab");                     
        GameObject candyModel = GenericFunctionsScript.FindChild(player, GameData.playerModel);
        GameObject playerRoot = GenericFunctionsScript.FindChild(player, "PlayerRoot");
        GameObject candyArms = GenericFunctionsScript.FindChild(player, "CandyArms_Prefab");
        
        Debug.Log("CandyInvisibleCheat set to: " + candyInvisibleCheat);
        
        candyModel.SetActive(!candyInvisibleCheat);
        playerRoot.SetActive(!candyInvisibleCheat);
        candyArms.SetActive(!candyInvisibleCheat);
    }

    public void InvisibleWallCheat()
    {
        invisibleWallCheat = !invisibleWallCheat;
        // Builds object names from the level number: level 3 gives "Level3" and its child
        // "Level3InvisibleWall".
        GameObject levelObject = GameObject.Find("Level" + Data.level.ToString());
        GameObject invisibleWallObject = GenericFunctionsScript.FindChild(levelObject, levelObject.name + "InvisibleWall");
        Debug.Log("InvisibleWallCheat set to: " + invisibleWallCheat);
        invisibleWallObject.SetActive(!invisibleWallCheat);
    }
    #endregion
}
