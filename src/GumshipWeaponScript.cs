/*
 * Fires the gumship's minigun and paired rocket pods from mouse or key input, aiming each shot at
 * whatever the screen centre points to. Each weapon has config-driven ammo (-1 means unlimited), a
 * fire-rate timer, and heat that locks the weapon for 3 seconds once it reaches 1. Every frame
 * Update publishes the overheat flag, heat and rocket readiness to GameData.player. It then runs
 * the minigun loop sound, fires at most one weapon, places and schedules removal of muzzle
 * flashes, and cools both weapons. Rockets fire only in frames where the minigun did not.
 */
using UnityEngine;

public class GumshipWeaponScript : MonoBehaviour 
{
	/// <summary>
	/// A value of -1 means unlimited ammo and is never decremented.
	/// </summary>
	private int pMachineGunAmmo;
	private int pRocketLauncherAmmo;
	
	/// <summary>
	/// Seconds since the last shot, compared against the Firerate values, which act as the minimum
	/// seconds between shots.
	/// </summary>
	private float pMachineGunTimer;
	private float pRocketLauncherTimer;
	
	private float pMachineGunFirerate;
	private float pRocketLauncherFirerate;
	
	/// <summary>
	/// Maximum random pitch and yaw in degrees added to each shot, in both directions.
	/// </summary>
	private float pSpreadAngle = 1.0f;

	private GameObject pMachineGunSpawnDummy;
	private GameObject[] pRocketLauncherSpawnDummy = new GameObject[2];

	private DicEntry pMachineGunData;
	private DicEntry pRocketLauncherData;

	public Camera cam;
	
	/// <summary>
	/// Heat is kept in the range 0 to 1, and reaching 1 sets the matching overheated flag.
	/// </summary>
	private float pMachineGunHeat;
	private float pRocketLauncherHeat;

	private bool pMachineGunOverheated;
	private bool pRocketLauncherOverheated;
	
	/// <summary>
	/// Counts time spent locked, and the lock clears at 3 seconds.
	/// </summary>
	private float pMachineGunOverheatTimer;
	private float pRocketLauncherOverheatTimer;
	
	private GameObject pMiniGun;
	private float pMiniGunRotation = 0.0f;

	/// <summary>
	/// True from the first minigun shot of a burst until the release, ammo or overheat check stops
	/// the loop sound.
	/// </summary>
	private bool pWasFiringMiniGun;
	
