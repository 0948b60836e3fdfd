/*
 * Runs a level's enemy and pickup waves from the Waves and Settings tables that TriggerManager
 * loads. Initialize must be called before the waves start, since it resets the wave counter and
 * reads the tables. Start then adds a SpawnerScript to each spawner and records the pickup spots.
 * StartNextWave picks the next wave, in order up to RandomizeWavesAfterWave and at random after
 * it. Update then works through that wave's entries, waiting on delay integers and sending
 * Set:Spawnpoint strings to spawners or the pickup manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveManager : MonoBehaviour {

	private PickUpManager pPickUpManager;

	private List<DicEntry> pWaveInfo;
	private Dictionary<string, SpawnerScript> pNameToSpawner;
	private Dictionary<string, Transform> pNameToPickUpSpot;
	
	private Dictionary<string, DicEntry> pWaves;
	private Dictionary<string, DicEntry> pSettings;
	
	//After which wave should the waves be randomized?
	private int pRandomizeWavesAfterWave;
	/// <summary>
	/// Number of waves numbered above pRandomizeWavesAfterWave; the random phase picks from this
	/// pool.
	/// </summary>
	private int pRandomWavesCount;
	
	//The actual wave that will be used.
	//When randomization is off, it will be the same as the nextWave index,
	//But when randomization is on, it will be the next wave
	//E.g. Waves 1,2,3 are fixed, and 4,5,6,7 are random.
	//nextWave = 5, this means that wave 4 just started
	//actualWave could be = 6, which means that Wave6 will be used, even though it is the second random wave
	private int pActualWave;

	// Use this for initialization
	public void Initialize (PickUpManager aPickUpManager) {
		pPickUpManager = aPickUpManager;
		
		GameData.currentWave = 0;
		pActualWave = 0;
		
		pWaveInfo = new List<DicEntry>();
		
		Dictionary<string, DicEntry> LevelEvents = TriggerManager.GetLevelEvents("Level" + Data.level);
		pWaves = LevelEvents["Waves"].d;		
		pSettings = LevelEvents["Settings"].d;
		pRandomizeWavesAfterWave = pSettings["RandomizeWavesAfterWave"].i;
		
		pRandomWavesCount = 0;
		int waveIndex = 0;
		foreach ( string waveName in pWaves.Keys ) {
			// Keys must be Wave followed by a number, so Wave12 gives 12. Any other key makes
			// int.Parse throw.
			waveIndex = int.Parse( waveName.Substring( 4 ) );
			if ( waveIndex > pRandomizeWavesAfterWave ) {
				pRandomWavesCount++;
			}
		}
	}
	
	void Start () {
		pNameToSpawner = new Dictionary<string, SpawnerScript>();
		pNameToPickUpSpot = new Dictionary<string, Transform>();
		
		GameObject level = GameObject.Find( "Level" + Data.level );
		// Only direct children of the level object are checked. Names are stored without their
		// prefix, so Spawner_A becomes A and PickUp_B becomes B.
		foreach ( Transform child in level.transform ) {
			int indexOfPrefix = child.name.IndexOf( "Spawner_" );
			if ( indexOfPrefix >= 0 ) {
				SpawnerScript thisSpawner = child.gameObject.AddComponent<SpawnerScript>();
				pNameToSpawner.Add( child.name.Substring( 8 ), thisSpawner );
			} 
			else {
				indexOfPrefix = child.name.IndexOf( "PickUp_" );
				if ( indexOfPrefix >= 0 ) {
					pNameToPickUpSpot.Add( child.name.Substring( 7 ), child );
				}
			}
		}
	}
	
	public void StartNextWave() {
		GameData.currentWave++;
		if ( GameData.currentWave > pRandomizeWavesAfterWave ) {
			// Worked case: a threshold of 3 with Waves 4 to 7 gives a count of 4. Random.Range on
			// ints excludes its max, so the step is 1 to 3. From actual wave 5, a step of 3 gives
			// 8; minus 4 is 4, mod 4 is 0, plus 4 selects Wave4. With more than one random wave, a
			// step below the count never repeats the previous random wave.
			pActualWave += Random.Range( 1, pRandomWavesCount );
			pActualWave -= pRandomizeWavesAfterWave + 1; //Start from the first wave after randomization
			pActualWave = pActualWave % pRandomWavesCount; //Make sure it wraps around to the start when at the end
			pActualWave += pRandomizeWavesAfterWave + 1; //Let the wave start from the last non randomized wave again.
		}
		else {
			pActualWave = GameData.currentWave;
		}
		Debug.Log( "Starting next wave: " + GameData.currentWave + " Actual wave: " + pActualWave );
		// Throws if no wave with that number exists. Update consumes pWaveInfo by removing entries
		// and counting delays down.
		pWaveInfo = GenericFunctionsScript.CopyList( pWaves["Wave" + pActualWave].l );
	}
	
	/// <summary>
	/// Returns true only when every entry is used up and every spawner reports nothing left to do.
	/// </summary>
	public bool IsWaveDone() {
		if ( pWaveInfo.Count == 0 ) {
			foreach ( SpawnerScript spawner in pNameToSpawner.Values ) {
				if ( !spawner.HasNothingToDo() ) {
					return false;
				}
			}
			return true;
		}
		return false;
	}

	// Update is called once per frame
	void Update () {
		// Null until Initialize runs, so Update does nothing before then.
		if ( pWaveInfo != null ) {
			if ( pWaveInfo.Count > 0 ) {
				DicEntry thisEntry = pWaveInfo[0];

				switch ( thisEntry.type ) {
					case DicEntry.EntryType.INT:
						// Integer entries are delays in milliseconds that hold up the queue. At 16
						// ms per frame, a 500 delay loses 16 each frame (the cast truncates) and
						// clears after 32 frames.
						thisEntry.i -= (int)( Time.deltaTime * 1000.0f );
						if ( thisEntry.i <= 0 ) {
							pWaveInfo.RemoveAt(0);
						}
					break;
					case DicEntry.EntryType.STRING:
						string[] options = thisEntry.s.Split( ':' );
						if ( options.Length != 2 && options.Length != 3 ) {
							Debug.LogError( "Format of entry not correct, should be: <SET>:<SPAWNPOINT> where spawnpoint is A or B or C, etc.");
						}
						else {
							// PickUp_Name:Spot spawns pickup Name at spot Spot, unless the spot
							// already holds a child.
							if ( options[0].StartsWith( "PickUp_" ) ) {
								//Spawn a pickup
								if ( pNameToPickUpSpot.ContainsKey( options[1] ) ) {
									//If there is already a child git an existing pickup, don't do anything
									if ( pNameToPickUpSpot[ options[1] ].GetChildCount() == 0 ) {
										//Spawn the actual pickup
										GameObject pickUp = pPickUpManager.SpawnPickUp( options[0].Substring( 7 ), 
																					    options[0] + "_001", //Naming the pickup up ID 1. There will never be multiple pickups on a level
																						pNameToPickUpSpot[ options[1] ] );
										//Make the pickup a child of the spawn spot, so that it has a reference of where it was
										pickUp.transform.parent = pNameToPickUpSpot[ options[1] ];
	
										//Spawn the pickup effect slightly above the pickup
										GameObject pickUpEffect = Loader.LoadGameObject( "Shared", "Effects/SpawnPickUp_Prefab" );
										pickUpEffect.transform.position = pickUp.transform.position + Vector3.up;
										// The spawn effect is removed once its particle system's
										// duration has passed.
										Destroy( pickUpEffect, pickUpEffect.particleSystem.duration );
									}
									else {
										Debug.Log( "Didn't spawn pickup cause spot is taken" );	
									}
								}
								else {
									Debug.LogError( "PickUp spot PickUp_" + options[1] + " was not found!" );	
								}
							}
							else if ( pNameToSpawner.ContainsKey( options[1] ) ) {
								if ( options.Length == 2 ){
									pNameToSpawner[ options[1] ].SpawnSet( options[0] );
								} else {
									pNameToSpawner[ options[1] ].SpawnSet( options[0] , options[2] );
								}
								
							}
						}
						// Every string entry, malformed ones included, is removed after one
						// attempt, so at most one string runs per frame.
						pWaveInfo.RemoveAt(0);
					break;
					default:
						// Any entry other than an integer or a string stops the wave with an
						// exception.
						throw new UnityException( "Unknown entry in list Wave " + pActualWave );
				}
			}
		}
	}
}
