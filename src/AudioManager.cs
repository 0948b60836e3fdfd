/*
 * Plays the game's sound effects and music and keeps one list of what is playing, by name: the clip
 * name without its folder ("Player/PlayerJetPackStop" is "PlayerJetPackStop"), music by its name
 * ("Menu", "Level3"). Each sound gets its own AudioSource, on the object it is played at or else on
 * the manager's own object. A loop count of -1 loops until stopped; 0 or 1 plays once, and a
 * finished one-shot is removed. Shared sounds come from the "Shared" bundle by path, character
 * sounds from their bundle as "<name>_SFX", music from "Music/<name>" in "Shared" or the given
 * bundle. The manager's object is kept across scene loads by whoever creates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
	// One started sound.
	private class Sound
	{
		public string key;
		public AudioSource source;
		public bool music;
		public bool loop;
	}
	
	private List<Sound> pSounds = new List<Sound>();
	private bool pMusicMuted = false;
	
	private void Awake()
	{
		Scripts.audioManager = this;
	}
	
	private void Update()
	{
		// Finished one-shots go; loops stay until stopped by name, since callers keep some of them
		// stopped and play them again later.
		for(int i = pSounds.Count - 1; i >= 0; i--)
		{
			Sound lSound = pSounds[i];
			if(lSound.source == null)
			{
				pSounds.RemoveAt(i);
			}
			else if(!lSound.loop && !lSound.source.isPlaying)
			{
				Destroy(lSound.source);
				pSounds.RemoveAt(i);
			}
		}
	}
	
	#region Sound effects
	
	// "Folder/Clip" from the shared bundle.
	public AudioSource PlaySFX(string aPath)
	{
		return PlaySFX(aPath, 1.0f, 0, null);
	}
	
	public AudioSource PlaySFX(string aPath, GameObject aAt)
	{
		return PlaySFX(aPath, 1.0f, 0, aAt);
	}
	
	public AudioSource PlaySFX(string aPath, float aVolume)
	{
		return PlaySFX(aPath, aVolume, 0, null);
	}
	
	public AudioSource PlaySFX(string aPath, float aVolume, int aLoops)
	{
		return PlaySFX(aPath, aVolume, aLoops, null);
	}
	
	public AudioSource PlaySFX(string aPath, float aVolume, int aLoops, GameObject aAt)
	{
		AudioClip lClip = Loader.LoadAudio("Shared", aPath);
		if(lClip == null)
		{
			Debug.LogWarning("AudioManager: no sound Shared/" + aPath);
			return null;
		}
		return Play(KeyFromPath(aPath), lClip, aVolume, aLoops, aAt, false);
	}
	
	// Clip "<name>_SFX" from a character's bundle.
	public AudioSource PlaySFX(string aBundle, string aName)
	{
		return PlaySFX(aBundle, aName, 1.0f, 0, null);
	}
	
	public AudioSource PlaySFX(string aBundle, string aName, GameObject aAt)
	{
		return PlaySFX(aBundle, aName, 1.0f, 0, aAt);
	}
	
	public AudioSource PlaySFX(string aBundle, string aName, float aVolume)
	{
		return PlaySFX(aBundle, aName, aVolume, 0, null);
	}
	
	public AudioSource PlaySFX(string aBundle, string aName, float aVolume, int aLoops)
	{
		return PlaySFX(aBundle, aName, aVolume, aLoops, null);
	}
	
	public AudioSource PlaySFX(string aBundle, string aName, float aVolume, int aLoops, GameObject aAt)
	{
		AudioClip lClip = Loader.LoadAudio(aBundle, aName + "_SFX");
		if(lClip == null)
		{
			Debug.LogWarning("AudioManager: no sound " + aBundle + "/" + aName + "_SFX");
			return null;
		}
		return Play(aName, lClip, aVolume, aLoops, aAt, false);
	}
	
	#endregion
	
	#region Music
	
	// Music from the shared bundle: same as PlayMusic("Shared", aName, ...).
	public AudioSource PlayMusic(string aName, float aVolume)
	{
		return PlayMusic("Shared", aName, aVolume, 0);
	}
	
	public AudioSource PlayMusic(string aName, float aVolume, int aLoops)
	{
		return PlayMusic("Shared", aName, aVolume, aLoops);
	}
	
	public AudioSource PlayMusic(string aBundle, string aName, float aVolume, int aLoops)
	{
		AudioClip lClip = Loader.LoadAudio(aBundle, "Music/" + aName);
		if(lClip == null)
		{
			Debug.LogWarning("AudioManager: no music " + aBundle + "/Music/" + aName);
			return null;
		}
		return Play(aName, lClip, aVolume, aLoops, null, true);
	}
	
	#endregion
	
	#region By name
	
	/// <summary>
	/// The latest sound started under that name that is still playing, else null.
	/// </summary>
	public AudioSource GetSound(string aKey)
	{
		for(int i = pSounds.Count - 1; i >= 0; i--)
		{
			Sound lSound = pSounds[i];
			if(lSound.key == aKey && lSound.source != null && lSound.source.isPlaying)
				return lSound.source;
		}
		return null;
	}
	
	// Stops and removes every sound started under that name.
	public void StopSound(string aKey)
	{
		for(int i = pSounds.Count - 1; i >= 0; i--)
		{
			if(pSounds[i].key == aKey)
				Remove(i);
		}
	}
	
	// Music included.
	public void StopAllSounds()
	{
		for(int i = pSounds.Count - 1; i >= 0; i--)
		{
			Remove(i);
		}
	}
	
	public void StopAllMusic()
	{
		for(int i = pSounds.Count - 1; i >= 0; i--)
		{
			if(pSounds[i].music)
				Remove(i);
		}
	}
	
	// Absolute volume for the music that is playing now.
	public void SetMusicVolume(float aVolume)
	{
		foreach(Sound lSound in pSounds)
		{
			if(lSound.music && lSound.source != null)
				lSound.source.volume = aVolume;
		}
	}
	
	// Also holds for music started later.
	public void MuteMusic(bool aMute)
	{
		pMusicMuted = aMute;
		foreach(Sound lSound in pSounds)
		{
			if(lSound.music && lSound.source != null)
				lSound.source.mute = aMute;
		}
	}
	
	// The sound effects playing now; those started later follow the SFX option, so the pause mutes the
	// game's sounds while its own clicks are heard.
	public void MuteSFX(bool aMute)
	{
		foreach(Sound lSound in pSounds)
		{
			if(!lSound.music && lSound.source != null)
				lSound.source.mute = aMute;
		}
	}
	
	#endregion
	
	private AudioSource Play(string aKey, AudioClip aClip, float aVolume, int aLoops, GameObject aAt, bool aMusic)
	{
		GameObject lOwner = gameObject;
		if(aAt != null)
			lOwner = aAt;
		
		AudioSource lSource = lOwner.AddComponent<AudioSource>();
		lSource.clip = aClip;
		lSource.volume = aVolume;
		lSource.loop = aLoops < 0;
		if(aMusic)
			lSource.mute = pMusicMuted;
		else
			lSource.mute = !Data.sfx;
		lSource.Play();
		
		Sound lSound = new Sound();
		lSound.key = aKey;
		lSound.source = lSource;
		lSound.music = aMusic;
		lSound.loop = lSource.loop;
		pSounds.Add(lSound);
		
		return lSource;
	}
	
	private void Remove(int aIndex)
	{
		AudioSource lSource = pSounds[aIndex].source;
		pSounds.RemoveAt(aIndex);
		if(lSource != null)
		{
			lSource.Stop();
			Destroy(lSource);
		}
	}
	
	// "Player/PlayerJetPackStop" -> "PlayerJetPackStop"
	private static string KeyFromPath(string aPath)
	{
		int lSlash = aPath.LastIndexOf('/');
		if(lSlash < 0)
			return aPath;
		return aPath.Substring(lSlash + 1);
	}
}
