// Job 9, the sticker book: a sticker picked up in a level, kept by the save at the level's end, then
// shown in the book scene (manager, two menu selections, 18 sticker slots) browsed with keys.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

public class Job09StickerBookTests : GameTest
{
    /// <summary>
    /// Index 0 is "blankFrame", the sprite every new sprite here starts on. The other names are
    /// looked up by GetSpriteIdByName in the asserts.
    /// </summary>
    static readonly tk2dSpriteCollectionData Sprites = new tk2dSpriteCollectionData(
        "blankFrame", "Sticker_07", "Sticker_08", "Sticker_12", "Big_07", "Big_12", "Back");

    // An empty save with the book's tutorial seen; the keys to browse it.
    static void FreshSave()
    {
        Scenes.FreshSave();
        SteamPlayerPrefs.SetInt("TutorialBook", 1);
        // Only the browse keys are rebound, so D and A move across the sticker slots.
        Keys.keyList[Keys.KeyEnum.moveRight] = new List<string> { "Keyboard_Key_d" };
        Keys.keyList[Keys.KeyEnum.moveLeft] = new List<string> { "Keyboard_Key_a" };
    }

    static T Button<T>(GameObject parent, string name) where T : GUIButton
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        // The sprite starts on "blankFrame" (index 0).
        go.AddComponent<tk2dSprite>().SetSprite(Sprites, 0);
        T b = go.AddComponent<T>();
        // Every frame name of the button is "blankFrame", which exists in Sprites, so a state
        // change always lands on a real sprite.
        b.standardFrame = b.overFrame = b.downFrame = b.upFrame = "blankFrame";
        return b;
    }

    static TextMeshPro Text(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<TextMeshPro>();
    }

    static stickerBookInfo Info(int n)
    {
        // The sprite name is zero-padded to two digits: 7 gives "Sticker_07" and 12 gives
        // "Sticker_12", matching the collection. bigStickerID is the same number, and the test
        // expects Big_07 and Big_12 for these two.
        return new stickerBookInfo { name = "S" + n, spriteName = "Sticker_" + n.ToString("00"), internalNumber = n, bigStickerID = n };
    }

    // Pages hold one sticker each: 7, 8, 12, then an empty one.
    static StickerBookManager BuildBook()
    {
        var root = new GameObject("Book");
        // The root stays inactive while the fields are filled. The components wake only at
        // SetActive(true) below, with everything assigned.
        root.SetActive(false);
        root.AddComponent<GUIManager>().operateSolo = true;
        Text(root, "StickerInfoText");
        var go = new GameObject("StickerBookManager");
        go.transform.parent = root.transform;
        var book = go.AddComponent<StickerBookManager>();
        book.backMenuSelection = go.AddComponent<MenuSelection>();
        book.stickerSelection = new GameObject("Stickers").AddComponent<MenuSelection>();
        book.stickerSelection.transform.parent = root.transform;
        book.backCamera = new GameObject("BackCam").AddComponent<Camera>();
        book.stickerCamera = new GameObject("StickerCam").AddComponent<Camera>();
        book.stickerCollectionText = Text(root, "Collection");
        book.leftPageNumber = Text(root, "Left");
        book.rightPageNumber = Text(root, "Right");
        book.stickerInfoTextMesh = Text(root, "Info");
        book.bigSprite = new GameObject("Big").AddComponent<tk2dSprite>();
        book.bigSprite.SetSprite(Sprites, 0);
        book.blackBackground = new GameObject("Black").AddComponent<tk2dSprite>();
        // The dimmed background colour (alpha 0.8) and the hidden one (alpha 0). After a big
        // sticker closes, the test expects backHidden.
        book.backShown = new Color(0, 0, 0, 0.8f);
        book.backHidden = new Color(0, 0, 0, 0);
        book.backMenuSelection.menuButtons.Add(Button<GUIButton>(root, "Back"));
        book.stickerList = new List<StickerButton>();
        // Eighteen slots: nine for each page of a spread.
        for (int i = 0; i < 18; i++)
        {
            var b = Button<StickerButton>(root, "Slot" + i);
            b.manager = book;
            b.menuSelection = book.stickerSelection;
            b.highlight = new GameObject("Highlight");
            b.highlight.transform.parent = b.transform;
            book.stickerList.Add(b);
        }
        // Slot 0 is the left page's first, slot 9 the right page's; the right edge turns the page.
        book.stickerList[0].rightButton = book.stickerList[9];
        // Slots 0 and 9 point at each other in both directions. The gotoRight and gotoLeft flags
        // mark these moves as page turns; after a turn, the test expects slot 0 highlighted when
        // turning right.
        book.stickerList[9].leftButton = book.stickerList[0];
        book.stickerList[9].rightButton = book.stickerList[0];
        book.stickerList[9].gotoRight = true;
        book.stickerList[0].leftButton = book.stickerList[9];
        book.stickerList[0].gotoLeft = true;
        book.stickerSelection.menuButtons = new List<GUIButton>(book.stickerList);
        book.stickerBook = new List<StickerBookManager.stickerPage>();
        // Four pages make two spreads: pages 1–2 hold stickers 7 and 8, pages 3–4 hold sticker 12
        // and nothing. Each page's one sticker shows in that page's first slot (slot 0 or slot 9).
        foreach (int n in new[] { 7, 8, 12 })
            book.stickerBook.Add(new StickerBookManager.stickerPage { stickerList = new List<stickerBookInfo> { Info(n) } });
        book.stickerBook.Add(new StickerBookManager.stickerPage { stickerList = new List<stickerBookInfo>() });
        root.SetActive(true);
        return book;
    }

    static void Tap(KeyCode key)
    {
        Input.Press(key);
        PlayerLoop.Frame();
        Input.Release(key);
        PlayerLoop.RunFor(0.25f);
    }

    /// <summary>
    /// The sprite id a slot currently displays, for comparing with GetSpriteIdByName.
    /// </summary>
    static int Shown(StickerButton b) { return b.GetComponent<tk2dSprite>().spriteId; }

    [Fact]
    public void A_sticker_picked_up_in_a_level_shows_in_the_book_and_opens_big()
    {
        FreshSave();
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        // The camera is built inactive, so newStickerAnimation and cameraEffectAdditions wake with
        // their fields already set.
        cam.SetActive(false);
        cam.AddComponent<Camera>();
        var anim = cam.AddComponent<newStickerAnimation>();
        anim.stickerSprite = new GameObject("NewSticker").AddComponent<tk2dSprite>();
        anim.stickerSprite.SetSprite(Sprites, 0);
        anim.blackBarSprite = new GameObject("NewBar").AddComponent<tk2dSprite>();
        var effects = cam.AddComponent<cameraEffectAdditions>();
        effects.enabled = false;
        effects.stickerPickupEffect = new GameObject("StickerFx").AddComponent<ParticleSystem>();
        cam.SetActive(true);

        var pickup = new GameObject("Sticker");
        pickup.SetActive(false);
        pickup.AddComponent<tk2dSprite>().SetSprite(Sprites, 0);
        pickup.AddComponent<StickerPickUp>().stickerNumber = 7;
        // No BoxCollider is added here. The test relies on one already existing after the
        // components above are added.
        pickup.GetComponent<BoxCollider>().isTrigger = true;
        new GameObject("Glow").transform.parent = pickup.transform;
        pickup.transform.Find("Glow").gameObject.AddComponent<ParticleSystem>();
        pickup.SetActive(true);

        var player = new GameObject("Player");
        // The player starts at x = 5, away from the pickup at the origin, so nothing touches yet.
        player.transform.position = new Vector3(5f, 0f, 0f);
        player.AddComponent<BoxCollider>();
        // A kinematic Rigidbody gives the trigger contact without physics moving the player.
        // Player is disabled, so its own update does not run.
        player.AddComponent<Rigidbody>().isKinematic = true;
        player.AddComponent<Player>().enabled = false;

        PlayerLoop.Frame();
        // Before contact, the pickup already displays its own sticker, 7.
        Assert.Equal(Sprites.GetSpriteIdByName("Sticker_07"), pickup.GetComponent<tk2dSprite>().spriteId);
        // Moving to the origin overlaps the pickup. The three frames give the trigger time to fire
        // and the pickup animation time to start.
        player.transform.position = Vector3.zero;
        PlayerLoop.Run(3);
        // The sticker is held in levelStickers only until saveStickers writes it to the save
        // below.
        Assert.Equal(new List<int> { 7 }, SaveManager.levelStickers);
        Assert.False(pickup.GetComponent<MeshRenderer>().enabled);
        Assert.True(anim.blackBarSprite.gameObject.activeSelf);
        Assert.Equal(Sprites.GetSpriteIdByName("Sticker_07"), anim.stickerSprite.spriteId);
        Assert.Empty(PlayerLoop.Errors);

        // The level's end keeps the stickers found; the book is another scene.
        SaveManager.saveStickers();
        Assert.True(SaveManager.getSticker(7));
        // Clears the frame loop, as when leaving the level for the book scene.
        PlayerLoop.Reset();
        StickerBookManager book = BuildBook();
        PlayerLoop.Run(2);
        Assert.Equal("Collection  1/90", book.stickerCollectionText.text);
        // Sticker 7 is saved, so slot 0 (page 1) shows it. Slot 9 (page 2, sticker 8) was never
        // found and stays blank.
        Assert.Equal(Sprites.GetSpriteIdByName("Sticker_07"), Shown(book.stickerList[0]));
        Assert.Equal(Sprites.GetSpriteIdByName("blankFrame"), Shown(book.stickerList[9]));
        Assert.True(book.stickerList[0].highlight.activeSelf);

        // Return on slot 0 opens sticker 7 big, using its bigStickerID 7 to pick "Big_07".
        Tap(KeyCode.Return);
        Assert.True(book.showingBigSticker);
        Assert.True(book.bigSprite.CachedRenderer.enabled);
        Assert.Equal(Sprites.GetSpriteIdByName("Big_07"), book.bigSprite.spriteId);
        PlayerLoop.RunFor(0.5f);
        Tap(KeyCode.Escape);
        Assert.False(book.showingBigSticker);
        // After Escape, another 0.3 seconds pass before the renderer is off and the background is
        // back to backHidden.
        PlayerLoop.RunFor(0.3f);
        Assert.False(book.bigSprite.CachedRenderer.enabled);
        Assert.Equal(book.backHidden, book.blackBackground.color);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void The_edge_slots_turn_the_pages_only_while_another_spread_remains()
    {
        FreshSave();
        // Only sticker 12 is saved, so only page 3 has an image.
        SaveManager.levelStickers.Add(12);
        SaveManager.saveStickers();
        StickerBookManager book = BuildBook();
        PlayerLoop.Run(2);
        Assert.Equal(("1", "2"), (book.leftPageNumber.text, book.rightPageNumber.text));

        Tap(KeyCode.D);   // within the spread, left page to right page
        Assert.True(book.stickerList[9].highlight.activeSelf);
        // The second D starts from slot 9, whose right move turns the page. It lands on slot 0 of
        // pages 3–4, showing sticker 12.
        Tap(KeyCode.D);   // the right edge turns to pages 3 and 4
        Assert.Equal(("3", "4"), (book.leftPageNumber.text, book.rightPageNumber.text));
        Assert.Equal(Sprites.GetSpriteIdByName("Sticker_12"), Shown(book.stickerList[0]));
        Assert.True(book.stickerList[0].highlight.activeSelf);
        Tap(KeyCode.Return);
        Assert.Equal(Sprites.GetSpriteIdByName("Big_12"), book.bigSprite.spriteId);
        PlayerLoop.RunFor(0.5f);
        Tap(KeyCode.Escape);
        // A full second after closing, before the page checks.
        PlayerLoop.RunFor(1f);

        // pageNext and pagePrev report whether another spread exists. Pages 3–4 are the last
        // spread and 1–2 the first, so both return false at these points.
        Assert.False(book.pageNext());    // no spread after the last
        // A from slot 0 follows its left link with gotoLeft, turning back to pages 1–2 onto slot
        // 9.
        Tap(KeyCode.A);   // the left edge turns back
        Assert.Equal(("1", "2"), (book.leftPageNumber.text, book.rightPageNumber.text));
        Assert.False(book.pagePrev());

        // A sticker not found stays blank and doesn't open.
        Assert.Equal(Sprites.GetSpriteIdByName("blankFrame"), Shown(book.stickerList[9]));
        // Slot 9 holds sticker 8, which isn't saved, so Return opens nothing.
        Tap(KeyCode.Return);
        Assert.False(book.showingBigSticker);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Theory]
    [InlineData(1234, 1234)]
    [InlineData(5000000, 999999)]
    public void The_coin_counter_follows_the_saved_coins_capped_for_display(int coins, int shown)
    {
        FreshSave();
        var go = new GameObject("Coins");
        var text = go.AddComponent<TextMeshPro>();
        go.AddComponent<StickerBookCoinCounter>();
        // A fresh save has no coins, so the counter first reads "0".
        PlayerLoop.Frame();
        Assert.Equal("0", text.text);
        SaveManager.setCoins(coins);
        PlayerLoop.Frame();
        // The expected text uses the same "N0" format as the display, so digit grouping follows
        // the current culture. 5,000,000 coins show as the cap of 999,999.
        Assert.Equal(shown.ToString("N0"), text.text);
    }
}