	// Use this for initialization
	void Start() 
	{
		pMachineGunData = Data.Shared["GumshipWeapons"].d["MachineGun"];
		pRocketLauncherData = Data.Shared["GumshipWeapons"].d["RocketLauncher"];
		
		pMachineGunAmmo = pMachineGunData.d["Ammo"].i;
		pRocketLauncherAmmo = pRocketLauncherData.d["Ammo"].i;
		
		pMachineGunFirerate = pMachineGunData.d["Firerate"].f;
		pRocketLauncherFirerate = pRocketLauncherData.d["Firerate"].f;
		
		pMachineGunSpawnDummy = transform.Find("GumShipMinigun").gameObject;
		pRocketLauncherSpawnDummy[0] = transform.Find("GumShipRocketPodLeft").gameObject;
		pRocketLauncherSpawnDummy[1] = transform.Find("GumShipRocketPodRight").gameObject;
		
		pMiniGun = transform.Find("GumShipMinigun").gameObject;
		
		pMachineGunHeat = 0.0f;
		// Resets the values the player object exposes, so nothing stale shows before the first
		// Update.
		GameData.player.overheatValue = 0.0f;
		pMachineGunOverheated = false;
		
		pRocketLauncherHeat = 0.0f;
		pRocketLauncherOverheated = false;
		
		GameData.player.rocketsReady = true;
		GameData.player.overheated = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(GameData.FinishedGame)
			return;

		bool leftMouse = Input.GetMouseButton(0) || Input.GetKey(KeyCode.Z);
        bool leftMouseUp = Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Z);
        bool leftMouseDown = Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Z);
        
		// This runs before the pause, death and input early return, so the loop sound stops even
		// while paused or dead.
		if(!leftMouse || Data.pause || GameData.player.playerScript.IsDead())
		{
			Scripts.audioManager.StopSound("MiniGun");
		}

		if (Data.pause || GameData.player.playerScript.IsDead() || GameData.disableInput)
			return;

		// Time handling
		pRocketLauncherTimer += Time.deltaTime;
		pMachineGunTimer += Time.deltaTime;
		
		GameObject muzzle = null;
		GameObject[] rmuzzle = new GameObject[2];
		
		GameObject proj = null;
		Vector3 dir = Vector3.zero;
		bool firedMiniGun = false;
		
		// These values reflect the state at the end of the previous frame, because heat changes
		// further down this method.
		GameData.player.overheated = pMachineGunOverheated;
		GameData.player.overheatValue = pMachineGunHeat;
		
		// Repeats the rocket firing conditions below except the button press, so readiness shows
		// whether a press would fire now.
		GameData.player.rocketsReady = pRocketLauncherTimer >= pRocketLauncherFirerate && (pRocketLauncherAmmo > 0 || pRocketLauncherAmmo == -1) && !pRocketLauncherOverheated;
		
		if(pWasFiringMiniGun)
		{
			// The stop sound is started only if it is not already playing, so repeated triggers
			// don't stack copies.
			if(leftMouseUp || ((pMachineGunAmmo <= 0 && pMachineGunAmmo != -1) || pMachineGunOverheated))
			{
				if(!Scripts.audioManager.GetSound("MiniGunStop"))
				{
					Scripts.audioManager.PlaySFX("Weapons/MiniGunStop", 0.5f);
				}
				Scripts.audioManager.StopSound("MiniGun");
				pWasFiringMiniGun = false;
			}
		}
		
		// The loop sound starts on the first frame that the held button fires, with a -1 loop
		// count, while the held-button block below does the actual firing.
		if (leftMouse && !pWasFiringMiniGun && (pMachineGunTimer >= pMachineGunFirerate))
		{
			// Handle the ammo
			if (pMachineGunAmmo > 0 || (pMachineGunAmmo == -1))
			{
				// Handle their overheating
				if (!pMachineGunOverheated && !GameData.disableInput)
				{
					// The last argument is the loop count, and the sound keeps going until one of
					// the StopSound calls.
					Scripts.audioManager.PlaySFX("Weapons/MiniGun", 0.5f, -1);
				}
			}
		}

		// Check fire mini gun
		if (leftMouse && (pMachineGunTimer >= pMachineGunFirerate))
		{
			// Handle the ammo
			if (pMachineGunAmmo > 0 || (pMachineGunAmmo == -1))
			{
				// Handle their overheating
				if (!pMachineGunOverheated && !GameData.disableInput)
				{
					// Unlimited ammo skips the decrement, so -1 never reaches 0.
					if (pMachineGunAmmo != -1)
						pMachineGunAmmo--;
					
					Scripts.audioManager.StopSound("MiniGunStop");
					pWasFiringMiniGun = true;
					
					pMiniGun.transform.localRotation =	Quaternion.Euler(pMiniGun.transform.localEulerAngles.x, 
					                                                pMiniGun.transform.localEulerAngles.y,
					                                                pMiniGun.transform.localEulerAngles.z + pMiniGunRotation);

					// Handle the event for overheating
					pMachineGunHeat += pMachineGunData.d["overheating"].f;
					// With an overheating value of 0.25 per shot and no cooling in between, four
					// shots take heat from 0 to 1.0 and lock the gun. The shot that reaches 1
					// still fires.
					pMachineGunHeat = Mathf.Clamp(pMachineGunHeat, 0.0f, 1.0f);
					if (pMachineGunHeat >= 1.0f)
					{
						pMachineGunOverheated = true;
					}

					// The ray starts at the screen centre, so shots head for the crosshair.
					Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
					RaycastHit info = new RaycastHit();
					
					Vector3 rayCastPoint = Vector3.zero;
					
					// The mask ignores the Player, Trigger and InvisibleWall layers, so the ray
					// does not stop on those. A miss falls back to a point 1000 units straight
					// ahead of the camera.
					if (Physics.Raycast(ray, out info, 1000.0f, ~((1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Trigger"))| (1 << LayerMask.NameToLayer("InvisibleWall")))))
					{
						rayCastPoint = info.point;
					}
					else
					{
						rayCastPoint = cam.transform.position + cam.transform.forward * 1000.0f;
					}
					dir = rayCastPoint;
					// Aiming from the muzzle to the target point makes the offset gun converge on
					// the crosshair instead of firing parallel to the camera.
					dir = dir - pMachineGunSpawnDummy.transform.position;
                    					
					Quaternion DirectionRotation = Quaternion.LookRotation(dir);
					// Multiplying DirectionRotation by SpreadRotation tilts the forward axis by
					// the small random angles first, then turns it into the aim direction.
					Quaternion SpreadRotation = Quaternion.Euler(Random.Range(-pSpreadAngle, pSpreadAngle), Random.Range(-pSpreadAngle, pSpreadAngle), 0);
					
					float speed = pMachineGunData.d["Speed"].f;
					
					{
						muzzle = Loader.LoadGameObject("Shared", "MuzzleFlashMinigun");
						proj = Loader.LoadGameObject("Shared", "Projectiles/SubMachinegunTrail");
						proj.transform.position = pMachineGunSpawnDummy.transform.position;
						proj.AddComponent<BulletScript>().Initialization("SubMachineGun", (DirectionRotation * SpreadRotation) * Vector3.forward, speed, pMachineGunData.d["Damage"].f, pMachineGunData.d["LifeTime"].f);
						// Only one shot fires per frame, and resetting to zero throws away any
						// leftover time, so a long frame never fires extra shots.
						pMachineGunTimer = 0.0f;
						Scripts.levelScript.AddCameraShake(transform.position, 0.05f);
						firedMiniGun = true;
					}
				}
			}
		}
		
		bool rightMouse = Input.GetMouseButton(1) || Input.GetKey(KeyCode.E);
		
		// Check fire rockets
		if (!firedMiniGun && (rightMouse) && pRocketLauncherTimer >= pRocketLauncherFirerate)
		{
			// Handle the ammo
			if (pRocketLauncherAmmo > 0 || pRocketLauncherAmmo == -1)
			{
				// Handle their overheating
				if (!pRocketLauncherOverheated && !GameData.disableInput)
				{
					if (pRocketLauncherAmmo != -1)
						pRocketLauncherAmmo--;
					
					pRocketLauncherHeat += pRocketLauncherData.d["overheating"].f;
					pRocketLauncherHeat = Mathf.Clamp(pRocketLauncherHeat, 0.0f, 1.0f);
					
					if (pRocketLauncherHeat >= 1.0f)
					{
						pRocketLauncherOverheated = true;
					}
					
					Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
					RaycastHit info = new RaycastHit();
					
					Vector3 rayCastPoint = Vector3.zero;
					
					if (Physics.Raycast(ray, out info, 1000.0f, ~((1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Trigger")) | (1 << LayerMask.NameToLayer("InvisibleWall")))))
					{
						rayCastPoint = info.point;
					}
					else
					{
						rayCastPoint = cam.transform.position + cam.transform.forward * 1000.0f;
					}

					Scripts.audioManager.PlaySFX ("Weapons/shotMissile");

					dir = rayCastPoint;
					// The aim direction and spread are worked out from the left pod only, and both
					// rockets use the same direction.
					dir = dir - pRocketLauncherSpawnDummy[0].transform.position;
					
					Quaternion DirectionRotation = Quaternion.LookRotation(dir);
					Quaternion SpreadRotation = Quaternion.Euler(Random.Range(-pSpreadAngle, pSpreadAngle), Random.Range(-pSpreadAngle, pSpreadAngle), 0);
					
					float rspeed = pRocketLauncherData.d["Speed"].f;
					
					{
						rmuzzle[0] = Loader.LoadGameObject("Shared", "MuzzleFlashSubMachinegun");
						proj = Loader.LoadGameObject("Shared", "Projectiles/Projectile_PlayerRocket_Prefab");
						proj.transform.position = pRocketLauncherSpawnDummy[0].transform.position;
						proj.AddComponent<RocketScript>().Initialization((DirectionRotation * SpreadRotation) * Vector3.forward, rspeed, pRocketLauncherData.d["Damage"].f, pRocketLauncherData.d["LifeTime"].f);	
						// pDirection gets the raw, non-normalized vector from the left pod to the
						// target.
						proj.GetComponent<RocketScript>().pDirection = dir;
						
						rmuzzle[1] = Loader.LoadGameObject("Shared", "MuzzleFlashSubMachinegun");
						proj = Loader.LoadGameObject("Shared", "Projectiles/Projectile_PlayerRocket_Prefab");
						proj.transform.position = pRocketLauncherSpawnDummy[1].transform.position;
						proj.AddComponent<RocketScript>().Initialization((DirectionRotation * SpreadRotation) * Vector3.forward, rspeed, pRocketLauncherData.d["Damage"].f, pRocketLauncherData.d["LifeTime"].f);
						proj.GetComponent<RocketScript>().pDirection = dir;
						
						
						
						// One reset covers the pair, so a salvo of two rockets costs one fire-rate
						// interval and one ammo.
						pRocketLauncherTimer = 0.0f;
						Scripts.levelScript.AddCameraShake(transform.position, 0.1f);
					}
				}
			}
		}	
		
		if (muzzle != null)
		{
			if (muzzle.particleSystem != null)
			{
				// A flash with no particle system on its root takes its lifetime from the first
				// child's particle system.
				Destroy(muzzle, muzzle.particleSystem.duration);
			}
			else
			{
				Destroy(muzzle, muzzle.transform.GetChild(0).particleSystem.duration);
			}
			
			muzzle.transform.position = pMachineGunSpawnDummy.transform.position;
			muzzle.transform.parent = transform;
			// A random spin around the Y axis varies each flash.
			muzzle.transform.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 90);
			
			GameData.player.WeaponParticleSystems.Add(muzzle);
		}
		
		// Both entries are set together, so checking index 0 is enough to know a salvo fired.
		if (rmuzzle[0] != null)
		{
			for (int i = 0; i < 2; ++i)
			{
				if (rmuzzle[i] != null)
				{
					if (rmuzzle[i].particleSystem != null)
					{
						Destroy(rmuzzle[i], rmuzzle[i].particleSystem.duration);
					}
					else
					{
						Destroy(rmuzzle[i], rmuzzle[i].transform.GetChild(0).particleSystem.duration);
					}
						
					rmuzzle[i].transform.position = pRocketLauncherSpawnDummy[i].transform.position;
					rmuzzle[i].transform.parent = transform;
					rmuzzle[i].transform.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 90);
						
					GameData.player.WeaponParticleSystems.Add(rmuzzle[i]);
				}
			}
		}
		
		if (pMachineGunOverheated == false)
		{
			// With cooldown 0.5 per second, heat of 0.8 drains to 0 in 1.6 seconds.
			pMachineGunHeat -= pMachineGunData.d["cooldown"].f * Time.deltaTime;
			pMachineGunHeat = Mathf.Clamp(pMachineGunHeat, 0.0f, 1.0f);
		}
		else
		{
			// While locked, heat stays at its clamped value of 1.0 and only begins to drop after
			// the 3-second lock ends.
			pMachineGunOverheatTimer += Time.deltaTime;
			
			if (pMachineGunOverheatTimer >= 3.0f)
			{
				pMachineGunOverheated = false;
				pMachineGunOverheatTimer = 0.0f;
			}
		}
		
		if (pRocketLauncherOverheated == false)
		{
			// Rocket heat cools the same way as the minigun, using its own cooldown rate.
			pRocketLauncherHeat -= pRocketLauncherData.d["cooldown"].f * Time.deltaTime;
			pRocketLauncherHeat = Mathf.Clamp(pRocketLauncherHeat, 0.0f, 1.0f);
		}
		else
		{
			pRocketLauncherOverheatTimer += Time.deltaTime;
			
			if (pRocketLauncherOverheatTimer >= 3.0f)
			{
				pRocketLauncherOverheated = false;
				pRocketLauncherOverheatTimer = 0.0f;
			}
		}
	}
}
