/*
 * One sticker slot in the sticker book. setStickerInfo assigns the sticker and its frame, with
 * locked or missing art falling back to blankFrame. Highlighting plays a punch animation and, for
 * unlocked stickers, puts the description in the shared StickerInfoText, which a coroutine scrolls
 * sideways until the slot is unhighlighted. Pressing asks the manager to show the big sticker.
 */
using UnityEngine;
using System.Collections;

public class StickerButton : GUIButton
{
    public GameObject highlight;
    stickerBookInfo stickerItem;
    TMPro.TextMeshPro stickerInfoText;
    Vector3 textStartPos;
    float startX;

    bool scrollingActive;

    public StickerButton upButton;
    public StickerButton downButton;
    public StickerButton leftButton;
    public StickerButton rightButton;

    public StickerBookManager manager;

    public bool gotoLeft = false;
    public bool gotoRight = false;

    public override void OnStart()
    {
        base.OnStart();

        highlight.transform.localScale = new Vector3(1, 1.13f, 1);
        stickerInfoText = GameObject.Find("StickerInfoText").GetComponent<TMPro.TextMeshPro>();
        // startX is a world x position while textStartPos is local; SetHighlight restores the
        // local one and scrollText works in world space.
        startX = stickerInfoText.transform.position.x;
        highlight.SetActive(false);
        scrollingActive = false;
        textStartPos = stickerInfoText.transform.localPosition;
    }

    public void setStickerInfo(stickerBookInfo sticker)
    {
        stickerItem = sticker;
        if (stickerItem.spriteName == string.Empty)
        {
            setSpriteBox("blankFrame");
        }
        else {
            setSpriteBox(stickerItem.spriteName);
        }
    }

    public void setSpriteBox(string spriteName) {
        bool newSpriteSet = sprite.SetSprite(spriteName);

        // All four state frames get the same ID, so the slot looks the same whether idle, hovered
        // or pressed; a failed SetSprite or a locked sticker gets blankFrame instead.
        if (newSpriteSet && stickerItem.unlocked) {

            int spriteID = sprite.GetSpriteIdByName(spriteName);
            standardFrameID = spriteID;
            overFrameID = spriteID;
            downFrameID = spriteID;
            upFrameID = spriteID;
        }
        else {
            sprite.SetSprite("blankFrame");

            int spriteID = sprite.GetSpriteIdByName("blankFrame");
            standardFrameID = spriteID;
            overFrameID = spriteID;
            downFrameID = spriteID;
            upFrameID = spriteID;
        }
    }

    public override void SetHighlight()
    {
        // The highlight effects run only when the highlight is off; repeat calls while it is
        // highlighted only reset its scale.
        if (!highlight.activeInHierarchy) {
            base.SetHighlight();

            LeanTween.cancel(highlight.gameObject);
            highlight.SetActive(true);
            scrollingActive = true;

            highlight.transform.localScale = new Vector3(1, 1.13f, 1);
            if (!AutoFade.Fading)
            {
                LeanTween.scale(highlight.gameObject, new Vector2(.3f, .3f), 0.3f).setEase(LeanTweenType.punch);
            }
            stickerInfoText.transform.localPosition = textStartPos;
            if (stickerItem != null && stickerItem.unlocked)
            {
                stickerInfoText.text = stickerItem.description;
                StartCoroutine(scrollText(stickerItem.description));
            }
            else
            {
                stickerInfoText.text = string.Empty;
            }
        }
        else {
            highlight.transform.localScale = new Vector3(1, 1.13f, 1);
        }
    }

    public override void ApplyAction()
    {
        if (!manager.inTutorial)
        {
            base.ApplyAction();

            // base.ApplyAction runs before these checks. The big sticker opens only when none is
            // showing, the cooldown has run out and the sticker is unlocked. Presses during the
            // tutorial do nothing at all.
            if (!manager.showingBigSticker && manager.curCooldown <= 0 && stickerItem.unlocked)
            {
                manager.showBigSticker(stickerItem.bigStickerID);
            }
        }
    }

    public override void SetUnhighlight()
    {
        base.SetUnhighlight();

        highlight.SetActive(false);
        scrollingActive = false;
    }

    /// <summary>
    /// Waits one second, then moves the text left 5 units per second from startX. Once it has moved
    /// its own width, it jumps to 15 units right of the start and scrolls again, repeating until
    /// scrollingActive is cleared. With a width of 20 that takes 4 s to reach the left end, then 7
    /// s from +15 back to −20.
    /// </summary>
    IEnumerator scrollText(string textString) {
        yield return new WaitForSeconds(1);
        Debug.Log(textString);

        stickerInfoText.transform.position = new Vector3(startX, stickerInfoText.transform.position.y, stickerInfoText.transform.position.z);

        float curScroll = 0;
        float goalScroll = -stickerInfoText.textBounds.size.x;

        while (curScroll > goalScroll && scrollingActive) {
           stickerInfoText.transform.position = new Vector3(startX + curScroll, stickerInfoText.transform.position.y, stickerInfoText.transform.position.z);
           curScroll -= Time.deltaTime * 5;

           if (curScroll <= goalScroll) {
               curScroll = 15;
           }
            yield return new WaitForEndOfFrame();
        }
    }
	/// <summary>
	/// Uses the same gating as the page buttons: no input while inactive or during a fade.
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
