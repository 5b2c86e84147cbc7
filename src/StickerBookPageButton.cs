/*
 * Button that turns the sticker book one page forward or back depending on buttonType, using the
 * StickerBookManager found by object name in OnStart.
 */
using UnityEngine;

public class StickerBookPageButton : GUIButton {
    public directionType buttonType;
    public enum directionType { prev, next };

    StickerBookManager stickerBook;

    public override void OnStart() {
        base.OnStart();

        stickerBook = GameObject.Find("StickerBookManager").GetComponent <StickerBookManager>();
    }

    public override void ApplyAction() {
        base.ApplyAction();

        if (stickerBook != null) {
            if (buttonType == directionType.next) {
                stickerBook.pageNext();
            }

            if (buttonType == directionType.prev) {
                stickerBook.pagePrev();
            }
        }
    }

    /// <summary>
    /// Ignores input while the object is inactive or a fade runs. Otherwise it forwards the state
    /// to its handler, then applies the action when the mouse button is a triggering one or NONE
    /// and the state is a triggering event.
    /// </summary>
    protected override void MouseEventHandler(GUIButtons button, GUIInputState state, Vector3 loc)
    {
		if (this.gameObject.activeInHierarchy && !AutoFade.Fading) {
			switch (state) {
				case GUIInputState.enter:
					GUIInputStateEnter();
					break;
				case GUIInputState.down:
					GUIInputStateDown();
					break;
				case GUIInputState.up:
					GUIInputStateUp();
					break;
				case GUIInputState.exit:
					GUIInputStateExit();
					break;
			}

			if (triggeringButtons.Contains(button) || button == GUIButtons.NONE) {
				if (triggeringEvents.Contains(state)) {
					ApplyAction();
				}
			}
		}
	}
}
