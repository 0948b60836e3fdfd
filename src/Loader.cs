/*
 * Gets the game's art from the asset bundles: each bundle is opened once and kept. A bundle gives
 * the same asset each time, so materials and textures are shared like in the editor. Game objects
 * come back as new scene instances of the bundle's template ("Name(Clone)"); the caller moves,
 * renames or destroys them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Loader
{
	private static Dictionary<string, AssetBundle> pBundles = new Dictionary<string, AssetBundle>();
	
	/// <summary>
	/// Opens the bundle of a required-bundle entry ahead of use (the loading scene).
	/// </summary>
	public static void LoadBundle(BundleEntry aEntry)
	{
		GetBundle(aEntry.name);
	}
	
	public static GameObject LoadGameObject(string aBundle, string aPath)
	{
		GameObject lTemplate = LoadAsset(aBundle, aPath, typeof(GameObject)) as GameObject;
		if(lTemplate == null)
		{
			Debug.LogWarning("GameObject " + aPath + " not found in bundle " + aBundle);
			return null;
		}
		return Object.Instantiate(lTemplate) as GameObject;
	}
	
	// The bundle's own material, not a copy: changes reach everything that uses it.
	public static Material LoadMaterial(string aBundle, string aPath)
	{
		return LoadAsset(aBundle, aPath, typeof(Material)) as Material;
	}
	
	public static PhysicMaterial LoadPhysicMaterial(string aBundle, string aPath)
	{
		return LoadAsset(aBundle, aPath, typeof(PhysicMaterial)) as PhysicMaterial;
	}
	
	// A Texture2D, so the light maps can be read with GetPixel.
	public static Texture LoadTexture(string aBundle, string aPath)
	{
		return LoadAsset(aBundle, aPath, typeof(Texture2D)) as Texture;
	}
	
	// Null when the bundle has no such sound.
	public static AudioClip LoadAudio(string aBundle, string aPath)
	{
		return LoadAsset(aBundle, aPath, typeof(AudioClip)) as AudioClip;
	}
	
	/// <summary>
	/// Forgets every opened bundle, so the next loads open them again.
	/// </summary>
	public static void UnloadAll()
	{
		foreach(AssetBundle lBundle in pBundles.Values)
		{
			if(lBundle != null)
				lBundle.Unload(false);
		}
		pBundles.Clear();
	}
	
	private static AssetBundle GetBundle(string aBundle)
	{
		AssetBundle lBundle;
		// A bundle destroyed since (the engine was reset) is opened again.
		if(!pBundles.TryGetValue(aBundle, out lBundle) || lBundle == null)
		{
			lBundle = AssetBundle.CreateFromFile(aBundle);
			pBundles[aBundle] = lBundle;
		}
		return lBundle;
	}
	
	private static Object LoadAsset(string aBundle, string aPath, System.Type aType)
	{
		AssetBundle lBundle = GetBundle(aBundle);
		if(lBundle == null)
		{
			Debug.LogError("Bundle " + aBundle + " could not be opened!");
			return null;
		}
		return lBundle.Load(aPath, aType);
	}
}
