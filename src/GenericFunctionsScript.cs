/*
 * Helpers shared by the game's scripts: finding a child anywhere below an object by name, turning
 * number lists from the data into vectors and colours, deep-copying entry lists so callers can use
 * them up, the ease-in-out curve of the cut scenes, and the named full-screen fades.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GenericFunctionsScript
{
	/// <summary>
	/// Depth first search by name below aRoot (not aRoot itself). Returns null when nothing below
	/// has that name. Only when nothing matches are the objects asked through Find, so parts that
	/// the engine makes up on request (blank stand-ins for missing art) never hide a real match.
	/// </summary>
	public static Transform Search(Transform aRoot, string aName)
	{
		Transform lFound = SearchByName(aRoot, aName);
		if(lFound == null)
			lFound = SearchByFind(aRoot, aName);
		return lFound;
	}
	
	private static Transform SearchByName(Transform aRoot, string aName)
	{
		int lCount = aRoot.GetChildCount();
		for(int i = 0; i < lCount; i++)
		{
			Transform lChild = aRoot.GetChild(i);
			if(lChild.name == aName)
				return lChild;
			
			Transform lFound = SearchByName(lChild, aName);
			if(lFound != null)
				return lFound;
		}
		return null;
	}
	
	private static Transform SearchByFind(Transform aRoot, string aName)
	{
		Transform lFound = aRoot.Find(aName);
		if(lFound != null)
			return lFound;
		
		int lCount = aRoot.GetChildCount();
		for(int i = 0; i < lCount; i++)
		{
			lFound = SearchByFind(aRoot.GetChild(i), aName);
			if(lFound != null)
				return lFound;
		}
		return null;
	}
	
	/// <summary>
	/// Same search, object form: null when nothing below aRoot has that name.
	/// </summary>
	public static GameObject FindChild(GameObject aRoot, string aName)
	{
		Transform lFound = Search(aRoot.transform, aName);
		if(lFound == null)
			return null;
		return lFound.gameObject;
	}
	
	// [x, y, z]
	public static Vector3 VectorFromList(List<DicEntry> aList)
	{
		return new Vector3(aList[0].f, aList[1].f, aList[2].f);
	}
	
	// [r, g, b] or [r, g, b, a] in 0..1, alpha 1 when left out.
	public static Color ColorFromList(List<DicEntry> aList)
	{
		float lAlpha = 1.0f;
		if(aList.Count > 3)
			lAlpha = aList[3].f;
		return new Color(aList[0].f, aList[1].f, aList[2].f, lAlpha);
	}
	
	/// <summary>
	/// Copies the entries too (and their sub lists and dictionaries), so counting delays down or
	/// changing strings on the copy leaves the settings as they were.
	/// </summary>
	public static List<DicEntry> CopyList(List<DicEntry> aList)
	{
		if(aList == null)
			return null;
		
		List<DicEntry> lCopy = new List<DicEntry>(aList.Count);
		foreach(DicEntry lEntry in aList)
		{
			lCopy.Add(CopyEntry(lEntry));
		}
		return lCopy;
	}
	
	private static DicEntry CopyEntry(DicEntry aEntry)
	{
		if(aEntry == null)
			return null;
		
		DicEntry lCopy = new DicEntry(aEntry.s);
		lCopy.type = aEntry.type;
		lCopy.i = aEntry.i;
		lCopy.f = aEntry.f;
		lCopy.b = aEntry.b;
		lCopy.l = CopyList(aEntry.l);
		
		if(aEntry.d != null)
		{
			lCopy.d = new Dictionary<string, DicEntry>();
			foreach(KeyValuePair<string, DicEntry> lPair in aEntry.d)
			{
				lCopy.d[lPair.Key] = CopyEntry(lPair.Value);
			}
		}
		else
		{
			lCopy.d = null;
		}
		return lCopy;
	}
	
	/// <summary>
	/// Ease in and out on 0..1 (smoothstep): 0.25 gives 0.15625, 0.5 gives 0.5.
	/// </summary>
	public static float StandardSCurve(float aT)
	{
		if(aT <= 0.0f) return 0.0f;
		if(aT >= 1.0f) return 1.0f;
		return aT * aT * (3.0f - 2.0f * aT);
	}
	
	/// <summary>
	/// Starts a full-screen fade by name (nothing draws its colours here). A name that ends in a step calls
	/// that step on the interface when the fade is done (see FadeScript). The fade object is a
	/// clone of the shared "Fade" template, so it is called "Fade(Clone)"; a new fade does not
	/// remove one that is still running (UnpauseFade does that itself).
	/// </summary>
	public static void Fade(string aFadeName)
	{
		float lLength = FADELENGTH;
		FadeScript.Step lStep = FadeScript.Step.NONE;
		
		switch(aFadeName)
		{
			case "FromBlackToMenu":
				// The book opening into the main menu: MenuPanel waits 4 seconds "for fade".
				lLength = MENUFADELENGTH;
				break;
			case "FromBlackToZero":
			case "FromWhiteToZeroUnpause":
				break;
			case "FromWhiteToZeroInterface":
				lStep = FadeScript.Step.STARTLEVEL;
				break;
			case "FromZeroToBlackStartGame":
				lStep = FadeScript.Step.STARTGAME;
				break;
			case "FromZeroToWhiteRetry":
				lStep = FadeScript.Step.RETRY;
				break;
			case "FromZeroToBlackQuit":
				lStep = FadeScript.Step.QUIT;
				break;
			case "FromZeroToBlackNextLevel":
				lStep = FadeScript.Step.NEXTLEVEL;
				break;
			case "FadeToEnd":
				lStep = FadeScript.Step.ENDCUTSCENE;
				break;
			default:
				Debug.LogWarning("Unknown fade: " + aFadeName);
				return;
		}
		
		GameObject lFade = Loader.LoadGameObject("Shared", "Fade");
		FadeScript lFadeScript = lFade.AddComponent<FadeScript>();
		lFadeScript.Begin(lLength, lStep);
	}
	
	// Seconds of real time, so fades also finish while the game is paused (timeScale 0).
	private const float FADELENGTH = 1.0f;
	private const float MENUFADELENGTH = 4.0f;
}
