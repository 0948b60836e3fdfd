/*
 * Plays the title intro as one timed coroutine. The logo music starts, and after a four-second
 * wait the swipe animation plays. The Massacre and three logo pieces then scale in one second
 * apart, each with its sound. Finally the menu buttons, options and branding panels appear and the
 * menu music starts.
 */
using UnityEngine;
using System.Collections;

public class MenuPanel : MonoBehaviour
{    
    public GameObject menuPanel;
    public GameObject logo;
    public GameObject massacre;
    public GameObject three;
    public GameObject menuBackground1Panel;
    public Animation swipe;

    public GameObject menuButtons;

    public GameObject languages;
    public GameObject languageSelectButton;
    public LanguageSelector languageSelector;

    public InterfaceScript interfaceScript;

    void Start()
    {
        StartCoroutine(MenuSequence());
    }

    void Update()
    { 
    }

    IEnumerator MenuSequence()
    {
        Scripts.audioManager.PlayMusic("Logo", Data.Shared["Misc"].d["MusicVolume"].f);

        yield return new WaitForSeconds(4f); // wait for fade
        swipe.Play();
        yield return new WaitForSeconds(1f); // wait for swipe

        logo.SetActive(true);

        // swoosh Massacre
        massacre.SetActive(true);       
        // Reset comes before Play so the scale tween always starts from its beginning when the
        // piece appears.
        massacre.GetComponent<TweenScale>().Reset();
        massacre.GetComponent<TweenScale>().Play(true);
        Scripts.audioManager.PlaySFX("Misc/LogoMassacre");
        yield return new WaitForSeconds(1f); // wait 1 second for Massacre to land

        // swoosh 3
        three.SetActive(true);
        three.GetComponent<TweenScale>().Reset();
        three.GetComponent<TweenScale>().Play(true);
        Scripts.audioManager.PlaySFX("Misc/LogoChopThree");
        yield return new WaitForSeconds(1f); // wait 1 second for 3 to land

        // display buttons
        menuButtons.SetActive(true);
        interfaceScript.optionsPanel.SetActive(true);
        interfaceScript.brandingPanel.SetActive(true);

        Scripts.audioManager.PlayMusic("Menu", Data.Shared["Misc"].d["MusicVolume"].f, -1);
    }
}
