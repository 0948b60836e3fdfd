/*
 * Turns the named children of the current level object into hidden triggers and spawn points, and
 * runs a trigger's scripted commands when the player enters it. Level event tables are loaded from
 * a text resource once per level and kept in a static cache, which WaveManager and the enemy
 * caching code also read. Awake must run before Start. Awake removes the triggers the player has
 * already passed, using GameData.player.LastTrigger, and collects the spawners. Start then puts
 * checkpoint markers on the triggers that remain. PlayerEnteredTrigger looks up the trigger's
 * event and dispatches each command, reading any unknown command name as a spawner name.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerManager : MonoBehaviour {

	/// <summary>
	/// Static, so parsed tables survive scene reloads. Keys are "Level" plus the level number, and
	/// each value maps event names such as TriggerA05Easy to their commands.
	/// </summary>
	private static Dictionary<string, Dictionary<string, DicEntry>> pLevelToLevelEvents = new Dictionary<string, Dictionary<string, DicEntry>>();

	private Dictionary<string, DicEntry> pCurrentLevelEvents;
	
	/// <summary>
	/// Keyed by the full object name with its prefix (e.g. Spawner_A), because the command keys in
	/// the event table use that same form.
	/// </summary>
	private Dictionary<string, Transform> pSpawnNameToTransform;
	
	/// <summary>
	/// Triggers kept this run that are not Dead triggers. Only these can receive checkpoint markers
	/// in Start.
	/// </summary>
	private List<Transform> pActiveTriggers;

	/// <summary>
	/// Suffix of the trigger entered most recently. PlayerEnteredTrigger uses it to ignore a second
	/// entry into the same trigger.
	/// </summary>
	private string pLastTriggeredThisLevel = string.Empty;

	// Use this for initialization
	void Awake () {
		EnsureLevelIsParsed( Data.level );
		
		pCurrentLevelEvents = pLevelToLevelEvents["Level" + Data.level];

		pSpawnNameToTransform = new Dictionary<string, Transform>();
		pActiveTriggers = new List<Transform>();
		
		// Searches every descendant, not only direct children. If no object named Level plus the
		// level number exists, this fails with a null reference.
		Transform[] childTransforms = GameObject.Find("Level" + Data.level).transform.GetComponentsInChildren<Transform>();
		int triggerLayer = LayerMask.NameToLayer("Trigger");
		// Bit mask of the Default and Buildings layers, used to snap spawners to the ground below
		// them.
		int spawnerLayers = ( 1 << LayerMask.NameToLayer("Default") )|
							( 1 << LayerMask.NameToLayer("Buildings") );
		
		RaycastHit hit;
		string triggerName = string.Empty;
		foreach ( Transform childTransform in childTransforms ) {
			if ( ( childTransform.name.IndexOf( "Trigger_" ) ) >= 0 ) {
				//Disable the triggers we've already passed;
				triggerName = childTransform.name.Substring( 8 );
				// Names compare as strings, so progress order relies on the naming. With
				// LastTrigger B02, the triggers A07 and B01 are destroyed while B02 and C01 stay.
				// Triggers whose name holds Dead are kept whatever the progress.
				if ( !triggerName.Contains( "Dead" ) && ( triggerName.CompareTo( GameData.player.LastTrigger ) < 0 ) ) {
					Destroy( childTransform.gameObject );
				}	
				else if ( childTransform.renderer != null ) {
					// Only triggers with a renderer become active. Their mesh is reused as a
					// trigger collider on the Trigger layer, and the renderer is then hidden.
					childTransform.gameObject.layer = triggerLayer;
					childTransform.gameObject.AddComponent<MeshCollider>().isTrigger = true;
					childTransform.renderer.enabled = false;

					// Dead triggers still fire, but they stay out of pActiveTriggers and so never
					// get a checkpoint marker.
					if ( !triggerName.Contains( "Dead" ) ) {
						pActiveTriggers.Add(childTransform);
					}
					
				}
			}
			else if ( ( childTransform.name.IndexOf( "Spawner_" ) ) >= 0 ) {
				// Add throws if two spawners anywhere in the level share a name.
				pSpawnNameToTransform.Add( childTransform.name, childTransform );
				// Casts from 1 unit above the spawner down 2 units. On a hit, the spawner moves to
				// 1 unit above the surface, so ground up to 1 unit above or below it is used and
				// anything further away leaves it in place.
				if ( Physics.Raycast( childTransform.position + Vector3.up, Vector3.down, out hit, 2.0f, spawnerLayers ) ) {
					childTransform.position = hit.point + Vector3.up;
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
	string	triggerName = string.Empty;
		//Check All the triggers, and add a checkpoint to the ones that we haven't passed
		foreach ( Transform childTransform in pActiveTriggers ) {
				triggerName = childTransform.name.Substring( 8 );
				// Only triggers strictly later than LastTrigger get a marker, so the trigger
				// reached last gets none. With LastTrigger empty, every active trigger gets one.
				if ( triggerName.CompareTo( GameData.player.LastTrigger ) > 0 ) {
					//This is the next checkpoint, add a marker
					GameObject newCheckPoint = new GameObject("Checkpoint_" + triggerName);
					newCheckPoint.transform.parent = childTransform;
					newCheckPoint.transform.localPosition = Vector3.zero;
				}
		}
	}

	public Transform GetSpawnPointTrigger( string aTriggerIdentifier ) {
		// Searches the whole scene by name, so it only finds triggers that Awake did not destroy.
		// Otherwise it logs a warning and returns null.
		GameObject checkpoint = GameObject.Find("Trigger_" + aTriggerIdentifier);
		if ( checkpoint == null ) {
			Debug.LogWarning( "Trigger_" + aTriggerIdentifier + " was not found on respawn!" );
			return null;
		}
		else {
			return checkpoint.transform;	
		}
	}

	/// <summary>
	/// Receives the collider of a trigger built in Awake. The collider's name is its object's name,
	/// so it must start with Trigger_.
	/// </summary>
	public void PlayerEnteredTrigger( Collider aTriggerCollider ) {
		Debug.Log( aTriggerCollider.name + " has been triggered." );
		//Get the checkpoint
		string triggerName = aTriggerCollider.name.Substring( 8 );
		// Entering the same trigger twice in a row does nothing.
		if ( triggerName.CompareTo( pLastTriggeredThisLevel ) == 0 ) {
			return;
		}
		pLastTriggeredThisLevel = triggerName;
		Transform checkPointMarker = aTriggerCollider.transform.Find("Checkpoint_" + triggerName);
		
		//destroy the check point, to prevent multiple triggering.
		Destroy(aTriggerCollider);	

		// Destroy takes effect at the end of the frame, so the collider's name can still be read
		// here. Removing underscores turns Trigger_A05 into TriggerA05.
		string eventName = aTriggerCollider.name.Replace( "_", string.Empty );
		
		//For easy handling we change the event into a eventNameStr
		string eventNameStr = eventName + "Easy";
		
		// Only the Easy variant of each event is ever run here. If the event is missing, an error
		// is logged and nothing else happens.
		if ( pCurrentLevelEvents.ContainsKey( eventNameStr ) ) {
			string spawnerName = eventName.Substring( 7 );
			foreach ( KeyValuePair<string, DicEntry> thisEvent in pCurrentLevelEvents[eventNameStr].d ) {
				// Each command key is either a fixed command or, by default, the name of a spawner
				// whose value is the enemy type to spawn.
				switch ( thisEvent.Key ) {
				case "Finish":
					Scripts.levelScript.SignalLevelComplete();
					break;
				case "PlayerDeath":
					GameData.player.playerScript.FallToDeath();
				break;
				case "PopUpMessage":
					Scripts.interfaceScript.Message( thisEvent.Value.s );
					break;
				case "SetAnimationSpeed":
					// Both level-5 commands are ignored with a warning in any other level.
					if ( Data.level == 5 ) {
						Scripts.levelScript.SetLevel5AnimationSpeed(thisEvent.Value.f);
					}
					else {
						Debug.LogWarning( "Can only use 'SetAnimationSpeed' in level 5!" );
					}
					break;
				case "LockCameraForward":
					if ( Data.level == 5 ) {
						Scripts.levelScript.SetLevel5CameraLockForward(thisEvent.Value.b);
					}
					else {
						Debug.LogWarning( "Can only use 'SetLevel5CameraLockForward' in level 5!" );
					}
					break;
				case "RemoveGameObject":
					Scripts.levelScript.RemoveObject( thisEvent.Value.s );
					break;
				case "StartCutScene":
					Scripts.levelScript.EnterCutScene( thisEvent.Value.s );
					break;
				case "RemoveEnemiesBeforeTrigger":
					Scripts.levelScript.RemoveEnemiesBeforeTrigger( thisEvent.Value.s );
					break;
				default:
					if ( pSpawnNameToTransform.ContainsKey( thisEvent.Key ) ) {
						//Get the angle;
						float angle = Vector3.Angle( Vector3.forward, pSpawnNameToTransform[thisEvent.Key].forward );
						if ( pSpawnNameToTransform[thisEvent.Key].forward.x < 0.0f ) {
							angle = -angle;
						}
						// Spawner_A gives A, so the trigger is searched for a child named
						// WalkTo_A. If one exists, its position is passed to the enemy as a walk
						// target.
						string walkToName = pSpawnNameToTransform[thisEvent.Key].name.Substring( 8 );
						Transform walkTo = aTriggerCollider.transform.Find( "WalkTo_" + walkToName );
						if ( walkTo != null ) {
							Scripts.levelScript.SpawnNewEnemy( thisEvent.Value.s, 
															  pSpawnNameToTransform[thisEvent.Key].position, 
															  angle, triggerName, walkTo.position );
						}
						else {
							Scripts.levelScript.SpawnNewEnemy( thisEvent.Value.s, 
															  pSpawnNameToTransform[thisEvent.Key].position, 
															  angle, triggerName );
						}
						
					}
					else {
						Debug.LogWarning( "There is no spawner named: " + thisEvent.Key );
					}
					break;
				}
			}
		}
		else {
			Debug.LogError( eventNameStr + " could not be found!" );
		}
	}

	//Will parse a level if it hasn't been already parsed
	private static void EnsureLevelIsParsed( int aLevel ) {
		// Parses each level at most once per run. If the resource is missing, the cast yields null
		// and reading its text throws.
		if ( !pLevelToLevelEvents.ContainsKey( "Level" + aLevel ) ) {
			Dictionary<string, DicEntry> levelEvents = new Dictionary<string, DicEntry>();
			TextAsset txtAsset = Resources.Load( "LevelEvents/Level" + aLevel + "Events" ) as TextAsset;
			//Load the data
			TextLoader.LoadText( txtAsset.text, levelEvents );
			pLevelToLevelEvents.Add( "Level" + aLevel, levelEvents );
		}		
	}
	
	
	//This function will get all enemies for the given level, so that they can be cached
	public static List<string> GetEnemiesUsedInLevel( int aLevel, string aDifficulty ) {
		//Enemies is a set to prevent double enemies
		//The set can only contain a single type, so the string will be the model name, since the model name should be unique
		HashSet<string> enemies = new HashSet<string>();
		
		//Make sure the level is parsed
		EnsureLevelIsParsed( aLevel );
		
		Dictionary<string, DicEntry> levelEvents = pLevelToLevelEvents[ "Level" + aLevel ];
		
		//Check the old level script format
		if ( !levelEvents.ContainsKey( "Waves" ) ) {
			//Enemies of this level as described
			foreach ( KeyValuePair<string, DicEntry> thisEvent in levelEvents ) {
				//We only need one difficulty of the events to determine how many enemies we need to add
				if ( thisEvent.Key.EndsWith( aDifficulty ) ) {
					// Old format: every event whose name ends in the difficulty (for example
					// TriggerA05Easy for Easy) is scanned, so the other difficulties are not read
					// twice.
					foreach ( KeyValuePair<string, DicEntry> thisCommand in thisEvent.Value.d ) {
						switch( thisCommand.Key ) {
							//These are all non enemy commands
							case "Finish":
							case "PlayerDeath":
							case "PopUpMessage":
							case "SetAnimationSpeed":
							case "LockCameraForward":
							case "RemoveGameObject":
							case "StartCutScene":
							case "RemoveEnemiesBeforeTrigger":
							break;
							// Any other key is a spawner, and its value names an enemy type that
							// is looked up in the shared Enemies table.
							default:
								//This could be an enemy
								if ( Data.Shared["Enemies"].d.ContainsKey( thisCommand.Value.s ) ) {
									//Add the model name of this enemy
									enemies.Add( Data.Shared["Enemies"].d[ thisCommand.Value.s].d[ "Model" ].s );	
								}
								else {
									Debug.LogWarning( "Unknown enemy: " + thisCommand.Value.s );
								}
							break;
						}
					}
				}
			}
		}
		else {
			//New format
			foreach ( KeyValuePair<string, DicEntry> waves in levelEvents["Waves"].d	 ) { //Waves
				// New format: Waves maps each wave name to a list that mixes delay integers with
				// Set:Spawnpoint strings. Only the strings matter here, and every wave is scanned
				// whatever the difficulty.
				foreach ( DicEntry thisWave in waves.Value.l ) { //Wave
					if ( thisWave.type == DicEntry.EntryType.STRING ) { //Should always be a string
						string[] waveOptions = thisWave.s.Split(':');
						if ( waveOptions.Length != 2 && waveOptions.Length != 3 ) {
							Debug.LogError( "Format of entry not correct, should be: <SET>:<SPAWNPOINT> where spawnpoint is A or B or C, etc.");
						}
						else {
							if ( waveOptions[0].StartsWith( "PickUp_" ) ) {//Ignore this one, its a pickup
								continue;
							}
							// Each set names a list of enemy types. Sets missing from EnemySet are
							// skipped without a warning.
							if ( Data.Shared["EnemySet"].d.ContainsKey( waveOptions[0] ) ) {
								foreach ( DicEntry enemyName in Data.Shared["EnemySet"].d[ waveOptions[0] ].l ) { //Enemy
									if ( enemyName.type == DicEntry.EntryType.STRING ) { //Should always be a string
										//This could be an enemy
										if ( Data.Shared["Enemies"].d.ContainsKey( enemyName.s ) ) {
											//Add the model name of this enemy
											enemies.Add( Data.Shared["Enemies"].d[ enemyName.s ].d[ "Model" ].s );	
										}
										else {
											Debug.LogWarning( "Unknown enemy: " + enemyName.s );
										}
									}
								}
							}
						}
					}
				}
			}
		}
		// The HashSet keeps each model once, so two sets that both use a model yield one entry.
		return enemies.ToDynList<string>();
	}

	public static Dictionary<string, DicEntry> GetLevelEvents( string aLevelName ) {
		// Only the current level is parsed here, so aLevelName must name that level or one already
		// parsed; otherwise the lookup throws KeyNotFoundException.
		EnsureLevelIsParsed( Data.level );
		
		return pLevelToLevelEvents[aLevelName];
	}
}
