/*
 * A tab-like sticker button for the perk and equip lists of the newer selection screen, paired
 * with otherBtn. Highlighting refreshes SelectionListNew, marks the store manager as in the shop
 * for equip, slides this button's panel in and hides the partner's panel. Pressing is gated by the
 * tutorial.
 */
using UnityEngine;

public class PopulateListButtonNew : ActivateCameraButton {

	private SelectionListNew selectionList;
	public stickerType stickerType;
    public GameObject highlight;

	public stickerStoreManager manager;

	public PopulateListButtonNew otherBtn;

	public bool forcePerkSelection;

	public GameObject objectToShow;
	public GameObject objectToHideOnSelection;

	public override void OnStart() {
		base.OnStart ();
		selectionList = GameObject.Find ("SelectionList").GetComponent<SelectionListNew> ();
        highlight.SetActive(false);
	}

	public override void SetHighlight ()
	{
		base.SetHighlight ();
		if (selectionList != null) {
			selectionList.populateSelection ();
		}
        highlight.SetActive(true);
		GetComponent<Animation> ().wrapMode = WrapMode.Loop;
		GetComponent<Animation> ().Play ();

		if (stickerType == stickerType.equip) {
			manager.inShop = true;
		} else {
			manager.inShop = false;
		}

		objectToShow.SetActive (true);
		// Tweens the panel's x to 0.3 over 0.15 s with cubic easing; hideObject resets the
		// position to zero, so each highlight slides the panel in from there.
		LeanTween.moveX (objectToShow, 0.3f, 0.15f).setEase (LeanTweenType.easeInOutCubic);
		if (objectToHideOnSelection != null) {
			objectToHideOnSelection.SetActive (true);
		}
		otherBtn.hideObject ();
	}

	public void hideObject() {
		// Position is in world space, so the panel returns to the world origin before it is
		// hidden.
		objectToShow.transform.position = Vector3.zero;
		objectToShow.SetActive (false);
	}

	public override void SetUnhighlight ()
	{
		base.SetUnhighlight ();

        highlight.SetActive(false);
		GetComponent<Animation> ().wrapMode = WrapMode.Default;
	}

	public override void ApplyAction() {
		// Outside the tutorial, any press passes. During the tutorial, a perk button needs
		// allowBtnEquip and an equip button needs allowBtnStore, and any other sticker type is
		// refused.
		if (!manager.onTutorial || 
			(manager.onTutorial && ((stickerType == stickerType.perk && manager.tutorialManager.allowBtnEquip) || 
				stickerType == stickerType.equip && manager.tutorialManager.allowBtnStore))) {
			base.ApplyAction ();
			if (objectToHideOnSelection != null) {
				objectToHideOnSelection.SetActive (false);
			}
            highlight.SetActive(true);
			if (forcePerkSelection) {
				manager.activatePerkSelection ();
			}

            highlight.SetActive(false);
		}
	}

	public void setSpriteBox(string spriteName) {
		bool spriteSet = sprite.SetSprite (spriteName);
		if (spriteSet) {			
			int stickerID = sprite.GetSpriteIdByName (spriteName);
			standardFrameID = stickerID;
			overFrameID = stickerID;
			downFrameID = stickerID;
			upFrameID = stickerID;
		} else {
			sprite.SetSprite ("AbilityStickerLocked");
			int stickerID = sprite.GetSpriteIdByName ("AbilityStickerLocked");
			standardFrameID = stickerID;
			overFrameID = stickerID;
			downFrameID = stickerID;
			upFrameID = stickerID;
		}
	}
}
