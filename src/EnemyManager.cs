/*
 * Spawns enemies and scores kills, including a headshot bonus and a timed kill combo. Start loads
 * the combo tiers from the shared KillComboSettings data and sorts them by MinKills, highest
 * first. Each EnemyKilled call adds score, restarts the combo window and bumps the counter held in
 * GameData. Update counts that window down and calls EndComboCounter when it runs out, which pays
 * the largest tier reached and resets the counter. Spawned enemies are parented under one Enemies
 * object and kept in a list that the broadcast and closest-enemy calls walk, skipping destroyed
 * entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyManager : MonoBehaviour {
	
	/// <summary>
	/// Holds every enemy spawned, including ones since destroyed; Unity's overloaded null check
	/// lets the loops skip those.
	/// </summary>
	List<EnemyScript> enemyList;
	GameObject pEnemyGroup;

	int pHeadShotBonusScore = 100;
	
	/// <summary>
	/// Kept sorted by MinKills, highest first, so the first tier the counter reaches is the biggest
	/// one earned.
	/// </summary>
	List<DicEntry> pKillComboSizes;
	
	int pActiveEnemies;
	
	
	void Start() {
		pActiveEnemies = 0;
		enemyList = new List<EnemyScript>();
		pEnemyGroup	= new GameObject("Enemies");
		
		pKillComboSizes = new List<DicEntry>();
		// Only keys starting with KillCombo become tiers, so other settings in the same section,
		// such as ComboTimeWindow, are left out.
		foreach (KeyValuePair<string, DicEntry> setting in Data.Shared["KillComboSettings"].d) {
			if (setting.Key.StartsWith("KillCombo")) { pKillComboSizes.Add(setting.Value); }
		}
		
		var sorter = new SortOnKillSize();
		pKillComboSizes.Sort(sorter);
		
		pHeadShotBonusScore = Data.Shared["Misc"].d["HeadShotBonusScore"].i;
	}
	
	/// <summary>
	/// A tier with MinKills 5 sorts before one with 3; ties compare as 0 and keep no fixed order,
	/// because List.Sort is unstable.
	/// </summary>
	class SortOnKillSize : IComparer<DicEntry> {
		public int Compare(DicEntry a, DicEntry b) {
			if (a.d["MinKills"].i < b.d["MinKills"].i) return 1;
			if (a.d["MinKills"].i > b.d["MinKills"].i) return -1;
			return 0;
		}
	}
	
	void Update () {
		// A negative time left means no combo is running; EndComboCounter sets it to -1 so the
		// countdown waits for the next kill.
		if (GameData.killComboCounterTimeLeft >= 0.0f) {
			GameData.killComboCounterTimeLeft -= Time.deltaTime;
			if (GameData.killComboCounterTimeLeft < 0.0f) { EndComboCounter(); }
		}
	}
	
	public void EnemyKilled (int aScore, bool aHeadShot) {
		GameData.player.score += aScore;
		if(aHeadShot) {
			GameData.player.score += pHeadShotBonusScore;
			Scripts.interfaceScript.PickUp("Headshot");
		}
		
		pActiveEnemies--;
		
		// Every kill restarts the full window, so kills spaced closer than ComboTimeWindow keep
		// extending one combo.
		GameData.killComboCounterTimeLeft = Data.Shared["KillComboSettings"].d["ComboTimeWindow"].f;
		GameData.currentKillComboCounter++;
		// The HUD counter appears on the second kill in a window; a lone kill shows nothing and
		// later earns no tier.
		if (!GameData.showKillComboCounter) {
			if (GameData.currentKillComboCounter > 1) { 
				GameData.showKillComboCounter = true;
				Scripts.interfaceScript.StartKillComboCounter();
			}
		} else {
			Scripts.interfaceScript.UpdateKillComboCounter();
		}
	} 
	
	public void EnemyKilledNoScore () {
		pActiveEnemies--;
	}

	public void EndComboCounter () {
		if (GameData.showKillComboCounter) {
			Scripts.interfaceScript.EndKillComboCounter();
			GameData.showKillComboCounter = false;
			
			// For example, 4 kills against tiers of 5 and 3 skips the 5 tier and pays the 3 tier:
			// BaseScore plus ScorePerKill times 4.
			for (int i = 0, n = pKillComboSizes.Count; i < n; i++) {
				if (GameData.currentKillComboCounter >= pKillComboSizes[i].d["MinKills"].i) {
					int comboBonus = pKillComboSizes[i].d["BaseScore"].i + pKillComboSizes[i].d["ScorePerKill"].i * GameData.currentKillComboCounter;
					Scripts.interfaceScript.KillComboBonus(pKillComboSizes[i].d["Name"].s, comboBonus);
					GameData.player.score += comboBonus;
					break;
				}
			}
		}
		// The reset runs even when no counter was shown, so a single kill's count does not carry
		// into the next window.
		GameData.currentKillComboCounter = 0;
		GameData.killComboCounterTimeLeft = -1.0f;
	}
	
	public void SpawnNewEnemy(string anEnemy, Vector3 aPosition, float anAngle, string anAssociatedTrigger) {
		SpawnNewEnemy(anEnemy, aPosition, anAngle, anAssociatedTrigger, Vector3.zero);
	}
	
	public void SpawnNewEnemy(string anEnemy, Vector3 aPosition, float anAngle, string anAssociatedTrigger, Vector3 aWalkToPos) {
		if (GameData.player.playerScript.IsDead()) { return; }
		
		string model = Data.Shared["Enemies"].d[anEnemy].d["Model"].s;
		GameObject tempEnemy =  Loader.LoadGameObject(model, model + "Proxy_Prefab");
		tempEnemy.transform.position = aPosition;
		tempEnemy.transform.rotation = Quaternion.Euler(0, anAngle, 0);
		EnemyScript tempScript = null;
		
		// The enemy key is checked before the model, so one entry can get its own script while
		// sharing a model with others.
		switch (anEnemy) {
			case "CherubGiantLevel5":
				tempScript = tempEnemy.AddComponent<GiantCherubScript>();
				break;
				
			default:
				// Two models are also moved one unit down or up from the spawn point.
				switch (model) {
					case "Leprechaun": tempScript = tempEnemy.AddComponent<LeprechaunScript>(); break;
					case "Torbbit": tempScript = tempEnemy.AddComponent<TorbbitScript>(); break;
					case "CupCakeGirl": tempScript = tempEnemy.AddComponent<CupCakeGirlScript>(); break;
					case "Cherub": tempScript = tempEnemy.AddComponent<CherubScript>(); break;
					case "CandyAppleCrip": tempScript = tempEnemy.AddComponent<CandyAppleCripScript>(); break;
					case "HuggyBear": tempScript = tempEnemy.AddComponent<HuggyBearScript>(); break;
					case "GunnerBear": tempEnemy.transform.position += Vector3.down; tempScript = tempEnemy.AddComponent<GunnerBearScript>(); break;
					case "Creampuff": tempScript = tempEnemy.AddComponent<CreampuffScript>(); break;
					case "EnemyGumShip": tempEnemy.transform.position += Vector3.up; tempScript = tempEnemy.AddComponent<EnemyGumShipScript>(); break;
					default: Debug.LogError("Unsupported enemy: " + model); return;
				}
				break;
		}
		
		pActiveEnemies ++;
		tempScript.Init(anEnemy, aWalkToPos);
		enemyList.Add(tempScript);
		tempEnemy.transform.parent = pEnemyGroup.transform;
		tempScript.associatedTrigger = anAssociatedTrigger;
	}
	
	public EnemyScript GetClosestEnemyToPosition (Vector3 aPosition) {
		EnemyScript tempEnemy = null;
		// Compares squared distances, so an enemy with a squared distance of 999999 or more is
		// never returned; an empty list gives null.
		float closestDistance = 999999.0f;
		float tempDistance = 0.0f;
		foreach (EnemyScript curEnemy in enemyList) if (curEnemy != null) {
			tempDistance = (curEnemy.transform.position - aPosition).sqrMagnitude;	
			if (closestDistance > tempDistance) {
				closestDistance = tempDistance;
				tempEnemy = curEnemy;
			}
		}
		return tempEnemy;
	}
	
	/// <summary>
	/// The boss is not parented under Enemies, not added to enemyList and not counted as active.
	/// </summary>
	public BossScript SpawnMotherShipBoss () {
		Vector3 aPosition = GameObject.Find("Level5").transform.FindChild("MotherShip_Node").position;
		GameObject tempEnemy = Loader.LoadGameObject("MotherShip", "MotherShipProxy_Prefab");
		tempEnemy.name = "MotherShip";
		tempEnemy.transform.position = aPosition;
		
		// Set up of enemy script
		BossScript tempScript;
		tempScript = tempEnemy.AddComponent<BossScript>();
		tempScript.Init("MotherShip", Vector3.zero);
		return tempScript;
	}
	
	public void SignalPlayerDiedToEnemies() {
		foreach (EnemyScript curEnemy in enemyList) if (curEnemy != null) {
			curEnemy.PlayerDies();
		}
	}
	public void RemoveEnemiesBeforeTrigger(string aTriggerID) {
		// Uses culture-aware string.Compare on the trigger IDs, and a null trigger sorts before
		// any ID that is not null.
		foreach (EnemyScript curEnemy in enemyList) if (curEnemy != null) 
			if (string.Compare(curEnemy.associatedTrigger, aTriggerID) < 0) Destroy(curEnemy.gameObject);
	}
	
	public void InstantlyKillAllEnemies () {
		foreach (EnemyScript curEnemy in enemyList) if (curEnemy != null) {
			// Kills each enemy by sending 10000 body damage to its Damage handler rather than
			// destroying the object.
			curEnemy.SendMessage("Damage", new DamageInfo("Body", 10000, "X", Vector3.up, curEnemy.transform.position));
		}
	}
	
	public int GetActiveEnemies () {
		return pActiveEnemies;
	}
	
	/// <summary>
	/// Clears the combo state in GameData, which outlives this component, so the next level starts
	/// with no combo running.
	/// </summary>
	void OnDestroy () {
		GameData.showKillComboCounter = false;
		GameData.currentKillComboCounter = 0;
		GameData.killComboCounterTimeLeft = -1.0f;
	}
}
