/*
 * Places the level's pickups at startup, makes them float, and gives each one to the player on
 * contact. Start scans the level object for marker children whose names contain PickUp_, skips
 * those already recorded in GameData, spawns a pickup at each and removes the marker. Update bobs
 * all floating pickups through one shared offset and grants any pickup within 2 units, recording
 * its name so it is not placed again. Hidden packages go to a separate list and unlock the jetpack
 * when the count reaches the configured total.
 */
using UnityEngine;
using System.Collections.Generic;

public class PickUpManager : MonoBehaviour {
	/// <summary>
	/// When false, pickups still float but cannot be collected.
	/// </summary>
	public bool pickUpsActive;
	
	/// <summary>
	/// One full sine period, with pi rounded to 3.1415.
	/// </summary>
	const float pConstPI2 = 2 * 3.1415f;
	GameObject pPickUpGroup;
	List<GameObject> pActivePickUps;
	
	float pFloatPickUpParam;
	int pDefaultLayerMask;
	
	
	void Start () {
		pActivePickUps = new List<GameObject>();
		pPickUpGroup = new GameObject("PickUps");
		pPickUpGroup.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		
		pDefaultLayerMask = 1 << LayerMask.NameToLayer("Default");
		
		// Horde levels place no markers here, and Update also skips recording their pickups.
		if (GameData.hordeLevel) return;
			
		// Get the pickups contained in the level, and disable those already obtained
		Transform[] pickUpSpawns = GameObject.Find("Level" + Data.level).transform.GetComponentsInChildren<Transform>();
		// GetComponentsInChildren also returns the level root's own Transform.
		foreach (Transform curPos in pickUpSpawns) {
			if (curPos.name.IndexOf("PickUp_") >= 0) {
				// Check if this PickUp was already obtained
				if (GameData.player.obtainedPickUps.Contains(curPos.name)) {
					Destroy(curPos.gameObject);
					continue;
				}
				
				// Drops the seven-character PickUp_ prefix.
				string pickUpType = curPos.name.Substring(7);
				
				// Further checks for hidden packages, as they are in the level differently.
				if (pickUpType.StartsWith("HiddenPackage")) {
					// The ID is L, then the level number, then the name from its fifteenth
					// character on, which is the same form Update adds to obtainedHiddenPackages.
					string id = "L" + Data.level + pickUpType.Substring(14); 
					var found = false;
					foreach (DicEntry val in GameData.obtainedHiddenPackages) {
						if (val.s == id) {
							found = true;
							break;
						}
					}
					if (found) continue;
				}
				
				// Breakdown the pickupname, spawn it and
				pickUpType = pickUpType.Substring(0, pickUpType.Length - 4); 
				// The type loses the name's last four characters to pick the prefab, while the
				// full marker name becomes the pickup's name for saving and for the Shadow lookup.
				SpawnPickUp(pickUpType, curPos.name, curPos);
				Destroy(curPos.gameObject);
			}
		}
	}
	
