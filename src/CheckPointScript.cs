/*
 * Makes a proximity checkpoint. Each frame it compares the player's squared distance with a
 * configured range, and on first entry it records progress, awards score by difficulty, stores
 * respawn data and moves the map icon on to the next checkpoint. Checkpoints whose ID is below the
 * player's nextCheckPoint count as already passed and only show a glow. The ID is the last
 * character of the parent object's name.
 */
using UnityEngine;

public class CheckpointScript : MonoBehaviour
{
	private GameObject pPlayer;
	/// <summary>
	/// Compared against a squared distance, so a range of 4 means within 2 units.
	/// </summary>
	private int pRange = 1;
	
	public bool isActivated = false;
	private int pCheckpointID;
	
	private void Start()
	{
		KGFUtility.SetLayerRecursively(this.gameObject, GameData.buildingsLayer);
		
		pRange = Data.Shared["Checkpoint"].d["Range"].i;
		
		// Only one digit is read: a parent named "Checkpoint12" yields 2, and a non-digit makes
		// int.Parse throw.
		pCheckpointID = int.Parse(this.transform.parent.name.Substring(this.transform.parent.name.Length - 1, 1));
	
		isActivated = pCheckpointID < GameData.player.nextCheckPoint;
		
		if(isActivated)
		{
			SpawnGlowObject();
		}
	}

	private void Update()
	{
		if(pPlayer == null) pPlayer = GameData.player.playerScript.gameObject;
	
		if(!isActivated)
		{
			// nextCheckPoint moved past this ID without this object's Activate, so the checkpoint
			// only glows and drops its icon, with no score.
			if(pCheckpointID < GameData.player.nextCheckPoint)
			{
				isActivated = true;
				Scripts.interfaceScript.DestroyMapIcon(this.transform.parent.gameObject);
				SpawnGlowObject();
			}
			else
			{
				float distance = Vector3.SqrMagnitude(pPlayer.transform.position - transform.position);
		
				if(distance <= pRange)
				{
					Activate();
				}
			}
		}
	}
	
	private void SpawnGlowObject()
	{
		GameObject lGlowObject = Loader.LoadGameObject("Shared", "GumballMachineGlow_Prefab");
		lGlowObject.transform.parent = this.transform;
		lGlowObject.transform.localPosition = Vector3.zero;
		lGlowObject.transform.localRotation = Quaternion.identity;
	}
	
	private void Activate()
	{
		// Raising nextCheckPoint makes every lower-numbered checkpoint mark itself passed in its
		// own Update.
		GameData.player.nextCheckPoint = pCheckpointID + 1;
		
		// Any other difficulty string awards nothing.
		switch(GameData.difficulty)
		{
		case "Easy": GameData.player.score += 1000; break;
		case "Average": GameData.player.score += 2500; break;
		case "Difficult": GameData.player.score += 5000; break;
		case "Heroic": GameData.player.score += 10000; break;
		}
		
		isActivated = true;
		
		// Uses the previous LastTrigger, before it is replaced from the level's checkpoint config
		// below.
		Scripts.levelScript.RemoveEnemiesBeforeTrigger(GameData.player.LastTrigger);
		
		SpawnGlowObject();
		
		GameData.player.LastTrigger = Data.Shared["LevelCheckpoints"].d["Level" + Data.level].d[this.transform.parent.name].s;
		
		// The pickup notice is skipped when lastCheckpoint already names this checkpoint's
		// respawn.
		if(GameData.lastCheckpoint != (this.transform.parent.name + "Respawn"))
		{
			Scripts.levelScript.interfaceScript.PickUp("Checkpoint");
		}
		
		// Level 5 saves the path animation's time and speed instead of a respawn name, and its
		// first checkpoint rewinds 0.4 s.
		if(Data.level == 5)
		{
			//Dirty hack for timing of respawn
			AnimationState lAnimationState = GameObject.Find("Level5").animation["PathAnimation"];
		
			GameData.level5CheckpointAnimationTime = lAnimationState.time;
			GameData.level5CheckpointAnimationSpeed = lAnimationState.speed;
			GameData.player.lastCheckPointScore = GameData.player.score;
			
			if(this.name == "Level5Checkpoint1")
				GameData.level5CheckpointAnimationTime -= 0.4f;
		}
		else
		{
			GameData.lastCheckpoint = this.transform.parent.name + "Respawn";
			GameData.player.lastCheckPointScore = GameData.player.score;
		
			Scripts.interfaceScript.DestroyMapIcon(this.transform.parent.gameObject);
		
			// Only checkpoints numbered below 4 get a map icon for the next one.
			if(GameData.player.nextCheckPoint < 4)
			{
				GameObject lNewCheckpoint = GenericFunctionsScript.Search(GameObject.Find("Level" + Data.level).transform, "Level" + Data.level + "Checkpoint" + GameData.player.nextCheckPoint).gameObject;
				Scripts.interfaceScript.CreateMapIcon(lNewCheckpoint);
			}
		}
	}
	
	public static void CreateNextCheckpointMapIcon()
	{
		if(GameData.player.nextCheckPoint < 4)
		{
			GameObject lNewCheckpoint = GenericFunctionsScript.Search(GameObject.Find("Level" + Data.level).transform, "Level" + Data.level + "Checkpoint" + GameData.player.nextCheckPoint).gameObject;
			Scripts.interfaceScript.CreateMapIcon(lNewCheckpoint);
		}
	}
}
