/*
 * Drives the in-game HUD: it starts the level music and, after a one-second wait, reveals the
 * ammo, crosshair, health, score, jetpack and pickup widgets. Every frame it copies the player's
 * health and score from GameData into the bar and the label. Other code calls PickUp to show a
 * coloured notice with sounds, the KillStreak methods to show and animate the combo counter, and
 * Message to pause on a popup. Both the reveal and Message go through InterfaceActive.
 * InterfaceActive only ever hides the minimap; turning the map on is left to Minimap's own start
 * sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InterfacePanel : MonoBehaviour
{
    public InterfaceScript interfaceScript;

    /// <summary>
    /// Written only by InterfaceActive, so it stays false until the start sequence has waited its
    /// second.
    /// </summary>
    public bool interfaceActive = false;

    public GameObject ammo;
    public UILabel ammoValue;
    public UILabel weaponValue;

    public GameObject crosshair;

    public GameObject health;
    public GameObject jetpack;
    public UIFilledSprite healthBar;

    public GameObject killStreak;

    public GameObject score;
    public UILabel scoreValue;

    public GameObject message;

    public Minimap miniMap;

    public GameObject pickUps;
    public GameObject interfacePanel;
    public GameObject pickUpPrefab;

    public Localization localization;

    /// <summary>
    /// Finds the localisation table and the score label by scene object name, replacing whatever
    /// the inspector held. Update and PickUp both depend on these lookups succeeding.
    /// </summary>
    void Awake()
    {
        localization = GameObject.Find("Localization").GetComponent<Localization>();
        scoreValue = GameObject.Find("ScoreValue").GetComponent<UILabel>();
    }

    void Start()
    {
        GenericFunctionsScript.Fade("FromWhiteToZeroInterface"); //start fade from white
        OnInterfacePanel();
    }

    public void OnInterfacePanel()
    {
        // Runs as a coroutine so that the one-second delay before the HUD appears does not block
        // the frame.
        StartCoroutine(InterfaceSequence());
    }

    void Update()
    {
        // Treats health as a 0 to 100 value, so health 75 gives a fill of 0.75, a three-quarter
        // bar.
        healthBar.fillAmount = GameData.player.health / 100f;
        scoreValue.text = GameData.player.score.ToString();
    }

    public IEnumerator InterfaceSequence()
    {
        // For Data.level 3 this builds "Level3", which is passed as both of PlayMusic's first two
        // arguments.
        string tLevel = "Level" + Data.level;

        Scripts.audioManager.PlayMusic(tLevel, tLevel, Data.Shared["Misc"].d["MusicVolume"].f, -1);

        yield return new WaitForSeconds(1f);
        InterfaceActive(true);
    }

    public void InterfaceActive(bool active) // show or hide the entire interface 
    {
        if (Data.debug) Debug.Log("InterfaceActive set to: " + active + " and Jetpack is: " + GameData.jetpack);

        interfaceActive = active;

        ammo.SetActive(active);
        
        crosshair.SetActive(active);

        health.SetActive(active);

        score.SetActive(active);

        // The jetpack gauge changes only when the player has a jetpack and the level is not 5;
        // otherwise it keeps whatever state it already had.
        if (GameData.jetpack && Data.level != 5) jetpack.SetActive(active);

        // The minimap is only hidden here and never shown, so a later InterfaceActive(true) leaves
        // it off. The kill-streak and message panels are not touched by this method.
        if (!active && (miniMap.mapSystemObject != null)) miniMap.mapSystemObject.SetActive(active);

        pickUps.SetActive(active);
    }

    /// <summary>
    /// Shorthand for notices that show no number; score 0 would only appear in the kill-streak,
    /// Wave and WaveCleared texts.
    /// </summary>
    public void PickUp(string pickUp)
    {
        PickUp(pickUp, 0); 
    }

    /// <summary>
    /// Builds one on-screen notice. The header and description come from keys built from the name,
    /// so Ammo reads PickUpAmmoHeaderText and PickUpAmmoDescriptionText. The switch then picks the
    /// colours, the sound and the announcer clip, both clips are played, and a copy of the prefab
    /// is filled in under the pickUps container.
    /// </summary>
    public void PickUp(string pickUpName, int score)
    {
        Debug.Log("PickUp called: " + pickUpName);

        bool newPickUpUI = true;
        // create a new pickup item on the UI

        string text = localization.Get("PickUp" + pickUpName + "HeaderText");          
        string description = localization.Get("PickUp" + pickUpName + "DescriptionText");
        string sound = "None";
        string announce = "None";

        // Every object tagged PickUpDynamic is destroyed before the new notice is built, so tagged
        // earlier notices are cleared instead of stacking up.
        GameObject[] existingPickUps = GameObject.FindGameObjectsWithTag("PickUpDynamic");

        foreach (GameObject existingPickUp in existingPickUps)
        {
            Destroy(existingPickUp); //clear the text item
        }
    
        // These are the defaults for names the switch does not list: white text with a fully
        // transparent stroke. Sound and announce stay "None", so nothing is played.
        Color textColor = new Color(1f, 1f, 1f, 1f);
        Color textShadowColor = new Color(1f, 1f, 1f, 0f);

        Color descriptionColor = new Color(1f, 1f, 1f, 1f);
        Color descriptionShadowColor = new Color(1f, 1f, 1f, 0f);

        // Named colours shared by the cases below; each case pairs its text colour with a
        // different stroke colour.
        Color orange = new Color(0.99215686274509803921568627450980f, 0.32156862745098039215686274509804f, 0.08235294117647058823529411764706f, 1f);
        Color green = new Color(0f, 0.77254901960784313725490196078431f, 0.33333333333333333333333333333333f, 1f);
        Color aqua = new Color(0f, 0.70588235294117647058823529411765f, 0.66666666666666666666666666666667f, 1f);
        Color yellow = new Color(1f, 0.82352941176470588235294117647059f, 0.32941176470588235294117647058824f, 1f);
        Color red = new Color(0.73725490196078431372549019607843f, 0.10980392156862745098039215686275f, 0.10980392156862745098039215686275f, 1f);
        Color pink = new Color(1f, 0.33333333333333333333333333333333f, 0.83529411764705882352941176470588f, 1f);
        Color purple = new Color(0.69411764705882352941176470588235f, 0.13725490196078431372549019607843f, 0.67450980392156862745098039215686f, 1f);

        switch (pickUpName)
        {
            case "Health":
                textColor = red;
                textShadowColor = Color.black;              
                sound = "Misc/itemMedpack";
                announce = "Misc/PickupHealth";
                break;

            case "Ammo":
                textColor = green;
                textShadowColor = Color.black;
                announce = "Misc/PickUpAmmo";                             
                sound = "Misc/itemReload";
                break;

            case "Grenades":
                textColor = green;
                textShadowColor = yellow;
                sound = "Misc/PickUpGrenades";
                announce = "Misc/PickupGrenade";
                break;

            case "HiddenPackage":
                // With 4 packages obtained, this reads as the localised description, then " 4 / 12
                // ", then PresentsText.
                description = localization.Get("PickUpHiddenPackageDescriptionText") + " " + GameData.obtainedHiddenPackages.Count + " / 12 " + localization.Get("PresentsText");
                textColor = yellow;
                textShadowColor = purple;
                
                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                announce = "Misc/PickupHiddenPackage";
                sound = "Misc/PickUpHiddenPackageRing";
                break;

            case "CupCake":

                textColor = pink;
                textShadowColor = purple;

                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                // Integer Random.Range excludes its upper bound, so this picks CupcakeCollection01
                // to CupcakeCollection09. The line is spoken through CupCakeScript, and announce
                // stays "None".
                string cupcake = "Cupcake/CupcakeCollection0" + Random.Range(1, 10).ToString();
                sound = "Misc/PickUpCupcake";
                CupCakeScript.Talk(cupcake,true); //SPEAK IMMEDIATELY
                break; 

            // Kill-streak bonuses show the awarded points as the description, so score 200 gives
            // "+200".
            case "DoubleKill":
                description = "+" + score;
                textColor = yellow;
                textShadowColor = orange;

                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                sound = "Misc/PickupDoubleKill";
                announce = "Misc/PickUpBonus";
                break;

            case "TripleKill":
                description = "+" + score;
                textColor = orange;
                textShadowColor = red;

                descriptionColor = Color.white;
                descriptionShadowColor = Color.black; 

                sound = "Misc/PickupTripleKill";
                announce = "Misc/PickUpBonus";
                break;
            
            case "MultiKill":
                description = "+" + score;
                textColor = red;
                textShadowColor = pink;

                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                sound = "Misc/PickupMultiKill";
                announce = "Misc/PickUpBonus";
                break;

            case "UltraKill":
                description = "+" + score;
                textColor = pink;
                textShadowColor = purple;

                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                sound = "Misc/PickupUltraKill";
                announce = "Misc/PickUpBonus";
                break;

            case "GodLikeKill":
                description = "+" + score;
                textColor = purple;
                textShadowColor = Color.black;

                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                sound = "Misc/PickupGodLikeKill";
                announce = "Misc/PickUpBonus";
                break;

            case "Wave":
                // Appends the wave number to the header, so score 3 gives the localised wave
                // header followed by " 3".
                text = text + " " + score;
                textColor = Color.white;
                textShadowColor = Color.black;       
                
                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                announce = "Misc/PickupWave";
                sound = "Misc/PickUpWaveRing";
                break;

            case "WaveCleared":
                // Assembles the header from two localisation keys placed around the wave number,
                // instead of using the key built from the name.
                text = localization.Get("PickUpWaveHeaderText") + " " + score + " " + localization.Get("PickUpWaveClearedHeaderText");
                textColor = Color.white;
                textShadowColor = Color.black;

                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                sound = "Misc/PickUpWaveCleared";

                // Gives 1, 2 or 3, and the padding makes two digits, so the clip is
                // Misc/Announcer01, 02 or 03.
                int announcerNumber = Random.Range(1,4);

                announce = "Misc/Announcer" + ((announcerNumber <= 9) ? "0" : string.Empty) + announcerNumber;

                break;

            case "Headshot":
                textColor = Color.black;
                textShadowColor = red;

                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                sound = "Misc/PickupHeadshot";
                announce = "Misc/PickUpBonusHeadshot";
                break;

            // Weapon pickups have no announce clip and keep the default white description with an
            // invisible stroke.
            case "SniperRifle":
                textColor = aqua;
                textShadowColor = Color.black;
                sound = "Misc/itemReload";
                break;

            case "BFG":
                textColor = aqua;
                textShadowColor = Color.white;
                sound = "Misc/itemReload";
                break;

            case "Checkpoint":

                textColor = Color.white;
                textShadowColor = Color.black;

                descriptionColor = Color.white;
                descriptionShadowColor = Color.black;

                announce = "Misc/PickUpCheckpointRing";
                sound = "Misc/PickupCheckpoint";
                break;
        }

        // Replaces the checkpoint description with one for each difficulty; a difficulty not
        // listed here keeps the generic PickUpCheckpointDescriptionText.
        if (pickUpName == "Checkpoint")
        {
            switch (GameData.difficulty)
            { 
                case "Easy":
                    description = localization.Get("PickUpCheckpointEasyDescriptionText");
                    break;
                case "Average":
                    description = localization.Get("PickUpCheckpointAverageDescriptionText");
                    break;
                case "Difficult":
                    description = localization.Get("PickUpCheckpointDifficultDescriptionText");
                    break;
                case "Heroic":
                    description = localization.Get("PickUpCheckpointHeroicDescriptionText");
                    break;       
            }      
        }

        // Both clips play even when the pickups container is inactive and no notice gets drawn.
        if (sound != "None")  Scripts.audioManager.PlaySFX(sound);
        if (announce != "None") Scripts.audioManager.PlaySFX(announce);

        // The notice is built only while the pickups container is active, so it appears after
        // InterfaceActive(true) but not while a Message has the HUD hidden.
        if ((newPickUpUI) && (pickUps.gameObject.activeSelf)) 
        {
            GameObject newPickUp = (GameObject)Instantiate(pickUpPrefab, transform.position, transform.rotation);
            // Parenting the notice under pickUps makes it hide and show together with the
            // container.
            newPickUp.transform.parent = pickUps.transform;
            newPickUp.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);

            // Contains also matches WaveCleared, so both wave notices use the larger 0.85 scale.
            if (pickUpName.Contains("Wave"))
            {
                newPickUp.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f); 
            }

            UILabel pickUpTitle = newPickUp.transform.Find("PickUpHeader").GetComponent<UILabel>();
            UILabel pickUpTitleStroke = newPickUp.transform.Find("PickUpHeaderStroke").GetComponent<UILabel>();
            
            pickUpTitle.text = text;
            pickUpTitle.color = textColor; 
            pickUpTitle.depth = 1; //forces bottom of text stroke
            
            // Header and description each have a second label with the same text, coloured with
            // the stroke colour, that outlines the main label.
            pickUpTitleStroke.text = text;
            pickUpTitleStroke.color = textShadowColor;                             

            UILabel pickUpDescription = newPickUp.transform.Find("PickUpDescription").GetComponent<UILabel>();
            UILabel pickUpDescriptionStroke = newPickUp.transform.Find("PickUpDescriptionStroke").GetComponent<UILabel>();

            pickUpDescription.text = description;
            pickUpDescription.color = descriptionColor; 
                      
            pickUpDescriptionStroke.text = description;
            pickUpDescriptionStroke.color = descriptionShadowColor;
        }
    }

    /// <summary>
    /// Shows the combo panel and restarts both counter animations; with a combo count of 3, both
    /// labels read "3X". Calling Reset before Play makes the scale tween start from its beginning
    /// on every call.
    /// </summary>
    public void KillStreakStart()
    {
        killStreak.SetActive(true);
        killStreak.transform.Find("KillStreakCounter").gameObject.GetComponent<UILabel>().text = GameData.currentKillComboCounter + "X";
        killStreak.transform.Find("KillStreakCounterStroke").gameObject.GetComponent<UILabel>().text = GameData.currentKillComboCounter + "X";
        killStreak.transform.Find("KillStreakCounter").gameObject.GetComponent<TweenScale>().Reset();
        killStreak.transform.Find("KillStreakCounterStroke").gameObject.GetComponent<TweenScale>().Reset();
        killStreak.transform.Find("KillStreakCounter").gameObject.GetComponent<TweenScale>().Play(true);
        killStreak.transform.Find("KillStreakCounterStroke").gameObject.GetComponent<TweenScale>().Play(true);
        Scripts.audioManager.PlaySFX("Misc/KillStreakCounter");
    }

    /// <summary>
    /// Identical to KillStreakStart except that it does not activate the panel, so the change is
    /// visible only if KillStreakStart ran after the last KillStreakEnd.
    /// </summary>
    public void KillStreakUpdate()
    {
        killStreak.transform.Find("KillStreakCounter").gameObject.GetComponent<UILabel>().text = GameData.currentKillComboCounter + "X";
        killStreak.transform.Find("KillStreakCounterStroke").gameObject.GetComponent<UILabel>().text = GameData.currentKillComboCounter + "X";
        killStreak.transform.Find("KillStreakCounter").gameObject.GetComponent<TweenScale>().Reset();
        killStreak.transform.Find("KillStreakCounterStroke").gameObject.GetComponent<TweenScale>().Reset();
        killStreak.transform.Find("KillStreakCounter").gameObject.GetComponent<TweenScale>().Play(true);
        killStreak.transform.Find("KillStreakCounterStroke").gameObject.GetComponent<TweenScale>().Play(true);
        Scripts.audioManager.PlaySFX("Misc/KillStreakCounter");
    }

    public void KillStreakEnd()
    {
        killStreak.SetActive(false);
    }

    public void AwardTrophy(int medalNumber)
    {
    }

    /// <summary>
    /// Pauses play on a text popup. The level shows its popup, the music drops to the pause volume,
    /// the HUD is hidden, the cursor is unlocked, and the message panel shows the localised text
    /// for the given key.
    /// </summary>
    public void Message(string text)
    {
        Debug.Log("Message received: " + text);

        Scripts.levelScript.ShowPopUpMessage(text);

        Scripts.audioManager.SetMusicVolume(Data.Shared["Misc"].d["MusicPauseVolume"].f);

        InterfaceActive(false);
        Screen.lockCursor = false;
        message.SetActive(true);
        message.transform.Find("MessageLabel").GetComponent<UILabel>().text = localization.Get(text);
        Scripts.audioManager.PlaySFX("Misc/TextMessage");
    }

    /// <summary>
    /// Uses the same condition as InterfaceActive, so without a jetpack, or on level 5, this does
    /// nothing.
    /// </summary>
    public void ShowJetPack(bool show)
    {
        if (GameData.jetpack && Data.level != 5) jetpack.SetActive(show);
    }
}
