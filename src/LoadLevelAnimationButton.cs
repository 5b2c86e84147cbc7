/*
 * A LoadLevelButton that slides one unit sideways and swaps its background sprite while
 * highlighted.
 */
using UnityEngine;

public class LoadLevelAnimationButton : LoadLevelButton {
    public GameObject bgHighlight;
    public GameObject bg;
	
	private tk2dSprite bgSprite;

	private Vector3 initialPosition;
	private Vector3 hoverPosition;
	
	public override void OnStart() {
		base.OnStart ();
		// Translate uses local space by default, so the hover spot lies one unit along the
		// object's own right axis, and moving back left restores the start position.
		initialPosition = gameObject.transform.position;
		gameObject.transform.Translate (Vector3.right);
		hoverPosition = gameObject.transform.position;
		gameObject.transform.Translate (Vector3.left);
		bgHighlight.SetActive (false);
		bgSprite = bg.GetComponent<tk2dSprite>();
	}

	override public void SetHighlight() {
		base.SetHighlight ();
		gameObject.transform.position = hoverPosition;
		// Background frame names are looked up through the button's own sprite.
		bgSprite.spriteId = sprite.GetSpriteIdByName ("buttonBG02");
		bgHighlight.SetActive (true);
	}

	override public void SetUnhighlight() {
		base.SetUnhighlight ();
		gameObject.transform.position = initialPosition;
		bgSprite.spriteId = sprite.GetSpriteIdByName ("buttonBG01");
		bgHighlight.SetActive (false);
	}
}
