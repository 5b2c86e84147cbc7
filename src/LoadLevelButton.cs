/*
 * Leaves the current scene for a chosen level, optionally after a confirmation dialog.
 * ApplyActionConfirmed picks the level ID, unpauses and fades out the music. It then loads the
 * Loading_Web scene or the LoadOutSelectionNew scene with the ID stored under levelToLoad, or it
 * loads the level directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadLevelButton : GUIButton {
	public enum LoadType
	{
		Default,
		Queued,
		Last
	}

	public LoadType loadType;
	public int loadLevelID = 0;
	public bool loadScreenTransition = false;
	public bool canForceShop = false;
	public bool selectionLoadOutScreen = true;
	public mainMenuButtonAnimation btnMainAnimation;
	public bool fannyTransition = false;

	public bool loadConfirmationRequired = false;
	public string loadConfirmationMessage = string.Empty;
		
	public override void ApplyAction() {
		if (loadConfirmationRequired) {
			// The dialog receives this object and the method name ApplyActionConfirmed as a
			// string.
			ConfirmDialogMenu.showConfirmDialogMenu (gameObject, menuSelection, "ApplyActionConfirmed", string.Empty, I2.Loc.ScriptLocalization.Get("Menu/"+loadConfirmationMessage), this);
		} else {
			ApplyActionConfirmed ();
		}
	}

	public void ApplyActionConfirmed() {		
		Time.timeScale = 1;
		// Forces level 2 through the loadout screen when the current level is above 10 and
		// DoneTutorial is 0; the Queued and Last branches below still overwrite this ID.
		if (canForceShop && Level.currentLevelNum > 10 && SteamPlayerPrefs.GetInt ("DoneTutorial") == 0) {
			loadLevelID = 2;
			loadScreenTransition = false;
			selectionLoadOutScreen = true;
		}

		if (loadType == LoadType.Queued) {
			loadLevelID = SteamPlayerPrefs.GetInt ("levelToLoad");
			SaveManager.ResetLevelTemps ();
		} else if (loadType == LoadType.Last) {
			loadLevelID = Level.lastLevel;
			SaveManager.ResetLevelTemps ();
		}


		if (Level.instance != null) {
			Level.instance.SetPause (false);
			Keys.paused = false;
		}

		AudioManager.FadeOutMusic ();

		if (loadScreenTransition) {
			SteamPlayerPrefs.SetInt ("levelToLoad", loadLevelID);
			AutoFade.LoadLevel ("Loading_Web", fannyTransition);
		} else if (selectionLoadOutScreen && loadLevelID != 9 && loadLevelID != 10) {
			SteamPlayerPrefs.SetInt ("levelToLoad", loadLevelID);
			AutoFade.LoadLevel ("LoadOutSelectionNew", fannyTransition);
		} else {
			int curSceneID = SceneManager.GetActiveScene ().buildIndex;
			// Outro is loaded when the current level is 27 or 5, no Level instance exists and the
			// active scene has build index 5; currentLevelNum is reset to 0 first.
			if ((Level.currentLevelNum == 27 || Level.currentLevelNum == 5) && (Level.instance == null && curSceneID == 5)) { // Skip outro trans during Boss/Sugario/Stella trans
				Level.currentLevelNum = 0;
				AutoFade.LoadLevel ("Outro", false);
			} else if (Level.currentLevelNum >= 1 && Level.currentLevelNum <= 5 && (Level.instance == null && (curSceneID == 5 || (curSceneID == 6 && loadLevelID == 2)))) { // Quick fix for duplicate trans in tutorial/trial maps
				AutoFade.LoadLevel (3, false);
			} else {
				AutoFade.LoadLevel (loadLevelID, fannyTransition);
			}
		}

		base.ApplyAction ();
	}

	override public void SetHighlight() {
		base.SetHighlight ();

		if (btnMainAnimation != null) {
			btnMainAnimation.animateActive ();
		}
	}

	override public void SetUnhighlight() {
		base.SetUnhighlight ();
		if (btnMainAnimation != null) {
			btnMainAnimation.animateDeactive ();
		}
	}
}
