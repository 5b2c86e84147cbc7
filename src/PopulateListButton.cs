/*
 * A sticker slot that shows the saved sticker and, when pressed, hands itself and its sticker type
 * to the scene's SelectionList. The name saved under saveName sets both the sprite and
 * currentSelectionIndex.
 */
using UnityEngine;

public class PopulateListButton : ActivateCameraButton {

	private SelectionList selectionList;
	public stickerType stickerType;
	public int currentSelectionIndex;
	public string saveName;

	public GameObject highlight;

	public override void OnStart() {
		base.OnStart ();
		selectionList = GameObject.Find ("SelectionList").GetComponent<SelectionList> ();

		string stickerName = SteamPlayerPrefs.GetString (saveName);
		if (stickerName != string.Empty) {
			// A saved name Foo becomes the sprite AbilityStickerFoo.
			setSpriteBox("AbilitySticker" + stickerName);
		}

		// This also runs for an empty name.
		currentSelectionIndex = selectionList.getIndexOf (stickerName, stickerType);
		highlight.SetActive (false);
	}

	public override void SetHighlight ()
	{
		base.SetHighlight ();
		highlight.SetActive (true);
		GetComponent<Animation> ().wrapMode = WrapMode.Loop;
		GetComponent<Animation> ().Play ();
	}

	public override void SetUnhighlight ()
	{
		base.SetUnhighlight ();

		highlight.SetActive (false);
		GetComponent<Animation> ().wrapMode = WrapMode.Default;
	}

	public override void ApplyAction() {
		base.ApplyAction ();
		if (selectionList != null) {
			selectionList.setList (this, stickerType);
		}
		highlight.SetActive (true);
	}

	/// <summary>
	/// Sets all four frame IDs to one sprite, so hover and press never change the look; a name that
	/// SetSprite rejects falls back to AbilityStickerLocked.
	/// </summary>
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
