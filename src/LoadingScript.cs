/*
 * The loading scene's script: opens every bundle in Data.requiredBundles, notes whether the level
 * is a horde level (its events hold Waves), then loads the "Game" scene.
 */
using UnityEngine;

public class LoadingScript : MonoBehaviour
{
	private void Start()
	{
		foreach(BundleEntry tEntry in Data.requiredBundles)
		{
			Loader.LoadBundle(tEntry);
		}
		Data.requiredBundles.Clear();
		
		GameData.hordeLevel = TriggerManager.GetLevelEvents("Level" + Data.level).ContainsKey("Waves");
		Application.LoadLevel("Game");
	}
}
