/*
 * Redraws the ammo panel every frame from the player's global state. It picks an icon glyph, font,
 * scale and line count for the current weapon, and builds the ammo text by repeating that glyph
 * once per round. On level 5 a fixed layout replaces the weapon's settings and the heat gauge
 * appears; on other levels the overheated flag is cleared. overheatedPossible makes the warning
 * sounds play once per overheat.
 */
using UnityEngine;

public class Ammo : MonoBehaviour {

	public GameObject ammoValue;//ammo background
	public UILabel ammoLabel;//AMMO
	public UILabel ammoValueLabel;
	public GameObject heatBar;
	public GameObject heatBarBackground;
	public GameObject heatBarWarning;
	public GameObject heatBarWarningLabel;
	public UILabel weaponLabel;//rocket launcher
	public string weaponName;
	public string ammoString;
	private Vector3 _scale;
	private Vector3 _position;
	private string _ammoIcon;
	public UIFont smallFont;
	public UIFont betweenFont;
	public UIFont mediumFont;
	public UIFont largeFont;
	public UIFont ultraLargeFont;
	private UIFont _ammoFont;
	private int _lineCount;
	public Localization localization;
	public bool overheatedPossible = true;

	/// <summary>
	/// Local scale and position for the ammo background per weapon; EasterEgg reuses the grenade
	/// values.
	/// </summary>
	Vector3 pSubMachineGunScale = new Vector3(16,16,1);
	Vector3 pShotgunScale = new Vector3(32,32,1);
	Vector3 pRocketLauncherScale = new Vector3(32,32,1);
	Vector3 pSniperScale = new Vector3(32,24,1);
	Vector3 pBFGScale = new Vector3(32,32,1);
	Vector3 pGrenadeScale = new Vector3(28,28,1);
	
	Vector3 pSubMachineGunPosition = new Vector3(-11,-11,-10);
	Vector3 pShotgunPosition = new Vector3(-12,-14,-7);
	Vector3 pRocketLauncherPosition = new Vector3(-16,-13,-10);
	Vector3 pSniperPosition = new Vector3(-12,-19,-10);
	Vector3 pBFGPosition = new Vector3(-6,-13,-10);
	Vector3 pGrenadePosition = new Vector3(-19,-17,-10);
	
	void Start () 
	{
		localization = GameObject.Find("Localization").GetComponent<Localization>();
	}

	void Update () 
	{
		UpdateAmmo();
	}
	
	public void UpdateAmmo()
	{
		weaponName = GameData.player.currentWeapon;
		switch(weaponName)
		{
		// A weapon name matching no case leaves the settings from the previous frame in place.
		case "SubMachineGun": _ammoIcon = "2"; _ammoFont = smallFont; _scale = pSubMachineGunScale; _position = pSubMachineGunPosition; _lineCount = 3; break;
		case "Shotgun": _ammoIcon = "7"; _ammoFont = mediumFont; _scale = pShotgunScale; _position = pShotgunPosition; _lineCount = 1; break;
		case "RocketLauncher": _ammoIcon = "1"; _ammoFont = largeFont; _scale = pRocketLauncherScale; _position = pRocketLauncherPosition; _lineCount = 1; break;
		case "Sniper": _ammoIcon = "0"; _ammoFont = mediumFont; _scale = pSniperScale; _position = pSniperPosition; _lineCount = 1; break;
		case "BFG": _ammoIcon = "9"; _ammoFont = betweenFont; _scale = pBFGScale; _position = pBFGPosition; _lineCount = 1; break;
		case "EasterEgg": _ammoIcon = "8"; _ammoFont = ultraLargeFont; _scale = pGrenadeScale; _position = pGrenadePosition; _lineCount = 1; break;
		}
		
		if(Data.level == 5)
		{
		_ammoIcon = "1"; _ammoFont = mediumFont; _scale = pRocketLauncherScale; _position = pRocketLauncherPosition; _lineCount = 1;	
		}
		ammoString = "";
		// Example: three Shotgun rounds give "777"; zero rounds give an empty string.
		for(int i = 0; i < GameData.player.currentAmmo; i++)
		{
			ammoString += _ammoIcon;
		}
		
		if(Data.level == 5)
		{
			ammoLabel.text = "READY";
			// Here the repeated-glyph text is replaced by a fixed two-glyph string, and the label
			// and background show only while rockets are ready.
			ammoString = "11";
			heatBarBackground.SetActive(true);
			heatBar.SetActive(true);
			ammoLabel.gameObject.SetActive(GameData.player.rocketsReady);
			ammoValue.SetActive(GameData.player.rocketsReady);
		}
		else
		{
			heatBarBackground.SetActive(false);
			heatBar.SetActive(false);
			// Because the flag is cleared here, the overheat branch below can only run on level 5.
			GameData.player.overheated = false;
			ammoLabel.text = "AMMO";
		}
		
		if(GameData.player.overheated)
		{
			heatBar.GetComponent<UIFilledSprite>().fillAmount = 1;
			heatBarWarning.SetActive(true);
			heatBarWarningLabel.SetActive(true);
			// Both sounds play only on the first overheated frame; the flag stays false until a
			// non-overheated frame resets it.
			if(overheatedPossible)
				Scripts.audioManager.PlaySFX("Misc/Overheated");
			if(overheatedPossible)
				Scripts.audioManager.PlaySFX("Misc/OverheatedRing");
			overheatedPossible = false;
		}
		else
		{
			heatBarWarning.SetActive(false);
			heatBarWarningLabel.SetActive(false);
			// fillAmount is a 0 to 1 fraction, so overheatValue drives the bar directly.
			heatBar.GetComponent<UIFilledSprite>().fillAmount = GameData.player.overheatValue;
			overheatedPossible = true;
		}
	
		
		// The caption is looked up as the weapon name plus "Text", e.g. "SniperText".
		weaponLabel.text = localization.Get(weaponName + "Text");
		ammoValue.transform.localScale = _scale;
		ammoValue.transform.localPosition = _position;
	ammoValueLabel.font = _ammoFont;
	ammoValueLabel.text = ammoString;
	ammoValueLabel.maxLineCount = _lineCount;
	}
}
