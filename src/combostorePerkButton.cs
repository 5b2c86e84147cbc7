/*
 * A perk slot in the combo store. updateVisual picks the _01 frames and unlock gradient when
 * SaveManager reports the perk as owned, and the _02 frames otherwise, and it assigns owned perks
 * to the manager's perk selection. Highlighting shows the localized description, and pressing
 * hands the perk to the manager's equip slot.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class combostorePerkButton : GUIButton
{
	public string perkName;

	public bool unlocked;

	public TextMeshPro perkText;

	public TMP_ColorGradient unlockGradient;

	public tk2dSprite moveSprite;

	public GameObject highlight;

	public stickerStoreManager manager;

	public TextMeshPro descShower;

	public bool isLoaded;

	public bool inSelectionList;

	public combostorePerkButton downButton;

    public override void OnStart()
    {
        base.OnStart();

        highlight.SetActive(false);

        activateButton();
    }

	public void activateButton() {
		updateVisual();

		isLoaded = true;
	}

	public void updateVisual() {
		if (!SaveManager.hasPerks(perkName)) {
			unlocked = false;
            standardFrame = perkName + "_02";
            overFrame = perkName + "_02";
            downFrame = perkName + "_02";
            upFrame = perkName + "_02";
			moveSprite.SetSprite(perkName+"_02");
		}
		else {
			inSelectionList = false;

			unlocked = true;
			standardFrame = perkName + "_01";
			overFrame = perkName + "_01";
			downFrame = perkName + "_01";
			upFrame = perkName + "_01";

			perkText.colorGradientPreset = unlockGradient;

			moveSprite.SetSprite(perkName+"_01");
		}

        // IDs are resolved from moveSprite's collection after the frame names are chosen, so both
        // branches share this lookup.
        standardFrameID = moveSprite.GetSpriteIdByName(standardFrame);
        overFrameID = moveSprite.GetSpriteIdByName(overFrame);
        downFrameID = moveSprite.GetSpriteIdByName(downFrame);
        upFrameID = moveSprite.GetSpriteIdByName(upFrame);

		// Owned perks take manager.perkSelection as their menu selection.
		if (unlocked) {
			menuSelection = manager.perkSelection;
		}
	}

    public override void SetHighlight()
    {
        base.GetComponent<Animation>().Play();
        highlight.transform.localScale = Vector3.one;
		descShower.text = I2.Loc.ScriptLocalization.Get("ComboStore/"+perkName);
        highlight.SetActive(true);
        LeanTween.cancel(highlight.gameObject);
        LeanTween.scale(highlight.gameObject, new Vector2(0.2f, 0.2f), 0.1f).setEase(LeanTweenType.punch);
        // Highlighting any perk clears the manager's inShop flag.
        manager.inShop = false;
        base.SetHighlight();
    }

	public override void ApplyAction () {
		// While the tutorial forbids buying, presses are ignored and the animation keeps playing.
		if (!manager.tutorialManager.canBuy) {
			return;
		}
		base.GetComponent<Animation>().Stop();

		// Resets the rotation after stopping the animation so a stopped animation cannot leave the
		// slot rotated; SetUnhighlight does the same.
		base.transform.localRotation = Quaternion.Euler(Vector3.zero);

		base.ApplyAction();

		manager.curPerk = perkName;
		manager.switchToEquipSlot();
		highlight.SetActive(false);
	}

	public override void SetUnhighlight() {
		highlight.SetActive(false);

			base.GetComponent<Animation>().Stop();

			base.transform.localRotation = Quaternion.Euler(Vector3.zero);

		base.SetUnhighlight();
	}

}
