/*
 * Supplies the game-specific medal hooks for the base medal manager. Only the single-run score
 * medal is tracked here; the other hooks return null or do nothing.
 */
using UnityEngine;

public class MedalsManager : MedalsBaseManager {
	/// <summary>
	/// The values start at 1 and become the MedalN keys used for progression and shared data.
	/// </summary>
	public enum Medal {
		SNOWMEN25 = 1,
		BOARD100,
		ALLTRICKALIZED,
		SCORE150INONERUN,
		WALLGRIND50,
		RAILGRIND100,
		GRABTRICKS500,
		TOTALXP1MIL,
		COLLECT1000,
		ALLCHALLENGES,
	}
	
	int pCountShopUnlockables;
	
	protected override bool? IsMedalObtainedSpecific (int aMedal) {
		return null;
	}
	
	protected override string GetMedalProgressionSpecific (int aMedal) {
		return null;
	}
	
	protected override float? GetMedalProgressionFloatSpecific (int aMedal) {
		return null;
	}
	
	protected override void CheatNearlyGetAllMedalsSpecific () {

	}
	
	protected override bool? UpdateMedalSpecific (int aMedal, int aValue, string aText) {
		switch (aMedal) {
			case (int) Medal.SCORE150INONERUN:
				// Keeps the best value reported, capped at the medal's Data target; with a target
				// of 150, reports of 90 and then 200 store 90 and then 150.
				GameData.medalProgression["Medal" + aMedal].i = Mathf.Max(GameData.medalProgression["Medal" + aMedal].i, aValue);
				if (GameData.medalProgression["Medal" + aMedal].i > Data.Shared["Medals"].d["Medal" + aMedal].d["Data"].i) GameData.medalProgression["Medal" + aMedal].i = Data.Shared["Medals"].d["Medal" + aMedal].d["Data"].i;
				break;
			// Other medals get null; a handled medal gets true.
			default: return null;			
		}
		return true;
	}
	
	protected override void MedalObtained (int aMedal) {
	}
}
