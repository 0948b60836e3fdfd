/*
 * Reads each gun's ammo, speed, fire rate, spread, damage and sound from Data.Shared, and fires
 * that gun on request. The live ammo count for each gun sits in GameData.player.ammoList under the
 * gun's name, and this script and the player share it. Start must run before Fire, because it sets
 * the timer, spread and spawn points that Fire uses. Update copies the ammo entry into currentAmmo
 * and advances the shot timer. Fire checks ammo and the timer, then spawns projectiles, a flash
 * and a shell for the gun type, and records the flash and shell in WeaponParticleSystems.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponScript : MonoBehaviour {
	/// <summary>
	/// Mirrors this gun's ammoList entry, and is refreshed only in Start and after each shot in
	/// Fire.
	/// </summary>
	public int pAmmo;
	private float pSpeed;
	public float pFirerate;
	public string pGunName;
	/// <summary>
	/// Seconds since the last shot, grown in Update and compared against pFirerate in Fire.
	/// </summary>
	private float pShootTimer = 0.0f;
	/// <summary>
	/// Maximum random deviation in degrees on each of two axes, overwritten from the gun data in
	/// Start.
	/// </summary>
	private float pSpreadAngle = 1;
	
	/// <summary>
	/// Both spawn points are child transforms found by name in Start.
	/// </summary>
	private Transform pBulletSpawnDummy;
	private Transform pShellSpawnDummy;

	void Start () {
		// The innermost lookup is a Dictionary, so a pGunName missing from the weapon data throws
		// KeyNotFoundException here.
		Dictionary<string, DicEntry> gun = Data.Shared ["Weapons"].d [pGunName].d;

		//Setting weapons variables according to info stored in Shared.xml
		if (pGunName != "EasterEgg")
			pAmmo = gun ["Ammo"].i;
		else
			pAmmo = GameData.player.ammoList [pGunName];

		// Writes the start value back so the entry exists, which means every gun except EasterEgg
		// is refilled to its configured ammo whenever Start runs.
		GameData.player.ammoList [pGunName] = pAmmo;
		pSpeed = gun ["Speed"].f;
		pFirerate = gun ["Firerate"].f;
		//Fixes the starting firerate to be the reload time and starts the weapon
		pSpreadAngle = gun ["SpreadAngle"].f;
		// Starting the timer at the fire rate lets the first call to Fire shoot at once instead of
		// waiting one interval.
		pShootTimer = pFirerate;

		//Finds the BulletSpawnDummy, the point where bullets should be instantiated, and Shell Dummy, the point where the shells should instantiated
		pBulletSpawnDummy = transform.Find("BulletSpawnDummy");
		pShellSpawnDummy = transform.Find("ShellSpawnDummy");

		//Makes sure the weapon gets the "Weapon" layer and doesn't block the player
		gameObject.layer = LayerMask.NameToLayer("Weapon");
	}
	
	// Update is called once per frame
	void Update () {
		//Makes sure the player script remembers the ammount of ammo for every weapon (if it hasn't been set elsewhere)
		GameData.player.currentAmmo = GameData.player.ammoList [pGunName];
		
		//Increases the timer for the weapons firerate. Timer has to be larger than pFirerate() for the player to be able to shoot.
		pShootTimer += Time.deltaTime;
	}

	//Function for shooting out of the current weapon. Is called from Move.cs which checks whether the player presses the attach and switches weapons buttons or not.
	public bool Fire(Vector3 aDirection) {
		//Checks if the current gun is out of ammunition
		if (GameData.player.ammoList [pGunName] <= 0) {
			// GetMouseButtonDown is true only on the press frame, so holding the button plays the
			// empty click once rather than every frame.
			if (Input.GetMouseButtonDown (0))
				Scripts.audioManager.PlaySFX ("Weapons/shotEmpty");
			// Returning false here leaves the timer untouched, so no ammo is used.
			return false;
				}
		
		//Checks if the gun has finished its reloading
		if (pShootTimer >= pFirerate) {
			//Plays the sound effect related to that gun. Script declared in Start() and PlaySFX declared in AudioManager.cs
			Scripts.audioManager.PlaySFX ("Weapons/"+Data.Shared["Weapons"].d[pGunName].d["Sound"].s, 0.6f);

			//Making these local first because faster access
			//Decrements ammo, handles shooting timer
			Dictionary<string, int> ammoList = GameData.player.ammoList;
			// Decrements the shared entry, which is what the player script reads, and pAmmo is
			// then copied from it.
			--ammoList[pGunName];
			pAmmo = GameData.player.ammoList [pGunName];
			// The next shot needs pFirerate seconds of Update time, for example 0.1 gives about
			// ten shots a second.
			pShootTimer = 0;
			
			//Loads up the particle system and projectile to be used and null resets them for parenthood purposes
			GameObject flash = null;
			GameObject shell = null;
			GameObject projectile = null;

			//Retrieves rotation from middle of screen to player.
			aDirection -= pBulletSpawnDummy.position;
			Quaternion rotation = Quaternion.LookRotation (aDirection);
			// Random pitch and yaw, each in [-pSpreadAngle, pSpreadAngle]; with a spread of 2, a
			// shot can tilt up to 2 degrees on each axis.
			Quaternion spread = Quaternion.Euler (Random.Range (-pSpreadAngle, pSpreadAngle), Random.Range (-pSpreadAngle, pSpreadAngle), 0);

			//Checks which gun is currently active. 
			if (pGunName == "Shotgun") {
				//if true, it loads up the shotgun muzzle flash, shell, bullet and instantiates it
				flash = Loader.LoadGameObject("Shared", "MuzzleFlashShotgun");
				shell = Loader.LoadGameObject("Shared", "Shells/ShotgunShell");

				//makes the shotgun fire 15 bullets instead of one. Gives each one a new random spread when the for loop iterates.
				for (int i=0; i<15; i++) {
						projectile = Loader.LoadGameObject("Shared", "Projectiles/ShotgunTrail");
						projectile.transform.position = pBulletSpawnDummy.position;
						projectile.AddComponent<BulletScript>().Initialization("Shotgun", rotation * spread * Vector3.forward, pSpeed, Data.Shared["Weapons"].d["Shotgun"].d["Damage"].f, Data.Shared["Weapons"].d["Shotgun"].d["LifeTime"].f);
						spread = Quaternion.Euler (Random.Range (-pSpreadAngle, pSpreadAngle), Random.Range (-pSpreadAngle, pSpreadAngle), 0);
				}
			}
			else if (pGunName == "RocketLauncher") {
				flash = Loader.LoadGameObject("Shared", "MuzzleFlashRocketLauncher");
				projectile = Loader.LoadGameObject("Shared", "Projectiles/Projectile_PlayerRocket_Prefab");
				projectile.transform.position = pBulletSpawnDummy.position;
				projectile.AddComponent<RocketScript> ().Initialization (rotation * spread * Vector3.forward, pSpeed, Data.Shared ["Weapons"].d ["RocketLauncher"].d ["Damage"].f, Data.Shared ["Weapons"].d ["RocketLauncher"].d ["LifeTime"].f);
				// pDirection gets the unspread muzzle-to-target vector, while Initialization got
				// the spread direction.
				projectile.GetComponent<RocketScript> ().pDirection = aDirection;
				projectile.GetComponent<RocketScript> ().fromPlayer = true;
			}
			
			//This is the normal code for every other weapon (not the shotgun or the rocket launcher).
			else {
				//Setting the bullet's movement direction.
				if (pGunName == "Sniper")
					spread = Quaternion.identity;
					
				//Saves the muzzle flash's location to the flash variable
				flash = Loader.LoadGameObject("Shared", "MuzzleFlash"+pGunName);
				// Branches on currentWeapon rather than pGunName, so every weapon other than
				// SubMachineGun falls through to the sniper projectile, shell and Sniper damage.
				if (GameData.player.currentWeapon == "SubMachineGun") {
					projectile = Loader.LoadGameObject ("Shared", "Projectiles/SubMachinegunTrail");
					shell = Loader.LoadGameObject ("Shared", "Shells/SubMachinegunShell");
				} else {
					projectile = Loader.LoadGameObject ("Shared", "Projectiles/Projectile_SniperBullet");
					shell = Loader.LoadGameObject ("Shared", "Shells/SniperShell");
				}
				
				//Loads the bullet to the BulletSpawnDummies location. Passes on the initial info of the bullet. 
				projectile.transform.position = pBulletSpawnDummy.position;
				if (GameData.player.currentWeapon == "SubMachineGun")
					projectile.AddComponent<BulletScript>().Initialization("SubMachineGun", rotation * spread * Vector3.forward, pSpeed, Data.Shared["Weapons"].d["SubMachineGun"].d["Damage"].f, Data.Shared["Weapons"].d["SubMachineGun"].d["LifeTime"].f);
				else
					projectile.AddComponent<BulletScript>().Initialization("Sniper", rotation * spread * Vector3.forward, pSpeed, Data.Shared["Weapons"].d["Sniper"].d["Damage"].f, Data.Shared["Weapons"].d["Sniper"].d["LifeTime"].f);

				// The kill cam is considered only while the sniper zoom is on and kill cams are
				// not being skipped.
				if (GameData.sniperZoomActive && !GameData.skipKillCam) {

					EnemyScript enemyScript = GameData.player.playerScript.CheckSniperRifleKillCam();

					if (enemyScript != null) {

						// Squared distance avoids a square root, so the threshold of 400 below
						// means 20 units.
						float sqrMagnitude = (projectile.transform.position - enemyScript.transform.position).sqrMagnitude;

						// A killing shot is one where health minus Sniper damage is at or below
						// zero, for example health 80 minus damage 100 gives -20, which qualifies.
						if (sqrMagnitude > 400f && enemyScript.GetHealth() - Data.Shared["Weapons"].d["Sniper"].d["Damage"].f <= 0f) {
	
							GameObject sniperTrail = Loader.LoadGameObject("Shared", "Projectiles/SniperTrail");
							sniperTrail.transform.parent = projectile.transform;
							// Offsets the trail 0.02 along the bullet's local forward axis.
							sniperTrail.transform.localPosition = new Vector3(0f, 0f, 0.02f);

							sniperTrail.AddComponent<TextureScrollScript>().ScrollVector = new Vector2(0, -10);

							// Sets the global flag, links the bullet to its target and hands both
							// to the level script, in that order.
							GameData.killCamMode = true;
							projectile.GetComponent<BulletScript>().killCamEnemy = enemyScript;
							Scripts.levelScript.EnableKillCam(projectile, enemyScript);
						}
					}
				}
			}
			
			//Calls up the particle system based on the gun it gets. Destroys that particle system after a delay based on the length of the particle system's play time
			if (flash.particleSystem != null)
				GameObject.Destroy(flash, flash.particleSystem.duration);
			else
				GameObject.Destroy(flash, flash.transform.GetChild(0).particleSystem.duration);


			//Checks if the shell isn't null (used for anti NullReferenceException)
			if (shell != null) {
				//and sets the ShellSpawnDummy as shell's parent. It sets the shells initial position and rotation to be the same as that of the shell's and 
				//destroys the shell after 2 seconds of ingame life so there won't be too many shells lying around.
				shell.transform.parent = pShellSpawnDummy;
				// Zeroing the local position and rotation puts the shell exactly on the shell
				// spawn point, which is its parent.
				shell.transform.localPosition = Vector3.zero;
				shell.transform.localRotation = Quaternion.identity;
								
				// Each shell is destroyed after 2 seconds.
				GameObject.Destroy(shell, 2.0f);
			}
			
			//Sets the muzzle flash to spawn in with the bullet, sets the same parent variable as the current weapons BulletSpawnDummy object, then sets the initial rotation of the muzzle flash to be random. 
			flash.transform.position = pBulletSpawnDummy.position;
			// Parenting the flash to the weapon makes it follow the gun while it plays.
			flash.transform.parent = this.transform;
			// Spins the flash randomly about its local y axis and fixes it at 270 degrees about z.
			flash.transform.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 270);
								//This turns the muzzle flash to a random angle so it doesn't point to the same direction every time
			
			//Saves the particle systems to GameData's Player's list's index so the muzzle flashes die when the weapons are switched in Move.cs
			GameData.player.WeaponParticleSystems.Add(flash);
			// The rocket launcher loads no shell, so only flashes are recorded for it.
			if (shell != null)
				GameData.player.WeaponParticleSystems.Add(shell);
			

			//Returns true for the Move.cs script to know the player shot and won't shoot again until the timer is back up
			//returns false if shooting wasn't possible so player keeps on reloading
			return true;
		}
		else
			return false;
    	}
}
