/*
 * Copies the shared jetpack fuel into the bar and warning sprites every frame, and shows the
 * warning only while the jetpack is in use.
 */
using UnityEngine;

public class Jetpack : MonoBehaviour 
{
    public UIFilledSprite jetpackBar;
    public UIFilledSprite jetpackWarning;
    
    void Start()
    {        
    }

    void Update()
    {
        jetpackBar.fillAmount = GameData.jetpackFuel;
        jetpackWarning.fillAmount = GameData.jetpackFuel;

        jetpackWarning.enabled = GameData.jetpackInUse;
    }
}
