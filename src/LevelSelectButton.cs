/*
 * A level tile that opens its level only when it is unlocked. Start decides the lock: a locked
 * tile shows the unavailable frame, is marked inactive, and ignores clicks, highlights, presses
 * and focus changes. Pressing an unlocked tile unpauses, fades out the music, stores unityLevelId
 * under levelToLoad and loads unityLevelName.
 */
using UnityEngine;

public class LevelSelectButton : GUIButton {
	public string unavailableLevelFrameName;
	public int levelId;
	public int unityLevelId;
	public bool levelUnlocked;
	public bool fannyTransition;
	public string unityLevelName = "LoadOutSelection";

	void Start() {
		if (!SaveManager.initialized) {
			SaveManager.init ();
		}
		// A tile is unlocked when levelId is 0 or 11, or when this level or the one before it has
		// any trophy; for example, levelId 4 opens once level 3 has a trophy.
		if (levelId == 0 || levelId == 11 || SaveManager.getTrophy (levelId) != SaveManager.Trophies.None || SaveManager.getTrophy (levelId - 1) != SaveManager.Trophies.None) {
			levelUnlocked = true;
			isActive = true;
		} else {
			levelUnlocked = false;
			isActive = false;
			if (sprite != null) {
				sprite.spriteId = sprite.GetSpriteIdByName (unavailableLevelFrameName);
			}
		}
	}

	public override void ApplyAction() {
		if (levelUnlocked) {
			base.ApplyAction ();
			if (Level.instance != null) {
				Level.instance.SetPause (false);
			}
			AudioManager.FadeOutMusic ();
			SteamPlayerPrefs.SetInt ("levelToLoad", unityLevelId);
			AutoFade.LoadLevel (unityLevelName, fannyTransition);
		}
	}

	public override void SetClick() {
		if (levelUnlocked) {
			base.SetClick ();
		}
	}

	public override void SetHighlight() {
		if (levelUnlocked) {
			base.SetHighlight ();
		}
	}

	public override void SetUnhighlight() {
		// Does not call the base method; it resets the frame itself, so a locked tile keeps its
		// unavailable frame.
		if (arrow != null) {
			arrow.SetActive (false);
		}
		if (levelUnlocked) {
			if (spriteAnimator != null) {
				spriteAnimator.StopAndResetFrame ();
			}
			sprite.spriteId = toggleState ? standardFrameToggledID : standardFrameID;
		}
	}

	protected override void GUIInputStateDown() {
		if (levelUnlocked) {
			base.GUIInputStateDown ();
		}
	}

	public bool isLocked() {
		return !levelUnlocked;
	}

	protected override void FocusChangeHandler(bool val) {
		if (isActive) {
			base.FocusChangeHandler (val);
		}
	}
}
