using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The game's core classes at work: the save, the fades, the copied spawn lists, the medals and the sounds.
public class CoreTests : IDisposable
{
	private readonly string pSaveFolder = Path.Combine(Path.GetTempPath(), "CoreTests-" + Guid.NewGuid().ToString("N"));

	// A fresh, empty folder for the save (Runtime.Reset puts the default back).
	private void UseFreshSaveFolder()
	{
		Directory.CreateDirectory(pSaveFolder);
		Application.persistentDataPath = pSaveFolder;
	}

	public void Dispose()
	{
		if (Directory.Exists(pSaveFolder))
			Directory.Delete(pSaveFolder, true);
	}

	[Fact]
	public void ASaveIsRestoredOnTheNextLoad()
	{
		Runtime.Reset();
		Data.Reset();
		UseFreshSaveFolder();
		GameData.Init();
		GameData.CopyFromGlobalsToGameData();

		Data.music = false;
		GameData.player.obtainedWeapons.Add("Sniper");
		UserData.Save();

		Data.Reset();
		GameData.Init();
		GameData.CopyFromGlobalsToGameData();
		Assert.False(Data.music);
		Assert.True(Data.sfx);
		Assert.Equal(new[] { "SubMachineGun", "Shotgun", "RocketLauncher", "Sniper" }, GameData.player.obtainedWeapons);

		// Restoring again does not add the weapons a second time.
		GameData.CopyFromGlobalsToGameData();
		Assert.Equal(4, GameData.player.obtainedWeapons.Count);
	}

	[Fact]
	public void ASaveFromBeforeAKeyExistedKeepsThatKeysFirstRunValue()
	{
		Runtime.Reset();
		Data.Reset();
		UseFreshSaveFolder();
		File.WriteAllText(UserData.SavePath, "Globals {\n\tDifficulty = \"Heroic\"\n}\nOptions {\n\tSFX = false\n}\n");
		GameData.Init();
		GameData.CopyFromGlobalsToGameData();
		Assert.Equal("Heroic", GameData.difficulty);
		Assert.Equal("CandyCosplay", GameData.playerModel);
		Assert.False(Data.sfx);
		Assert.True(Data.music);
	}

	[Fact]
	public void AFadeCallsItsStepWhenItEndsAndNotBefore()
	{
		Runtime.Reset();
		Data.Reset();
		UseFreshSaveFolder();
		bool loadingBuilt = false;
		Runtime.RegisterScene("Loading", () => loadingBuilt = true);

		// The menu's start (settings, save, audio manager, GameData), then the interface that the fade's step calls.
		new GameObject("Menu").AddComponent<MenuScript>();
		new GameObject("Localization").AddComponent<Localization>();
		GameObject ui = new GameObject("Interface");
		ui.SetActive(false);
		InterfaceScript iface = ui.AddComponent<InterfaceScript>();
		iface.interfaceCamera = new GameObject("InterfaceCamera");
		iface.interfaceAnchor = new GameObject("InterfaceAnchor");
		iface.enabled = false;   // only its Awake (which registers it) is needed
		ui.SetActive(true);
		Assert.Same(iface, Scripts.interfaceScript);

		// Real time: the fade also ends while the game stands still.
		Time.timeScale = 0f;
		GenericFunctionsScript.Fade("FromZeroToBlackStartGame");
		Runtime.RunSeconds(0.9f);
		Assert.Equal("Menu", Data.scene);
		Assert.False(loadingBuilt);

		Runtime.RunSeconds(0.2f);
		Assert.Equal("Level", Data.scene);
		Assert.True(loadingBuilt);
		Assert.Contains(Data.requiredBundles, b => b.name == "Level1");
	}

	[Fact]
	public void CopiedSetsAndWavesAreUsedUpWithoutChangingTheSettings()
	{
		Runtime.Reset();
		Data.Reset();
		Data.level = 6;
		new GameObject("Level6");   // no WalkTo_A: the spawner drops its enemies (with a warning) and counts its delays down

		// A spawner adds the walk-to target to each enemy of its copy of the set; the horde level's first wave
		// counts its delays down on its copy.
		SpawnerScript spawner = new GameObject("Spawner_A").AddComponent<SpawnerScript>();
		spawner.SpawnSet("HordeLeprechauns", "A");
		WaveManager waves = new GameObject("WaveManager").AddComponent<WaveManager>();
		waves.Initialize(null);
		Runtime.Step();
		waves.StartNextWave();
		Runtime.RunSeconds(3.5f);
		Assert.True(spawner.HasNothingToDo());
		Assert.True(waves.IsWaveDone());

		List<DicEntry> set = Data.Shared["EnemySet"].d["HordeLeprechauns"].l;
		Assert.Equal(5, set.Count);
		Assert.Equal("Leprechaun", set[0].s);
		Assert.Equal(500, set[1].i);
		List<DicEntry> wave1 = TriggerManager.GetLevelEvents("Level6")["Waves"].d["Wave1"].l;
		Assert.Equal(4, wave1.Count);
		Assert.Equal(1000, wave1[0].i);
		Assert.Equal("HordeLeprechauns:A", wave1[1].s);
	}

	[Fact]
	public void TheMedalHookKeepsTheBestValueUpToItsTarget()
	{
		Runtime.Reset();
		Data.Reset();
		UseFreshSaveFolder();
		GameData.Init();
		GameData.Start();
		MedalsBaseManager medals = Scripts.medalsManager;
		int score150 = (int)MedalsManager.Medal.SCORE150INONERUN;

		medals.UpdateMedal(score150, 90, "");
		medals.UpdateMedal(score150, 60, "");
		Assert.Equal("90 / 150", medals.GetMedalProgression(score150));
		Assert.False(medals.IsMedalObtained(score150));

		medals.UpdateMedal(score150, 200, "");
		Assert.Equal("150 / 150", medals.GetMedalProgression(score150));
		Assert.True(medals.IsMedalObtained(score150));
		Assert.Equal(150, Data.GetGlobals()["MedalProgression"].d["Medal4"].i);   // in the saved globals
	}

	[Fact]
	public void ASoundStartedUnderANameIsFoundMutedAndStoppedByThatName()
	{
		Runtime.Reset();
		Data.Reset();
		AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
		AudioSource jetpack = audio.PlaySFX("Player/PlayerJetPack", 1f, -1);
		audio.PlayMusic("Menu", 0.6f, -1);

		Assert.Same(jetpack, audio.GetSound("PlayerJetPack"));
		audio.MuteSFX(true);
		Assert.True(jetpack.mute);
		Assert.False(audio.GetSound("Menu").mute);
		Assert.False(audio.PlaySFX("Misc/Rollover").mute);   // later ones follow the SFX option

		audio.StopSound("PlayerJetPack");
		Runtime.Step();
		Assert.Null(audio.GetSound("PlayerJetPack"));
		Assert.True(jetpack == null);
		Assert.NotNull(audio.GetSound("Menu"));
	}

	[Fact]
	public void AFinishedOneShotIsDroppedWhileALoopPlaysOn()
	{
		Runtime.Reset();
		Data.Reset();
		AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
		audio.PlaySFX("Misc/Rollover");
		audio.PlaySFX("Player/PlayerJetPack", 1f, -1);

		Runtime.RunSeconds(1.1f);   // the clips are 1 s long
		Assert.Null(audio.GetSound("Rollover"));
		Assert.NotNull(audio.GetSound("PlayerJetPack"));
		Assert.Single(audio.GetComponents<AudioSource>());
	}
}
