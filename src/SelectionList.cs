/*
 * Drives a vertically scrolling carousel of training enemies. OnStart loads each entry's unlocked
 * flag from SaveManager and its localized text. populateSelection redraws the visible slots and
 * the detail panel around a cyclic index that Next and Prev move. While highlighted, Update turns
 * the vertical axis into Next or Prev calls at most once per movementDelay. ApplyAction either
 * opens a purchase confirmation for a locked enemy, whose callback ApplyActionConfirmed spends
 * coins and unlocks it, or stores the chosen enemy and swaps to the sub-menu camera; BackAction
 * undoes that swap.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using Steamworks;
using UnityEngine;

public class SelectionList : GUIButton
{
    [System.Serializable]
    public class enemyInfo
    {
        public string name;
        private string _textName;

        public string textName
        {
            get { return _textName; }
        }

        private string _description;

        public string description
        {
            get { return _description; }
        }

        public int price;
        public bool unlocked;

        /// <summary>
        /// Must run before textName or description are read, because both stay null until then;
        /// OnStart calls it for every entry.
        /// </summary>
        public void localize()
        {
            _description = ScriptLocalization.Get("Training/" + name);
            _textName = ScriptLocalization.Get("Training/Name_" + name);
        }
    }

    /// <summary>
    /// Minimum number of seconds between two scroll steps from the vertical axis, compared against
    /// movementTime in Update.
    /// </summary>
    public float movementDelay = 0.3f;

    public Camera activatingCameras;
    public Camera deactivatingCameras;
    public GameObject subMenu;

    public AudioClip purchaseSound;
    public AudioClip selectSound;
    public AudioClip errorSound;
    public AudioClip slidingSound;

    public tk2dSprite status;
    public tk2dSprite image;
    public tk2dSprite enemySprite;
    public TextMeshPro textName;
    public TextMeshPro info;
    public TextMeshPro price;
    public TextMeshPro button;
    public GUIButton backButton;


    public List<tk2dSprite> itemList;
    public List<enemyInfo> enemyList;

    /// <summary>
    /// Time.time of the last scroll step; starting at 0 lets the first input pass the delay check
    /// at once.
    /// </summary>
    private float movementTime;
    private enemyInfo currentSelection;
    /// <summary>
    /// Not kept inside 0..Count-1: Prev raises it without bound and populateSelection folds it back
    /// with a modulo.
    /// </summary>
    private int currentSelectionIndex;
    /// <summary>
    /// Tracks the button's highlight state and gates all input handling in Update; BackAction sets
    /// it again on return from the sub-menu.
    /// </summary>
    private bool isHighlighted;
    /// <summary>
    /// Three localized fragments joined around the enemy name and price to build the purchase
    /// confirmation text.
    /// </summary>
    private string dialog01, dialog02, dialog03;

    public override void OnStart()
    {
        base.OnStart();

        currentSelectionIndex = 0;
        movementTime = 0f;
        if (!SaveManager.initialized)
        {
            SaveManager.init();
        }

        foreach (enemyInfo item in enemyList)
        {
            item.unlocked = SaveManager.hasEnemies(item.name);
            item.localize();
            // YellowPutty is forced unlocked after the save lookup, so it is selectable even with
            // no saved record.
            if (item.name == "YellowPutty")
            {
                item.unlocked = true;
            }
        }
        // clearInfo blanks the panel and then calls populateSelection, so the panel is filled from
        // index 0 at once; enemyList must already be non-empty here.
        clearInfo();
        isHighlighted = false;

        dialog01 = ScriptLocalization.Get("Menu/Confirmation04");
        dialog02 = ScriptLocalization.Get("Menu/Confirmation05");
        dialog03 = ScriptLocalization.Get("Menu/Confirmation06");
    }


    public override void SetHighlight()
    {
        base.SetHighlight();
        isHighlighted = true;
    }

    public override void SetUnhighlight()
    {
        base.SetUnhighlight();
        isHighlighted = false;
    }

    public override void ApplyAction()
    {
        // Relies on currentSelection having been set by populateSelection, which OnStart reaches
        // through clearInfo.
        if (!currentSelection.unlocked)
        {
            // The dialog is attached to the first enabled MenuSelection found; if none is enabled,
            // no dialog opens.
            MenuSelection[] all = UnityEngine.Object.FindObjectsOfType<MenuSelection>();
            foreach (MenuSelection aMenuSelection in all)
            {
                if (aMenuSelection.enabled)
                {
                    // Passes this object and the method name ApplyActionConfirmed as the confirm
                    // target. The message reads fragment, name, fragment, price, fragment.
                    ConfirmDialogMenu.showConfirmDialogMenu(this.gameObject, aMenuSelection, "ApplyActionConfirmed", string.Empty,
                        dialog01 + currentSelection.textName + dialog02 + currentSelection.price.ToString() + dialog03);
                    break;
                }
            }
        }
        else
        {
            isHighlighted = false;
            enemySprite.SetSprite(currentSelection.name + "Model");

            // The chosen enemy is persisted under the enemyType key.
            SteamPlayerPrefs.SetString("enemyType", currentSelection.name);

            // Colliders of every button under the outgoing camera's menus are disabled so clicks
            // cannot reach the hidden menu; BackAction turns them back on.
            foreach (MenuSelection aMenuSelection in deactivatingCameras.GetComponent<MenuSelectionControl>().MenuSelections)
            {
                foreach (GUIButton aGUIButton in aMenuSelection.menuButtons)
                {
                    aGUIButton.GetComponent<BoxCollider>().enabled = false;
                }
            }
            deactivatingCameras.enabled = false;
            activatingCameras.enabled = true;
            subMenu.SetActive(true);

            // Each button under the now active sub-menu receives this list through
            // OnSuperMenuStart.
            GUIButton[] otherGUIButtons = subMenu.GetComponentsInChildren<GUIButton>();
            foreach (GUIButton aGUIButton in otherGUIButtons)
            {
                aGUIButton.OnSuperMenuStart(this);
            }
        }
    }

    /// <summary>
    /// Runs after the confirmation. Coins are re-read and checked again; if they fall short,
    /// nothing changes and no sound plays. On success the name is saved, the price is deducted, and
    /// populateSelection redraws the carousel with the entry in colour.
    /// </summary>
    public void ApplyActionConfirmed()
    {
        int currentCoin = SteamPlayerPrefs.GetInt("coins", 0);
        if (currentCoin >= currentSelection.price)
        {
            SaveManager.addEnemies(currentSelection.name);
            currentCoin -= currentSelection.price;
            SaveManager.setCoins(currentCoin);

            currentSelection.unlocked = true;
            image.SetSprite(currentSelection.name);
            button.text = ScriptLocalization.Get("Menu/Select");
            status.SetSprite("PurchaseCheck");
            AudioManager.PlaySound(purchaseSound, transform.position);
            populateSelection();
        }
    }

    /// <summary>
    /// Stops any frame animation and returns the base sprite to its toggled or untoggled resting
    /// frame.
    /// </summary>
    protected override void GUIInputStateExit()
    {
        if (spriteAnimator != null)
        {
            spriteAnimator.StopAndResetFrame();
        }

        sprite.spriteId = toggleState ? standardFrameToggledID : standardFrameID;
    }

    public void Update()
    {
        if (isHighlighted)
        {
            // The back key is checked inside this delay too, so it is ignored for movementDelay
            // seconds after a scroll step.
            if (Time.time - movementTime >= movementDelay)
            {
                // Pushing up past 0.8 calls Next, which lowers the index; pushing down below -0.8
                // calls Prev, which raises it. Smaller axis values are ignored.
                if (Keys.GetAxisPressed("Vertical") > 0.8f)
                {
                    Next();
                    movementTime = Time.time;
                    AudioManager.PlaySound(selectSound, transform.position);
                }
                if (Keys.GetAxisPressed("Vertical") < -0.8f)
                {
                    Prev();
                    movementTime = Time.time;
                    AudioManager.PlaySound(selectSound, transform.position);
                }
                if (backButton != null && Keys.KeyDown(Keys.KeyEnum.back))
                {
                    // Hands focus to backButton through the owning MenuSelection rather than
                    // acting on it directly.
                    menuSelection.UnhighlightExceptForButtonAndAnimate(backButton);
                }
            }
        }
    }

    /// <summary>
    /// Reverses the else branch of ApplyAction: it re-enables the outgoing menu's colliders,
    /// restores the cameras, hides the sub-menu and lets Update accept input again.
    /// </summary>
    public void BackAction()
    {
        foreach (MenuSelection aMenuSelection in deactivatingCameras.GetComponent<MenuSelectionControl>().MenuSelections)
        {
            foreach (GUIButton aGUIButton in aMenuSelection.menuButtons)
            {
                aGUIButton.GetComponent<BoxCollider>().enabled = true;
            }
        }
        deactivatingCameras.enabled = true;
        activatingCameras.enabled = false;
        subMenu.SetActive(false);
        isHighlighted = true;
    }

    /// <summary>
    /// Decrements with wrap-around: with 6 enemies, index 0 becomes 5. Does nothing when enemyList
    /// is null.
    /// </summary>
    public void Next()
    {
        if (enemyList != null)
        {
            currentSelectionIndex--;
            if (currentSelectionIndex < 0)
            {
                currentSelectionIndex = enemyList.Count - 1;
            }
            populateSelection();
        }
    }

    /// <summary>
    /// Increments without wrapping; populateSelection takes the value modulo enemyList.Count, so
    /// index 7 with 6 enemies shows entry 1.
    /// </summary>
    public void Prev()
    {
        if (enemyList != null)
        {
            currentSelectionIndex++;
            populateSelection();
        }
    }

    /// <summary>
    /// Resets every panel field to a blank frame and placeholder text, then repopulates them from
    /// the current index straight away.
    /// </summary>
    public void clearInfo()
    {
        status.SetSprite("blankFrame");
        image.SetSprite("blankFrame");
        textName.text = string.Empty;
        info.text = string.Empty;
        price.text = string.Empty;
        button.text = "- - -";

        populateSelection();
    }

    /// <summary>
    /// Returns the position of the first entry whose name matches, or 0 when none matches, so an
    /// unknown name lands on the first enemy.
    /// </summary>
    public int getIndexOf(string name, stickerType stickerType)
    {
        for (int i = 0; i < enemyList.Count; i++)
        {
            if (enemyList[i].name == name)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Copies another list button's index and redraws; the index needs no range check because
    /// populateSelection wraps it.
    /// </summary>
    public void setList(PopulateListButton populateListButton, stickerType stickerType)
    {
        currentSelectionIndex = populateListButton.currentSelectionIndex;
        populateSelection();
    }

    /// <summary>
    /// Fills itemList so that slot 2 is the centre and holds currentSelection. Example with 5
    /// slots, 4 enemies and index 0: slot 0 computes (0-2)%4 = -2, corrected to 2, so the slots
    /// show entries 2, 3, 0, 1, 2. C#'s % keeps the sign of the dividend, which is why the
    /// correction is needed. This requires at least three slots and a non-empty enemyList, because
    /// a zero count throws on the modulo.
    /// </summary>
    private void populateSelection()
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            int index = (currentSelectionIndex + i - 2) % enemyList.Count;
            if (index < 0)
            {
                index = enemyList.Count + index;
            }

            // Locked entries use the same sprite name with a BW suffix.
            string name = enemyList[index].unlocked ? enemyList[index].name : enemyList[index].name + "BW";
            itemList[i].SetSprite(name);
            if (i == 2)
            {
                currentSelection = enemyList[index];
            }
        }

        string resultName = currentSelection.name + (currentSelection.unlocked ? string.Empty : "BW");

        image.SetSprite(resultName);
        textName.text = currentSelection.textName;
        info.text = currentSelection.description;
        price.text = currentSelection.price.ToString();

        // PurchaseCheck is the default status icon. For a locked entry it is replaced by a cart
        // when the entry is affordable, or by a lock when it is not.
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
            button.text = ScriptLocalization.Get("Menu/Select");
        }

        // The sliding sound plays on every redraw, including the one during OnStart and the one
        // after a purchase.
        AudioManager.PlaySound(slidingSound, transform.position);
    }
}
