/*
 * A combo-level tile whose look depends on saved trophies. It shows up to three cookie sprites,
 * switches to a broken frame once the combo is cleared, and takes a locked tint otherwise. Start
 * assigns the sprite and runs loadCookies before OnStart.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadLevelButtonCombo : LoadLevelButton {



	public List<tk2dSprite> cookySprites;
	private Vector3 startSize;

	private bool cleared = false;
	private bool unlocked = false;	

	public string brokenSprite;
	public string lockedSprite;
	public Color lockedColor;

	public GUIButton backButton;

	void Start() {
		sprite = GetComponent<tk2dSprite> ();
		loadCookies ();
		OnStart ();
	}

	public void loadCookies() {
		foreach (tk2dSprite cookie in cookySprites) {
			cookie.CachedRenderer.enabled = false;
		}
		// Trophies are stored 11 below the scene ID, so loadLevelID 13 reads trophy 2. Bronze
		// shows one cookie, Silver two and Gold three, so cookySprites needs three entries.
		SaveManager.Trophies t = SaveManager.getTrophy (loadLevelID - 11);
		if (t != SaveManager.Trophies.None) {
			cleared = true;
		}

		if (t == SaveManager.Trophies.Bronze) {
			cookySprites [0].CachedRenderer.enabled = true;
		}
		if (t == SaveManager.Trophies.Silver) {
			cookySprites [0].CachedRenderer.enabled = true;			
			cookySprites [1].CachedRenderer.enabled = true;
		}
		if (t == SaveManager.Trophies.Gold) {
			cookySprites [0].CachedRenderer.enabled = true;
			cookySprites [1].CachedRenderer.enabled = true;
			cookySprites [2].CachedRenderer.enabled = true;
		}
		// The tile unlocks from the previous combo's trophy (loadLevelID 13 checks trophy 1); ID
		// 12 is always unlocked.
		if (loadLevelID != 12) {
			if (SaveManager.getTrophy (loadLevelID - 12) != SaveManager.Trophies.None) {
				unlocked = true;
			}
		} else {
			unlocked = true;
		}

		if (cleared) {
			standardFrame = brokenSprite;
			overFrame = brokenSprite;
			downFrame = brokenSprite;
			upFrame = brokenSprite;
			standardFrameToggled = brokenSprite;
			overFrameToggled = brokenSprite;
			downFrameToggled = brokenSprite;
			upFrameToggled = brokenSprite;
			sprite.SetSprite(brokenSprite);
		} else if (!unlocked) {
			sprite.color = lockedColor;
			menuSelection.menuButtons.Remove (this);
		}
	}

	override public void SetHighlight() {
		base.SetHighlight ();

		if (btnMainAnimation != null) {
			btnMainAnimation.animateActive ();
		}
		gameObject.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
	}

	override public void SetUnhighlight() {
		base.SetUnhighlight ();
		if (btnMainAnimation != null) {
			btnMainAnimation.animateDeactive ();
		}
		gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
	}
}
