/*
 * Runs the combo store carousel of ability and perk stickers. OnStart builds currentList from
 * abilityList and then perkList, keeping only entries whose unlockedAfterLevel is reached by the
 * saved highestBeaten, and loads each entry's unlocked flag from SaveManager. Next and Prev move a
 * cyclic index and call populateSelection to redraw the slots and the detail panel; both do
 * nothing while manager.tutorialManager.allowBtnStore is false. ApplyAction applies the manager's
 * tutorial rules, opens a purchase confirmation for an affordable locked sticker or equips an
 * owned perk through the manager. ApplyActionConfirmed completes a purchase.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using Steamworks;
using TMPro;

public class SelectionListNew : GUIButton
{
    [System.Serializable]
    public class stickerInfo
    {
        public string name;
        private string _textName;
        public string textName { get { return _textName; } }

        private string _description;
        public string description { get { return _description; } }

        public bool isAbility = true;
        public int price;
        public bool unlocked;
        /// <summary>
        /// Number of levels beyond the base value 11 of highestBeaten that must be beaten before
        /// the entry is listed; 0 lists it from the start.
        /// </summary>
        public int unlockedAfterLevel;

        public void localize()
        {
            _description = ScriptLocalization.Get("ComboStore/" + name);
            _textName = ScriptLocalization.Get("MoveList/" + name);
        }
    }

    public Animation selectListAnimation;
    public Animation redArrowAnimation;

    public AudioClip purchaseSound;
    public AudioClip selectSound;
    public AudioClip errorSound;
    public AudioClip slidingSound;
    public AudioClip moveSound;

    public tk2dSprite sliderBG;
    public tk2dSprite status;
    public tk2dSprite input;
    public tk2dSprite image;
    public TextMeshPro stickerName;
    public TextMeshPro info;
    public TextMeshPro price;
    public TextMeshPro button;

    public List<tk2dSprite> itemList;
    public List<GameObject> soldList;

    public List<stickerInfo> abilityList;
    public List<stickerInfo> perkList;
    /// <summary>
    /// Combined view built in OnStart, with qualifying abilities first and qualifying perks after
    /// them; all navigation indexes into this list.
    /// </summary>
    private List<stickerInfo> currentList;
    private stickerInfo currentSelection;
    private int currentSelectionIndex;
    public stickerStoreManager manager;
    /// <summary>
    /// Set at the end of OnStart, once currentList and the panel exist.
    /// </summary>
    public bool isLoaded;

    public Transform moneyDisplay;
    public GameObject soldSprite;
    private string dialog01, dialog02, dialog03;

    public override void OnStart()
    {
        base.OnStart();
        currentList = null;
        currentSelectionIndex = 0;

        // A stored highestBeaten of 0, or a missing one, is replaced by 11, the value the unlock
        // filter subtracts.
        if (SteamPlayerPrefs.GetInt("highestBeaten", 0) == 0)
        {
            SteamPlayerPrefs.SetInt("highestBeaten", 11);
        }

        if (!SaveManager.initialized)
        {
            SaveManager.init();
        }

        currentList = new List<stickerInfo>();
        foreach (stickerInfo item in abilityList)
        {
            item.unlocked = SaveManager.hasAbilities(item.name);
            item.localize();
            // For example, highestBeaten 14 gives 14 - 11 = 3, so entries with unlockedAfterLevel
            // 0 to 3 are listed.
            if (SteamPlayerPrefs.GetInt("highestBeaten", 0) - 11 >= item.unlockedAfterLevel)
            {
                currentList.Add(item);
            }
        }

        foreach (stickerInfo item in perkList)
        {
            item.unlocked = SaveManager.hasPerks(item.name);
            item.localize();
            if (SteamPlayerPrefs.GetInt("highestBeaten", 0) - 11 >= item.unlockedAfterLevel)
            {
                currentList.Add(item);
            }
        }

        // At least one entry must qualify, otherwise indexing currentList[0] throws.
        currentSelection = currentList[0];

        // clearInfo here does not call populateSelection, so the slots show the locked sticker and
        // the panel stays blank until populateSelection runs.
        clearInfo();
        isLoaded = true;

        dialog01 = ScriptLocalization.Get("Menu/Confirmation04");
        dialog02 = ScriptLocalization.Get("Menu/Confirmation05");
        dialog03 = ScriptLocalization.Get("Menu/Confirmation06");
    }

    public override void ApplyAction()
    {
        // The purchase path is taken only for a locked sticker while the store accepts input.
        if (!currentSelection.unlocked && manager.tutorialManager.allowBtnStore)
        {
            // During the tutorial a purchase is refused silently until canBuy is set. When the
            // tutorial needs Defense or Divekick, any other sticker plays the error sound.
            if (manager.onTutorial)
            {
                if (!manager.tutorialManager.canBuy)
                {
                    return;
                }
                else if ((manager.tutorialManager.needDefense && currentSelection.name != "Defense")
                    || (manager.tutorialManager.needDivekick && currentSelection.name != "Divekick"))
                {
                    AudioManager.PlaySound(errorSound, transform.position);
                    return;
                }
            }

            int currentCoin = SteamPlayerPrefs.GetInt("coins", 0);
            // When coins fall short, nothing happens here: no dialog opens and no sound plays.
            if (currentCoin >= currentSelection.price)
            {
                MenuSelection[] all = UnityEngine.Object.FindObjectsOfType<MenuSelection>();
                foreach (MenuSelection aMenuSelection in all)
                {
                    if (aMenuSelection.enabled)
                    {
                        ConfirmDialogMenu.showConfirmDialogMenu(this.gameObject, aMenuSelection, "ApplyActionConfirmed", string.Empty,
                            dialog01 + currentSelection.textName + dialog02 + currentSelection.price.ToString() + dialog03);
                        break;
                    }
                }
            }
        }
        else if (!currentSelection.isAbility && !checkSelection())
        {
            manager.curPerk = currentSelection.name;
        }
        else
        {
            AudioManager.PlaySound(errorSound, transform.position);
        }
    }

    /// <summary>
    /// Coins are not re-checked here; ApplyAction checked them before opening the dialog. The name
    /// is saved to the ability or perk list and the price is deducted.
    /// </summary>
    public void ApplyActionConfirmed()
    {
        if (currentSelection.isAbility)
        {
            SaveManager.addAbilities(currentSelection.name);
        }
        else
        {
            SaveManager.addPerks(currentSelection.name);
        }

        int currentCoin = SteamPlayerPrefs.GetInt("coins", 0);
        currentCoin -= currentSelection.price;
        SaveManager.setCoins(currentCoin);

        currentSelection.unlocked = true;
        image.SetSprite("PurchaseCards" + currentSelection.name);

        // Abilities show Purchased. Perks show Select, and the manager's perk buttons and
        // selection are refreshed.
        if (currentSelection.isAbility)
        {
            button.text = ScriptLocalization.Get("Menu/Purchased");
        }
        else
        {
            button.text = ScriptLocalization.Get("Menu/Select");
            foreach (combostorePerkButton aCSButton in manager.perksButton)
            {
                aCSButton.updateVisual();
            }
            manager.redoSelection();
        }

        status.SetSprite("PurchaseCheck");
        // Punch tweens jolt the money display sideways and vertically when coins are spent.
        LeanTween.moveLocalX(moneyDisplay.gameObject, -1, 0.3f).setEase(LeanTweenType.punch);
        LeanTween.scaleY(moneyDisplay.gameObject, 0.1f, 0.2f).setEase(LeanTweenType.punch);
        
        // populateSelection runs after unlocked is set, so the sold marker and the button text
        // reflect the purchase.
        populateSelection();
        AudioManager.PlaySound(purchaseSound, transform.position);
    }

    protected override void GUIInputStateExit()
    {
        if (spriteAnimator != null)
        {
            spriteAnimator.StopAndResetFrame();
        }

        sprite.spriteId = toggleState ? standardFrameToggledID : standardFrameID;
    }

    /// <summary>
    /// Returns the centre entry last set by OnStart or populateSelection.
    /// </summary>
    public stickerInfo getCurrentStickerInfo()
    {
        return currentSelection;
    }

    public override void SetHighlight()
    {
        base.SetHighlight();
        redArrowAnimation.Play();
    }

    public override void SetUnhighlight()
    {
        base.SetUnhighlight();
        // Rewind, Sample and Stop put both animations at their first-frame pose and halt them, so
        // the arrow and the list do not stay mid-animation when focus leaves.
        selectListAnimation.Rewind();
        selectListAnimation.Sample();
        selectListAnimation.Stop();
        redArrowAnimation.Rewind();
        redArrowAnimation.Sample();
        redArrowAnimation.Stop();
    }

    /// <summary>
    /// Decrements with wrap-around: below 0 the index jumps to currentList.Count - 1. During the
    /// tutorial, each step also increments numMoveInList on the tutorial manager.
    /// </summary>
    public void Next()
    {
        if (currentList != null && manager.tutorialManager.allowBtnStore)
        {
            AudioManager.PlaySound(moveSound, transform.position);
            if (manager.onTutorial)
            {
                manager.tutorialManager.numMoveInList++;
            }

            currentSelectionIndex--;
            if (currentSelectionIndex < 0)
            {
                currentSelectionIndex = currentList.Count - 1;
            }
            populateSelection();
        }
    }

    /// <summary>
    /// Increments without wrapping; populateSelection reduces the index modulo currentList.Count.
    /// </summary>
    public void Prev()
    {
        if (currentList != null && manager.tutorialManager.allowBtnStore)
        {
            AudioManager.PlaySound(moveSound, transform.position);
            if (manager.onTutorial)
            {
                manager.tutorialManager.numMoveInList++;
            }

            currentSelectionIndex++;
            populateSelection();
        }
    }

    public void clearInfo()
    {
        status.SetSprite("blankFrame");
        input.SetSprite("blankFrame");
        image.SetSprite("blankFrame");
        stickerName.text = string.Empty;
        info.text = string.Empty;
        price.text = string.Empty;
        button.text = "- - -";

        foreach (tk2dSprite itemSprite in itemList)
        {
            itemSprite.SetSprite("AbilityStickerLocked");
        }
    }

    /// <summary>
    /// Reads the two equip slots saved under StruggleAbility1 and 2 or StrugglePerk1 and 2. It
    /// returns true if either slot holds the current name; a missing key reads as empty.
    /// </summary>
    private bool checkSelection()
    {
        string str = currentSelection.isAbility ? "StruggleAbility" : "StrugglePerk";
        return SteamPlayerPrefs.GetString(str + "1", string.Empty) == currentSelection.name || SteamPlayerPrefs.GetString(str + "2", string.Empty) == currentSelection.name;
    }

    /// <summary>
    /// Slot 2 is the centre and sets currentSelection. The index correction maps C#'s negative
    /// remainders back into range: -1 with 7 entries becomes 6. This requires at least three slots,
    /// a non-empty currentList and a soldList at least as long as itemList.
    /// </summary>
    public void populateSelection()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            int index = (currentSelectionIndex + i - 2) % currentList.Count;
            if (index < 0)
            {
                index = currentList.Count + index;
            }

            // SetSprite returns false when no sprite has that name, and the locked sticker art is
            // shown instead.
            if (!itemList[i].SetSprite("AbilitySticker" + currentList[index].name))
            {
                itemList[i].SetSprite("AbilityStickerLocked");
            }

            // The sold overlay of each slot checks the save data for both lists directly, not the
            // entry's unlocked flag.
            if (SaveManager.hasAbilities(currentList[index].name) || SaveManager.hasPerks(currentList[index].name))
            {
                soldList[i].SetActive(true);
            }
            else
            {
                soldList[i].SetActive(false);
            }

            if (i == 2)
            {
                currentSelection = currentList[index];
            }
        }

        if (!image.SetSprite("PurchaseCards" + currentSelection.name))
        {
            image.SetSprite("PurchaseCardsLocked");
        }

        // soldSprite marks the centre entry as owned.
        if (currentSelection.unlocked)
        {
            soldSprite.SetActive(true);
        }
        else
        {
            soldSprite.SetActive(false);
        }

        if (currentSelection.isAbility)
        {
            // Ability entries show their input prompt, with a PS4 suffix added when ControllerType
            // is PS4 (the default when unset is Xbox). A missing prompt sprite leaves a blank
            // frame.
            string str = "inputController" + currentSelection.name;
            if (SteamPlayerPrefs.GetString("ControllerType", "Xbox") == "PS4")
            {
                str += "PS4";
            }
            if (!input.SetSprite(str))
            {
                input.SetSprite("blankFrame");
            }
        }

        // Perks never show an input prompt.
        if (!currentSelection.isAbility)
        {
            input.SetSprite("blankFrame");
        }

        stickerName.text = currentSelection.textName;
        info.text = currentSelection.description;
        price.text = currentSelection.price.ToString();

        status.SetSprite("PurchaseCheck");
        if (!currentSelection.unlocked)
        {
            if (SteamPlayerPrefs.GetInt("coins", 0) >= currentSelection.price)
            {
                button.text = ScriptLocalization.Get("Menu/Buy");
                status.SetSprite("PurchaseCart");
            }
            else
            {
                button.text = ScriptLocalization.Get("Menu/Locked");
                status.SetSprite("PurchaseLock");
            }
        }
        else
        {
            // Owned entries, abilities and perks alike, read Purchased.
            button.text = ScriptLocalization.Get("Menu/Purchased");
        }
    }
}
