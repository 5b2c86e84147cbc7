// Job 10, the combo store: a store scene (store manager, tutorial manager, the shop's selection list
// in its sub menu, the perk list and the two equip slots) run by the frame loop; buying goes through
// the confirm dialog.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

public class Job10StoreTests : GameTest
{
    /// <summary>
    /// Index 0 is "blankFrame". The purchase status sprites ("PurchaseCart", "PurchaseLock") and
    /// the equipped-slot sprite ("AbilityStickerRage") are the ones the asserts look up by name.
    /// </summary>
    static readonly tk2dSpriteCollectionData Sprites = new tk2dSpriteCollectionData(
        "blankFrame", "AbilityStickerLocked", "AbilityStickerRage", "AbilityStickerHeal", "PurchaseCardsRage",
        "PurchaseCardsLocked", "PurchaseCheck", "PurchaseCart", "PurchaseLock", "Rage_01", "Rage_02", "Heal_01",
        "Heal_02", "Tab");

    // An empty save holding the coins, past the tutorial; the keys to shop with.
    static void FreshSave(int coins)
    {
        Scenes.FreshSave();
        SaveManager.setCoins(coins);
        SteamPlayerPrefs.SetInt("DoneTutorial", 1);
        // Only moveRight is rebound, so D moves the shop list.
        Keys.keyList[Keys.KeyEnum.moveRight] = new List<string> { "Keyboard_Key_d" };
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static TextMeshPro Text(GameObject parent, string name) { return Child(parent, name).AddComponent<TextMeshPro>(); }

    static tk2dSprite Sprite(GameObject parent, string name)
    {
        var s = Child(parent, name).AddComponent<tk2dSprite>();
        s.SetSprite(Sprites, 0);
        return s;
    }

    static T Button<T>(GameObject parent, string name) where T : GUIButton
    {
        Sprite(parent, name);
        // The button goes on the sprite object just made, found by name. The names must be unique
        // under the parent, or Find could return another child.
        T b = parent.transform.Find(name).gameObject.AddComponent<T>();
        b.standardFrame = b.overFrame = b.downFrame = b.upFrame = "Tab";
        return b;
    }

    static MenuSelection Menu<T>(GameObject parent, string name, bool enabled) where T : MenuSelection
    {
        // T adds the MenuSelection subtype asked for. The result comes back typed as
        // MenuSelection, so callers cast it to SubMenuSelection where they need one.
        var m = Child(parent, name).AddComponent<T>();
        m.enabled = enabled;
        return m;
    }

    // The shop sells the perks Rage (100) and Heal (40); only the shop's sub menu reads keys.
    static stickerStoreManager BuildStore()
    {
        var root = new GameObject("Store");
        // The root is inactive while the store is wired up, so every component wakes at
        // SetActive(true) with its fields set.
        root.SetActive(false);
        root.AddComponent<GUIManager>().operateSolo = true;
        var store = Child(root, "StoreManager").AddComponent<stickerStoreManager>();
        var tutorial = store.tutorialManager = store.gameObject.AddComponent<comboStoreTutorial>();
        tutorial.manager = store;
        // Of the five cameras, only the shop camera is on, matching the shop sub menu being the
        // only enabled selection.
        Camera Cam(string n, bool on) { var c = Child(root, n).AddComponent<Camera>(); c.enabled = on; return c; }
        store.mainSelection = Cam("MainCam", false);
        store.selectionMenu = Cam("TabsCam", false);
        store.abilityMenu = Cam("ShopCam", true);
        store.slotCamera = Cam("SlotCam", false);
        store.perkCamera = Cam("PerkCam", false);
        store.mainSelMenu = Menu<MenuSelection>(root, "MainMenu", false);
        store.selectionSub = (SubMenuSelection)Menu<SubMenuSelection>(root, "Tabs", false);
        store.abilitySub = (SubMenuSelection)Menu<SubMenuSelection>(root, "Shop", true);
        store.equipeSelection = Menu<MenuSelection>(root, "Slots", false);
        store.perkSelection = Menu<MenuSelection>(root, "Perks", false);

        // The same SelectionListNew is the shop's only button and also its selectionList. The
        // tutorial manager is given it too.
        var list = Button<SelectionListNew>(root, "SelectionList");
        list.manager = store;
        list.menuSelection = store.abilitySub;
        tutorial.selList = list;
        var listGo = list.gameObject;
        list.selectListAnimation = Child(listGo, "ListAnim").AddComponent<Animation>();
        list.redArrowAnimation = Child(listGo, "ArrowAnim").AddComponent<Animation>();
        list.status = Sprite(listGo, "Status");
        list.input = Sprite(listGo, "Input");
        list.image = Sprite(listGo, "Image");
        list.stickerName = Text(listGo, "Name");
        list.info = Text(listGo, "Info");
        list.price = Text(listGo, "Price");
        list.button = Text(listGo, "Button");
        list.moneyDisplay = Child(listGo, "Money").transform;
        list.soldSprite = Child(listGo, "Sold");
        list.itemList = new List<tk2dSprite>();
        list.soldList = new List<GameObject>();
        // Five item sprites, each with a sold marker at the same index in soldList.
        for (int i = 0; i < 5; i++)
        {
            list.itemList.Add(Sprite(listGo, "Item" + i));
            list.soldList.Add(Child(listGo, "Sold" + i));
        }
        list.abilityList = new List<SelectionListNew.stickerInfo>();
        // No abilities are on sale. Heal is listed before Rage, so the list opens on Heal and one
        // move right reaches Rage.
        list.perkList = new List<SelectionListNew.stickerInfo>
        {
            new SelectionListNew.stickerInfo { name = "Heal", isAbility = false, price = 40 },
            new SelectionListNew.stickerInfo { name = "Rage", isAbility = false, price = 100 },
        };
        store.abilitySub.menuButtons.Add(list);
        store.abilitySub.selectionList = list;
        // With leftRightKeys on, the moveRight key moves the shop list.
        store.abilitySub.leftRightKeys = true;

        var perks = new List<combostorePerkButton>();
        // Rage is built first, so perksButton[0] is Rage, as the first test reads it.
        foreach (string perk in new[] { "Rage", "Heal" })
        {
            var b = Button<combostorePerkButton>(root, "Perk" + perk);
            b.gameObject.AddComponent<Animation>();
            b.perkName = perk;
            b.manager = store;
            b.moveSprite = b.GetComponent<tk2dSprite>();
            b.highlight = Child(b.gameObject, "Highlight");
            b.perkText = Text(b.gameObject, "Text");
            // Every perk button writes its description to the list's info text.
            b.descShower = list.info;
            perks.Add(b);
        }
        store.perksButton = perks.ToArray();
        var slots = new List<stickerStoreBtnEquip>();
        foreach (string slot in new[] { "StrugglePerk1", "StrugglePerk2" })
        {
            var b = Button<stickerStoreBtnEquip>(root, slot);
            b.gameObject.AddComponent<Animation>();
            b.saveName = slot;
            b.manager = store;
            b.menuSelection = store.equipeSelection;
            b.highlight = Child(b.gameObject, "Highlight");
            store.equipeSelection.menuButtons.Add(b);
            slots.Add(b);
        }
        // Each slot knows the other. Equipping a perk already in the other slot swaps the two, as
        // the tutorial test checks.
        slots[0].otherPerk = slots[1];
        slots[1].otherPerk = slots[0];
        store.perksSlot = slots.ToArray();
        root.SetActive(true);
        return store;
    }

    static void Tap(KeyCode key)
    {
        // Three frames after the release let the store and the confirm dialog react.
        Scenes.Tap(key, framesAfter: 3);
    }

    static SelectionListNew List(stickerStoreManager store) { return store.abilitySub.selectionList; }

    [Fact]
    public void Buying_a_perk_takes_its_price_and_lets_it_be_equipped()
    {
        // 150 coins buys Rage (100) and leaves 50.
        FreshSave(150);
        stickerStoreManager store = BuildStore();
        PlayerLoop.Run(3);
        Assert.Equal("Heal", List(store).getCurrentStickerInfo().name);
        Tap(KeyCode.D);   // the list moves on to Rage
        Assert.Equal("Rage", List(store).getCurrentStickerInfo().name);
        Assert.Equal("Buy", List(store).button.text);

        // Return opens the confirm dialog, which disables the shop's sub menu. The second Return
        // answers yes.
        Tap(KeyCode.Return);
        Assert.True(ConfirmDialogMenu.dialogIsOpen);
        Assert.False(store.abilitySub.enabled);
        Tap(KeyCode.Return);    // yes
        Assert.False(ConfirmDialogMenu.dialogIsOpen);
        Assert.True(store.abilitySub.enabled);
        Assert.Equal(50, SaveManager.getCoins());
        Assert.True(SaveManager.hasPerks("Rage"));
        Assert.Equal("Purchased", List(store).button.text);
        Assert.True(List(store).soldSprite.activeSelf);

        // The perk list picks the bought perk up; choosing it opens the slots and slot 1 takes it.
        combostorePerkButton rage = store.perksButton[0];
        Assert.True(rage.unlocked);
        // Only owned perks are listed: Rage is the only perk bought, so it is the only button.
        Assert.Equal(new List<GUIButton> { rage }, store.perkSelection.menuButtons);
        store.activatePerkSelection();
        rage.ApplyAction();
        Assert.Equal("Rage", store.curPerk);
        // With Rage as curPerk, slot 1 stores it as selected perk 1 and shows the Rage sticker.
        store.perksSlot[0].ApplyAction();
        Assert.Equal("Rage", SaveManager.getSelectedPerk(1));
        Assert.Equal(Sprites.GetSpriteIdByName("AbilityStickerRage"), store.perksSlot[0].GetComponent<tk2dSprite>().spriteId);
        Assert.True(store.perkCamera.enabled);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Theory]
    [InlineData(99, false)]
    [InlineData(100, true)]
    public void Buying_is_refused_without_enough_coins(int coins, bool bought)
    {
        FreshSave(coins);
        stickerStoreManager store = BuildStore();
        PlayerLoop.Run(3);
        Tap(KeyCode.D);
        // The shop is left on Rage, price 100. With 99 coins it shows Locked, and with exactly 100
        // it shows Buy, so an equal amount is enough.
        Assert.Equal(bought ? "Buy" : "Locked", List(store).button.text);
        Assert.Equal(Sprites.GetSpriteIdByName(bought ? "PurchaseCart" : "PurchaseLock"), List(store).status.spriteId);

        Tap(KeyCode.Return);
        // When locked, Return opens no dialog and the sub menu stays enabled.
        Assert.Equal(!bought, store.abilitySub.enabled);   // the confirm dialog takes the keys
        if (bought) Tap(KeyCode.Return);
        Assert.Equal(bought, SaveManager.hasPerks("Rage"));
        // Buying at exactly 100 leaves 0 coins. A refused purchase leaves the coins untouched.
        Assert.Equal(bought ? 0 : coins, SaveManager.getCoins());
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void The_tutorial_lets_only_its_item_be_bought_and_slot_two_waits_for_slot_one()
    {
        FreshSave(500);
        SaveManager.addPerks("Rage");
        stickerStoreManager store = BuildStore();
        PlayerLoop.Run(3);
        // The tutorial flags are set after the store has started up. The Return below is pressed
        // while the list is still on Heal.
        store.onTutorial = true;
        store.tutorialManager.needDefense = true;
        Tap(KeyCode.Return);    // Heal is not the item the tutorial asks for
        // The sub menu stays enabled, so no confirm dialog opened for Heal.
        Assert.True(store.abilitySub.enabled);
        store.onTutorial = false;

        store.curPerk = "Rage";
        store.perksSlot[1].ApplyAction();   // slot 2 refuses while slot 1 is empty
        // Slot 2 stays empty and the chosen perk is kept, so it can still go into slot 1.
        Assert.Equal("", SaveManager.getSelectedPerk(2));
        Assert.Equal("Rage", store.curPerk);
        store.perksSlot[0].ApplyAction();
        SaveManager.addPerks("Heal");
        store.curPerk = "Heal";
        store.perksSlot[1].ApplyAction();
        Assert.Equal(("Rage", "Heal"), (SaveManager.getSelectedPerk(1), SaveManager.getSelectedPerk(2)));
        // Putting a perk into the other slot swaps the two.
        store.curPerk = "Rage";
        // Rage is already in slot 1, so putting it in slot 2 moves Heal to slot 1.
        store.perksSlot[1].ApplyAction();
        Assert.Equal(("Heal", "Rage"), (SaveManager.getSelectedPerk(1), SaveManager.getSelectedPerk(2)));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void The_training_list_checks_the_coins_again_when_the_purchase_is_confirmed()
    {
        FreshSave(100);
        var root = new GameObject("Training");
        root.SetActive(false);
        root.AddComponent<GUIManager>().operateSolo = true;
        var menu = Menu<MenuSelection>(root, "Menu", true);
        var list = Button<SelectionList>(root, "SelectionList");
        list.menuSelection = menu;
        list.status = Sprite(root, "Status");
        list.image = Sprite(root, "Image");
        list.enemySprite = Sprite(root, "Enemy");
        list.textName = Text(root, "Name");
        list.info = Text(root, "Info");
        list.price = Text(root, "Price");
        list.button = Text(root, "Button");
        // Three item sprites for the opponents shown in the list.
        list.itemList = new List<tk2dSprite> { Sprite(root, "I0"), Sprite(root, "I1"), Sprite(root, "I2") };
        list.enemyList = new List<SelectionList.enemyInfo>
        {
            new SelectionList.enemyInfo { name = "YellowPutty" },
            new SelectionList.enemyInfo { name = "Ninja", price = 100 },
        };
        // This button isn't in the menu's buttons; the test calls ApplyAction on it directly to
        // step to the next opponent.
        var next = Button<SelectionButton>(root, "Next");
        next.buttonType = SelectionButton.directionType.next;
        menu.menuButtons.Add(list);
        root.SetActive(true);
        PlayerLoop.Run(2);
        Assert.Equal("Select", list.button.text);   // the first opponent is always open

        next.ApplyAction();
        // Ninja costs 100 and isn't owned, so the button offers Buy.
        Assert.Equal("Buy", list.button.text);
        Tap(KeyCode.Return);
        Assert.False(menu.enabled);
        // The coins drop below the price after the dialog opened and before it is confirmed.
        SaveManager.setCoins(60);   // spent elsewhere while the dialog is open
        Tap(KeyCode.Return);
        Assert.True(menu.enabled);
        // The purchase is refused at the confirm step with 60 coins, so the coins stay at 60.
        Assert.False(SaveManager.hasEnemies("Ninja"));
        Assert.Equal(60, SaveManager.getCoins());

        SaveManager.setCoins(100);
        // The first Return opens the dialog again and the second confirms it, now with exactly 100
        // coins, leaving 0.
        Tap(KeyCode.Return);
        Tap(KeyCode.Return);
        Assert.True(SaveManager.hasEnemies("Ninja"));
        Assert.Equal(0, SaveManager.getCoins());
        Assert.Equal("Select", list.button.text);
        Assert.Empty(PlayerLoop.Errors);
    }
}
