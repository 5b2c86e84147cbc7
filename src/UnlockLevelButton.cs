/*
 * Pressing marks levels 11 through 27 gold and their cleared notice as shown, adds sticker IDs 0
 * through 90, sets the tutorial and area-beaten flags and sets coins to 100000, initializing
 * SaveManager first if needed.
 */
using UnityEngine;

public class UnlockLevelButton : GUIButton
{
	public override void ApplyAction() {
		if (!SaveManager.initialized) {
			SaveManager.init();
		}

		for (int i=11; i<=27; i++) {
			SaveManager.setTrophy(i, SaveManager.Trophies.Gold);
		}

		for (int i=11; i<=27; i++) {
			SteamPlayerPrefs.SetInt("ShowedCleared"+i, 1);
		}

		for (int i=0; i<=90; i++) {
			SaveManager.levelStickers.Add(i);
		}
		SaveManager.saveStickers();

        SteamPlayerPrefs.SetInt("DoneTutorial", 1);
		SteamPlayerPrefs.SetInt("Struggles' HouseBeaten", 1);
		SteamPlayerPrefs.SetInt("ConstructionBeaten", 1);
		SteamPlayerPrefs.SetInt("DoDoCoBeaten", 1);
		SteamPlayerPrefs.SetInt("LabBeaten", 1);
		SteamPlayerPrefs.SetInt("RestaurantBeaten", 1);
		SteamPlayerPrefs.SetInt("coins", 100000);
	}
}
