/*
 * Chooses the crosshair sprite and colour each frame from what is under the cursor. Sprite names
 * are built as Crosshair + weapon (MiniGun on level 5) + On or Off. When a cupcake is under the
 * cursor, a Cannot sprite replaces this and a voice line plays once until the cursor leaves.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour {

	public UISprite crosshairSprite;
	public string weaponName;
	public bool crossHairCannotSound;
	
	void Start () 
	{
		if(GameData.player.currentWeapon == "")
			GameData.player.currentWeapon = "SubMachineGun";
		// Calling Update here means the sprite is correct on the first frame.
		Update();
		crossHairCannotSound = true;
	}

	void Update () 
	{
		string _state = "Off";
		Color _onColor = new Color(1,1,1,1);
		Color _enemyColor = new Color(1,0.1f,0.2f,1);
		Color _offColor = new Color(1,1,1,0.9f);
		weaponName = GameData.player.currentWeapon;
		string _icon = weaponName;
		if(Data.level == 5)
			_icon = "MiniGun";
		
		if(GameData.player.playerScript.EnemyUnderCursor())
		{
			_state = "On";
			_onColor = _enemyColor;
		}
		else 
		{
			_state = "Off";
			_onColor = _offColor;
		}
		
		_icon = "Crosshair" + _icon + _state;
		
		if(GameData.player.playerScript.CupCakeUnderCursor())
		{
			crosshairSprite.spriteName = "CrosshairCannot";
			if(crossHairCannotSound)
			{
				int _ran = UnityEngine.Random.Range(1,5);
				// Range(1,5) returns 1 to 4, so the clip is CupcakeReticle01 to CupcakeReticle04.
				string _talk = "CupcakeReticle" + (_ran <= 9 ? "0" : "") + _ran;
				CupCakeScript.Talk("Cupcake/" + _talk, false);
				crossHairCannotSound = false;
			}
		}
		else
		{
			crosshairSprite.spriteName = _icon;
			crossHairCannotSound = true;
		}
			
		if(GameData.player.playerScript.CupCakeUnderCursor())
			crosshairSprite.color = _enemyColor;
		else
			crosshairSprite.color = _onColor;
	}
}
