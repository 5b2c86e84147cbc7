/*
 * The main menu's quit button, which swaps its background between buttonBG01 and buttonBG02 and
 * plays the shared menu animation on focus. The background, the highlight and the animation
 * reference may each be left unset.
 */
using UnityEngine;

public class QuitButton : GUIButton {
	public GameObject bgHighlight;
	public GameObject bg;

	private tk2dSprite bgSprite;

	private Vector3 initialPosition;
	private Vector3 hoverPosition;

	public mainMenuButtonAnimation mainAnimationBtn;

	public override void OnStart() {
		base.OnStart ();
		if (bgHighlight != null) {
			bgHighlight.SetActive (false);
		}
		if (bg != null) {
			bgSprite = bg.GetComponent<tk2dSprite> ();
		}
	}

	override public void SetHighlight() {
		base.SetHighlight ();
		if (mainAnimationBtn != null) {
			mainAnimationBtn.animateActive ();
		}
		if (bgSprite != null) {
			bgSprite.spriteId = sprite.GetSpriteIdByName ("buttonBG02");
		}
		if (bgHighlight != null) {
			bgHighlight.SetActive (true);
		}
	}

	override public void SetUnhighlight() {
		base.SetUnhighlight ();

		if (mainAnimationBtn != null) {
			mainAnimationBtn.animateDeactive ();
		}
		if (bgSprite != null) {
			bgSprite.spriteId = sprite.GetSpriteIdByName ("buttonBG01");
		}
		if (bgHighlight != null) {
			bgHighlight.SetActive (false);
		}
	}

	public override void ApplyAction()
	{		
		base.ApplyAction();

		// Prefs are saved before quitting; Application.Quit is ignored in the Unity editor.
		SteamPlayerPrefs.Save ();
		Application.Quit();
	}
}
