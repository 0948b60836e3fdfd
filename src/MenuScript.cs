/*
 * The menu's own script, behind Scripts.menuScript. The first time the menu comes up it starts the
 * game: the settings and the save are loaded, the audio manager that is kept across scene loads is
 * made, and GameData is set up. StartGame begins a new run and goes to the level through the
 * loading scene.
 */
using UnityEngine;

public class MenuScript : MonoBehaviour
{
	private void Awake()
	{
		Scripts.menuScript = this;
		
		// Only once: the audio manager outlives every later scene load.
		if(Scripts.audioManager == null)
		{
			GameObject tAudioManager = new GameObject("AudioManager");
			DontDestroyOnLoad(tAudioManager);
			tAudioManager.AddComponent<AudioListener>();
			Scripts.audioManager = tAudioManager.AddComponent<AudioManager>();
			
			GameData.Init();
			GameData.CopyFromGlobalsToGameData();
			GameData.Start();
			Scripts.audioManager.MuteMusic(!Data.music);
			Scripts.audioManager.MuteSFX(!Data.sfx);
		}
	}
	
	public void StartGame()
	{
		GameData.player.NewGame();
		Data.newRun = true;
		Data.scene = "Level";
		// GameData.Start adds the shared and level bundles for the loading scene.
		GameData.Start();
		Scripts.audioManager.StopAllSounds();
		Application.LoadLevel("Loading");
	}
}
