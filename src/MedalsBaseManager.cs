/*
 * Medal bookkeeping: the progression of medal n is GameData.medalProgression["Medal" + n] (part of
 * the saved globals), its target is Medals.Medal<n>.Data in the shared settings. Each public call
 * first asks the game's hook (the ...Specific methods); a hook that gives null leaves the medal to
 * the generic rule here.
 */
using UnityEngine;

public class MedalsBaseManager
{
	/// <summary>
	/// Reports a value for a medal. Generic rule: keeps the best value reported, capped at the
	/// target. MedalObtained runs once, when the medal is reached for the first time.
	/// </summary>
	public void UpdateMedal(int aMedal, int aValue, string aText)
	{
		bool lWasObtained = IsMedalObtained(aMedal);
		
		if(UpdateMedalSpecific(aMedal, aValue, aText) == null)
		{
			DicEntry lProgression = GetProgressionEntry(aMedal);
			lProgression.i = Mathf.Max(lProgression.i, aValue);
			if(lProgression.i > GetTarget(aMedal)) lProgression.i = GetTarget(aMedal);
		}
		
		if(!lWasObtained && IsMedalObtained(aMedal))
		{
			MedalObtained(aMedal);
		}
	}
	
	public bool IsMedalObtained(int aMedal)
	{
		bool? lSpecific = IsMedalObtainedSpecific(aMedal);
		if(lSpecific != null) return lSpecific.Value;
		
		return GetProgressionEntry(aMedal).i >= GetTarget(aMedal);
	}
	
	// As shown to the player, e.g. "90 / 150".
	public string GetMedalProgression(int aMedal)
	{
		string lSpecific = GetMedalProgressionSpecific(aMedal);
		if(lSpecific != null) return lSpecific;
		
		return GetProgressionEntry(aMedal).i + " / " + GetTarget(aMedal);
	}
	
	// 0 to 1.
	public float GetMedalProgressionFloat(int aMedal)
	{
		float? lSpecific = GetMedalProgressionFloatSpecific(aMedal);
		if(lSpecific != null) return lSpecific.Value;
		
		int lTarget = GetTarget(aMedal);
		if(lTarget <= 0) return 1.0f;
		return Mathf.Clamp((float)GetProgressionEntry(aMedal).i / lTarget, 0.0f, 1.0f);
	}
	
	/// <summary>
	/// Cheat: every medal in the settings one short of its target (medals already further keep
	/// their value), then the game's own cheat.
	/// </summary>
	public void CheatNearlyGetAllMedals()
	{
		foreach(string lKey in Data.Shared["Medals"].d.Keys)
		{
			int lMedal;
			if(!lKey.StartsWith("Medal") || !int.TryParse(lKey.Substring(5), out lMedal)) continue;
			
			DicEntry lProgression = GetProgressionEntry(lMedal);
			lProgression.i = Mathf.Max(lProgression.i, GetTarget(lMedal) - 1);
		}
		CheatNearlyGetAllMedalsSpecific();
	}
	
	//Game hooks: null means "not handled here".
	
	protected virtual bool? IsMedalObtainedSpecific(int aMedal)
	{
		return null;
	}
	
	protected virtual string GetMedalProgressionSpecific(int aMedal)
	{
		return null;
	}
	
	protected virtual float? GetMedalProgressionFloatSpecific(int aMedal)
	{
		return null;
	}
	
	protected virtual void CheatNearlyGetAllMedalsSpecific()
	{
	}
	
	protected virtual bool? UpdateMedalSpecific(int aMedal, int aValue, string aText)
	{
		return null;
	}
	
	protected virtual void MedalObtained(int aMedal)
	{
		Debug.Log("Medal " + aMedal + " obtained");
	}
	
	// A medal missing from the save starts at 0.
	private DicEntry GetProgressionEntry(int aMedal)
	{
		string lKey = "Medal" + aMedal;
		if(!GameData.medalProgression.ContainsKey(lKey))
		{
			GameData.medalProgression[lKey] = new DicEntry(0);
		}
		return GameData.medalProgression[lKey];
	}
	
	private int GetTarget(int aMedal)
	{
		return Data.Shared["Medals"].d["Medal" + aMedal].d["Data"].i;
	}
}
