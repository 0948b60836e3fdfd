/*
 * Spawns enemies from a queue of copied set entries, handling at most one entry per frame, at this
 * object's position and yaw. Integer entries are millisecond delays counted down before the queue
 * advances. String entries name an enemy, optionally followed by ':' and a WalkTo point that is
 * looked up under the level object.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnerScript : MonoBehaviour
{
	GameObject pLevelGO;
	List<DicEntry> pSpawnQueue = new List<DicEntry>();
	
	float pAngle;
	
	void Start()
	{
		pLevelGO = GameObject.Find("Level" + Data.level);
		
		pAngle = Vector3.Angle(Vector3.forward, transform.forward);
		// Angle alone is 0 to 180; negating it when forward points toward negative x gives a
		// signed yaw, so forward (-1,0,0) gives -90.
		if(transform.forward.x < 0) pAngle = -pAngle;
	}
	
	void Update()
	{
		if(pSpawnQueue.Count > 0)
		{
			DicEntry entry = pSpawnQueue[0];
			switch(entry.type)
			{
				case DicEntry.EntryType.INT:
					// At a deltaTime of 0.016, this subtracts 16; the entry is a copy, so the
					// shared set is unchanged.
					entry.i -= (int)(Time.deltaTime*1000f);
					if(entry.i <= 0)
						pSpawnQueue.RemoveAt(0);
					break;
				case DicEntry.EntryType.STRING:
					string[] split = entry.s.Split(':');
					if(split.Length == 1)
					{
						Scripts.levelScript.SpawnNewEnemy(entry.s, transform.position, pAngle, string.Empty);
					}
					else
					{
						Transform walkTo = pLevelGO.transform.Find("WalkTo_" + split[1]);
						if(walkTo != null)
						{
							Scripts.levelScript.SpawnNewEnemy(split[0], transform.position, pAngle, string.Empty, walkTo.position);
						}
						else
						{
							// The entry is still removed below, so a missing WalkTo point drops
							// that enemy.
							Debug.LogWarning("Did not find 'WalkTo_" + split[1] + "' object, enemy not spawned!");
						}
					}
					pSpawnQueue.RemoveAt(0);
					break;
				default: throw new UnityException("Unknown entry in spawn queue");
			}
		}
	}
	
	public void SpawnSet(string aSet)
	{
		pSpawnQueue.AddRange(GenericFunctionsScript.CopyList(Data.Shared["EnemySet"].d[aSet].l));
	}
	
	public void SpawnSet(string aSet, string aWalkTo)
	{
		List<DicEntry> copy = GenericFunctionsScript.CopyList(Data.Shared["EnemySet"].d[aSet].l);
		foreach(DicEntry entry in copy)
		{
			if(entry.type == DicEntry.EntryType.STRING)
				entry.s = entry.s + ":" + aWalkTo;
		}
		pSpawnQueue.AddRange(copy);
	}
	
	public bool HasNothingToDo()
	{
		return pSpawnQueue.Count == 0;
	}
}