	void Update () {
		// If cheats are enabled, toggle a pickup every letter: B, N, H, K, L, Y
		if (Data.cheats) {
			if (Input.GetKeyDown(KeyCode.B)) {
				Scripts.levelScript.interfaceScript.PickUp("Ammo");
				GameData.player.playerScript.PickUp("Ammo");
			}
			if (Input.GetKeyDown(KeyCode.N)) {
				Scripts.levelScript.interfaceScript.PickUp("Grenades");
				GameData.player.playerScript.PickUp("Grenades");
			}
			if (Input.GetKeyDown(KeyCode.H)) {
				Scripts.levelScript.interfaceScript.PickUp("Health");
				GameData.player.playerScript.PickUp("Health");
			}
			if (Input.GetKeyDown(KeyCode.K)) {
				Scripts.levelScript.interfaceScript.PickUp("CupCake");
				GameData.player.playerScript.PickUp("CupCake");
			}
			if (Input.GetKeyDown(KeyCode.L)) {
				Scripts.levelScript.interfaceScript.PickUp("GodMode");
				GameData.player.playerScript.PickUp("GodMode");
			}
			if (Input.GetKeyDown(KeyCode.Y)) {
				Scripts.levelScript.interfaceScript.PickUp("FlyMode");
				GameData.player.playerScript.PickUp("FlyMode");
			}
		}
		
		// Controls how much the pickups skew over time.
		pFloatPickUpParam += Time.deltaTime * 2.0f;
		// The phase advances 2 radians per second, so one bob takes about 3.14 seconds.
		if (pFloatPickUpParam > pConstPI2) pFloatPickUpParam -= pConstPI2;

		// Set offset to static var
		FloatingPickUpScript.floatOffSet = Mathf.Sin(pFloatPickUpParam) * 0.25f;
		

		GameObject tempPickUp = null;
		string pickUp = string.Empty;
		int numPickups = pActivePickUps.Count;
		if (pickUpsActive) {
			// Iterate over pickups
			for (int i = numPickups - 1; i >= 0; i--) {
				// Going backwards lets RemoveAt drop the current entry without skipping the next;
				// destroyed entries stay in the list and are passed over.
				tempPickUp = pActivePickUps[i];
				if (tempPickUp == null) continue;
				
				// See if player is close enough to pick it up
				if ((tempPickUp.transform.position - GameData.player.playerScript.transform.position).sqrMagnitude <= 2.0f * 2.0f) {
					// Add it to the list of obtained pickups
					if (!GameData.hordeLevel) GameData.player.obtainedPickUps.Add(tempPickUp.name);
					
					// Remove from interfacemanager
					Scripts.interfaceScript.DestroyMapIcon(tempPickUp);
					
					// Send event to HUD and player
					pickUp = tempPickUp.name.Substring(7);
					// Names are matched by substring in this order, and the first word found wins;
					// a name that matches none is still removed without any grant.
					if (pickUp.Contains("Ammo")) {
						Scripts.levelScript.interfaceScript.PickUp("Ammo");
						GameData.player.playerScript.PickUp("Ammo");
					}
					else if (pickUp.Contains("Health")) {
						Scripts.levelScript.interfaceScript.PickUp("Health");
						GameData.player.playerScript.PickUp("Health");
					}
					else if (pickUp.Contains("Grenades")) {
						Scripts.levelScript.interfaceScript.PickUp("Grenades");
						GameData.player.playerScript.PickUp("Grenades");
					}
					else if (pickUp.Contains("HiddenPackage")) {
						// Save the hidden package somewhere other than the usual pickups array
						string id = "L" + Data.level + pickUp.Substring(14);
						// The count covers packages from every level, and the jetpack comes only
						// on the pickup that makes it equal NumHiddenPackages exactly.
						GameData.obtainedHiddenPackages.Add(new DicEntry(id));
						
						// Check if all hidden packages obtained
						if (GameData.obtainedHiddenPackages.Count == Data.Shared["Misc"].d["NumHiddenPackages"].i) {
							// Unlock jetpack
							GameData.player.playerScript.PickUp("Jetpack");
							Scripts.interfaceScript.Message("MessageJetpackText");
						} else {
							Scripts.levelScript.interfaceScript.PickUp("HiddenPackage");
							GameData.player.playerScript.PickUp("HiddenPackage");
						}
					}
					else if (pickUp.Contains("CupCake")) {
						Scripts.levelScript.interfaceScript.PickUp("CupCake");
						GameData.player.playerScript.PickUp("CupCake");
					}
					else if (pickUp.Contains("BFG")) {
						Scripts.levelScript.interfaceScript.PickUp("BFG");
						GameData.player.playerScript.PickUp("BFG");
					}
					else if (pickUp.Contains("SniperRifle")) {
						Scripts.levelScript.interfaceScript.PickUp("SniperRifle");
						GameData.player.playerScript.PickUp("SniperRifle");
					} 
				
					// Looks up the shadow by the name plus Shadow, as set in SpawnPickUp; pickups
					// placed without a ground hit have no shadow.
					Destroy(GameObject.Find(tempPickUp.name + "Shadow"));
					Destroy(tempPickUp);
					pActivePickUps.RemoveAt(i);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns null when the prefab fails to load, and in that case nothing is tracked or given a
	/// map icon.
	/// </summary>
	public GameObject SpawnPickUp(string aPickUpType, string aPickUpName, Transform aTransform) {
		GameObject tempGO = null;
		GameObject tempShadow = null;
		
		// Special case CupCake.
		if (aPickUpType == "CupCake") {
			tempGO = Loader.LoadGameObject("Shared", "Characters/CupCake_Prefab");
			tempGO.AddComponent<CupCakeScript>();
			tempGO.AddComponent<MeshCollider>();
			tempGO.animation.wrapMode = WrapMode.Loop;
			// Integer Random.Range excludes its upper bound, so this plays Idle1 to Idle5.
			tempGO.animation.Play("Idle" + Random.Range(1,6));
			tempGO.transform.rotation = Quaternion.LookRotation(-aTransform.forward);
		} else {
			// Instantiate the pickup
			tempGO = Loader.LoadGameObject("Shared", "PickUps/PickUp_" + aPickUpType + "_Prefab");
			if (tempGO == null) { Debug.LogWarning("Could not instantiate: PickUps/PickUp_" + aPickUpType + "_Prefab"); return null; }
		}
		
		tempGO.name = aPickUpName;
		tempGO.transform.parent = pPickUpGroup.transform;
		
		// Raycast down to place the yellow pick up's
		RaycastHit hits;
		// Casts 10 units down from one unit above the marker, on Default only, so it finds ground
		// up to 9 units below; on a miss the pickup stays at the marker with no shadow.
		if (Physics.Raycast(aTransform.position + Vector3.up, Vector3.down, out hits, 10.0f, pDefaultLayerMask)) {
			tempGO.transform.position = hits.point;
			
			// Create a shadow rotated over the track's normal
			tempShadow = Loader.LoadGameObject("Shared", "PickUps/PickUp_Shadow_Prefab");
			tempShadow.name = tempGO.name + "Shadow";
			// Lifted 0.01 along the hit normal and turned so its forward points along that normal.
			tempShadow.transform.position = hits.point + hits.normal * 0.01f;
			tempShadow.transform.LookAt(hits.point + hits.normal);
			tempShadow.transform.parent = pPickUpGroup.transform;
		} else {
			tempGO.transform.position = aTransform.position;
		}
		
		// Set FloatPickupScript
		if (aPickUpType != "HiddenPackage" && aPickUpType != "CupCake") {
			// Raises the pickup half a unit; hidden packages and cupcakes get neither the float
			// nor the lift.
			tempGO.AddComponent<FloatingPickUpScript>();
			tempGO.transform.position += Vector3.up * 0.5f;
		}
		
		pActivePickUps.Add(tempGO);
		Scripts.interfaceScript.CreateMapIcon(tempGO);
		return tempGO;
	}
}
