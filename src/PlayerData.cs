/*
 * Holds one player's progress across levels: weapons, ammo, health, score, pickups and the last
 * trigger passed. TriggerManager compares against that last trigger to drop triggers already
 * passed. The reset methods set these values for a new game, a retry, the next level or quitting.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerData : PlayerBaseData {

		public List<string> obtainedWeapons;
	
		public string currentWeapon = string.Empty;
		
		public int currentWeaponId = 1;
		
		public CameraScript cameraScript;
		public PlayerBaseScript playerScript;
		
		public List<GameObject> TPSWeapons;
		
		public bool rocketsReady = true;
		
		public Dictionary<string, int> ammoList;
		
		public int currentAmmo;		
		
		public int grenadeAmount;
		
		public bool overheated;
		public float overheatValue;

		
		/// <summary>
		/// Kept in step by PlayerBaseScript's health setter.
		/// </summary>
		public float health = 100.0f;
		
		public int score;
		public int lastCheckPointScore;
		
		//List of pickups that the player has obtained this level
		public List<string> obtainedPickUps;
		
		public List<GameObject> WeaponParticleSystems;
		
		
		//Trigger
		public string LastTrigger = string.Empty;
		
		public int nextCheckPoint = 1;
	
	//Functions
		public PlayerData( string aPlayerName ) : base( aPlayerName ) {
			// Each new instance registers itself in GameData.playerList.
			GameData.playerList.Add( this );
			obtainedWeapons = new List<string>();			
			ammoList = new Dictionary<string, int>();
			obtainedPickUps = new List<string>();
						
			TPSWeapons = new List<GameObject>();
			WeaponParticleSystems = new List<GameObject>();

			// Starting ammo per weapon comes from the shared Weapons table. If a weapon or its
			// Ammo key is missing, the indexer throws.
			ammoList.Add( "SubMachineGun", Data.Shared["Weapons"].d["SubMachineGun"].d["Ammo"].i);			
			ammoList.Add( "Shotgun", Data.Shared["Weapons"].d["Shotgun"].d["Ammo"].i);			
			ammoList.Add( "RocketLauncher", Data.Shared["Weapons"].d["RocketLauncher"].d["Ammo"].i);			
			ammoList.Add( "BFG", Data.Shared["Weapons"].d["BFG"].d["Ammo"].i);			
			ammoList.Add( "Sniper", Data.Shared["Weapons"].d["Sniper"].d["Ammo"].i);			
			ammoList.Add( "EasterEgg", Data.Shared["Weapons"].d["EasterEgg"].d["Ammo"].i);			
		}
	
		public void NewGame() {
			// These resets write GameData.player, not necessarily this instance.
			GameData.player.score = 0;
			GameData.player.obtainedPickUps.Clear();
			health = 100.0f; 
			
			//Since game was restarted, start this level again
			LastTrigger = string.Empty;
			nextCheckPoint = 1;
		}
		
		public void RetryLevel() {
			GameData.player.score = GameData.player.lastCheckPointScore;
		}
		
		public void NextLevel(){
			obtainedPickUps.Clear();
			GameData.player.score = GameData.player.lastCheckPointScore;
			// An empty LastTrigger sorts before every trigger name, so TriggerManager keeps all
			// triggers and marks each active one as a checkpoint.
			LastTrigger = string.Empty;
			nextCheckPoint = 1;
		}
		
		public void QuitLevel() {
			LastTrigger = string.Empty;
		}
}
