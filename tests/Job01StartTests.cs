// Job 1, the start: the splash object as Program.Main builds it, run by the frame loop; then a
// menu button loading a scene behind the AutoFade overlay from Resources/AutoFade.prefab.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using static Scenes;

/// <summary>
/// Drives the game's start flow without a display: each test builds or registers scenes, runs
/// frames through PlayerLoop, and checks scene loads, fade alpha, Time.time and saved prefs. Scenes
/// are registered by build index and name with a builder delegate that fills the scene when it
/// loads, so BuildMenu and BuildCamera supply whole scene contents. Input comes through Tap from
/// the statically imported Scenes, which the constructor switches on with KeysOn. Every test ends
/// by asserting PlayerLoop.Errors is empty, so an exception raised inside a component during a
/// frame fails the test even when the state checks pass.
/// </summary>
public class Job01StartTests : GameTest
{
    /// <summary>
    /// xUnit creates a fresh instance for each test, so key input is switched on before every test,
    /// not once per class.
    /// </summary>
    public Job01StartTests()
    {
        Scenes.KeysOn();
    }

    [Fact]
    public void Splash_fades_its_logo_in_and_out_then_loads_the_main_menu()
    {
        // Builds the splash exactly as the program's entry point does, so the test covers that
        // setup rather than a hand-made copy.
        Program.BuildSplash();
        SplashScreen splash = UnityEngine.Object.FindObjectOfType<SplashScreen>();
        GUITexture logo = splash.logoSplash;
        // Holds the name of the last scene loaded; it stays null until a load happens, which makes
        // it the stop condition for the run below.
        string loaded = null;
        SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;

        // After one frame the logo is still fully transparent and the cursor is hidden: the fade
        // starts from zero.
        PlayerLoop.Frame();
        Assert.Equal(0f, logo.color.a);
        Assert.False(Cursor.visible);

        // peak keeps the highest alpha seen on any frame; RunUntil reports whether the predicate
        // became true within 600 frames, and that result is asserted next.
        float peak = 0f;
        bool done = PlayerLoop.RunUntil(() =>
        {
            peak = Mathf.Max(peak, logo.color.a);
            return loaded != null;
        }, 600);

        Assert.True(done);
        Assert.Equal("newMainMenu", loaded);
        Assert.Equal("newMainMenu", SceneManager.GetActiveScene().name);
        Assert.InRange(peak, 0.45f, 0.5f);       // fades in to half opacity
        Assert.InRange(logo.color.a, 0f, 0.05f);  // and out again before the load
        Assert.InRange(Time.time, 2.4f, 2.7f);    // 0.5s wait + three thirds of 2s
        // A destroyed UnityEngine.Object converts to false, so this checks that the scene change
        // destroyed the splash component.
        Assert.False(splash);                     // the splash scene's object is gone
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Play_closes_the_transition_fades_to_black_loads_the_level_and_opens_on_its_camera()
    {
        // Index 1 is the menu, with fannyTransition turned on for its Play button; index 6 matches
        // the loadLevelID that BuildMenu gives that button.
        SceneManager.RegisterScene(1, "newMainMenu", () => BuildMenu(b => b.fannyTransition = true));
        SceneManager.RegisterScene(6, "Level6", BuildCamera);
        SceneManager.LoadScene("newMainMenu");
        // Five frames let the menu's components start before any input arrives.
        PlayerLoop.Run(5);
        // The handler is attached only after the menu has loaded, so loaded stays null until the
        // level itself arrives.
        string loaded = null;
        SceneManager.sceneLoaded += (scene, mode) => loaded = scene.name;

        Tap(KeyCode.Return);
        AutoFade fade = Object.FindObjectOfType<AutoFade>();   // made from the prefab on first use
        Assert.True(AutoFade.Fading);
        Assert.True(fade.fannyScript.fannyTop.gameObject.activeSelf);
        Tap(KeyCode.Return);                                   // a press while fading loads nothing more
        float darkest = 0f;
        // darkest records the highest fadeSprite alpha reached on the way to the load.
        Assert.True(PlayerLoop.RunUntil(() => { darkest = Mathf.Max(darkest, fade.fadeSprite.color.a); return loaded != null; }, 300));

        Assert.Equal("Level6", SceneManager.GetActiveScene().name);
        Assert.InRange(Time.time, 2f, 2.4f);                   // a two second fade out
        // With precision 2 the alpha, rounded to two decimals, must equal 1: the screen went fully
        // black before the level loaded.
        Assert.Equal(1f, darkest, 2);
        Assert.True(fade.fannyScript.closed);
        Assert.Same(Camera.main.transform, fade.transform.parent);   // kept, and moved to the new camera
        // The fade back in is still running when the level becomes active; this waits for Fading
        // to clear.
        Assert.True(PlayerLoop.RunUntil(() => !AutoFade.Fading, 300));
        Assert.Equal(0f, fade.fadeSprite.color.a, 2);
        Assert.False(fade.fannyScript.closed);
        Assert.False(fade.fannyScript.fannyTop.gameObject.activeSelf);
        // Exactly one AutoFade exists after the scene change.
        Assert.Single(Object.FindObjectsOfType<AutoFade>());
        Assert.Empty(PlayerLoop.Errors);
    }

    // Where a LoadLevelButton sends the player, and what it leaves in "levelToLoad".
    [Theory]
    [InlineData(LoadLevelButton.LoadType.Default, true, false, "Loading_Web", 7)]
    [InlineData(LoadLevelButton.LoadType.Default, false, true, "LoadOutSelectionNew", 7)]
    [InlineData(LoadLevelButton.LoadType.Default, false, false, "Level7", 3)]
    [InlineData(LoadLevelButton.LoadType.Queued, false, false, "Level8", 8)]
    [InlineData(LoadLevelButton.LoadType.Last, false, false, "Level9", 3)]
    public void A_button_loads_its_level_directly_or_through_the_loading_or_loadout_screen(
        LoadLevelButton.LoadType type, bool loadScreen, bool loadout, string expected, int saved)
    {
        // Seeds the saved level. Queued rows load whatever is saved (8, giving Level8, which stays
        // saved). Other rows start from 3: the Default rows that pass through the loading or
        // loadout screen overwrite it with their loadLevelID 7, while a direct Default load and a
        // Last load leave 3.
        SteamPlayerPrefs.SetInt("levelToLoad", type == LoadLevelButton.LoadType.Queued ? 8 : 3);
        // The Last type goes to Level.lastLevel, so 9 gives Level9.
        Level.lastLevel = 9;
        // Levels 7 to 9 each get a camera-only scene, so whichever one the button picks can load.
        for (int i = 7; i <= 9; i++) SceneManager.RegisterScene(i, "Level" + i, BuildCamera);
        SceneManager.RegisterScene(1, "newMainMenu", () => BuildMenu(b =>
        {
            b.loadType = type;
            b.loadLevelID = 7;
            b.loadScreenTransition = loadScreen;
            b.selectionLoadOutScreen = loadout;
        }));
        SceneManager.LoadScene(1);
        PlayerLoop.Run(5);

        Tap(KeyCode.Return);
        // Waiting for any index other than the menu's 1 covers every row's destination with one
        // condition.
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().buildIndex != 1, 300));

        Assert.Equal(expected, SceneManager.GetActiveScene().name);
        Assert.Equal(saved, SteamPlayerPrefs.GetInt("levelToLoad"));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void The_loading_screen_waits_for_its_fade_in_then_loads_the_saved_level()
    {
        SceneManager.RegisterScene(1, "newMainMenu", () => BuildMenu(b => b.loadScreenTransition = true));
        SceneManager.RegisterScene(4, "Loading_Web", () =>
        {
            BuildCamera();
            // The loading scene's LoadingLevel loads the saved level; the Play button, with
            // loadScreenTransition on and loadLevelID 6, leads to Level6.
            new GameObject("Loading").AddComponent<LoadingLevel>();
        });
        SceneManager.RegisterScene(6, "Level6", BuildCamera);
        SceneManager.LoadScene(1);
        PlayerLoop.Run(5);
        Tap(KeyCode.Return);
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 4, 300));
        // Taken on the loading scene's first observed frame, so the interval checked below leaves
        // out the menu's own fade out.
        float arrived = Time.time;

        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 6, 300));
        Assert.InRange(Time.time - arrived, 2f, 2.2f);   // after the two second fade in
        Assert.Empty(PlayerLoop.Errors);
    }

    // Combo tiles: cookies show the trophy of level id - 11; a tile opens once id - 12 has one.
    [Fact]
    public void Combo_tiles_show_their_trophy_and_locked_tiles_leave_the_menu()
    {
        SaveManager.init();
        SaveManager.setTrophy(1, SaveManager.Trophies.Silver);   // in memory: the prefs file is not saved
        // The cleanup runs even when an assertion throws, so level 1's silver trophy does not leak
        // into a later test.
        try { CheckComboTiles(); }
        finally { SaveManager.clearDictionary(); SaveManager.initialized = false; }   // the next user reloads
    }

    private static void CheckComboTiles()
    {
        // A bare MenuSelection is enough here; no camera, key bindings or GUI manager are needed
        // for the tiles to settle.
        var menu = new GameObject("Menu").AddComponent<MenuSelection>();
        LoadLevelButtonCombo first = ComboTile(menu, 12), second = ComboTile(menu, 13), third = ComboTile(menu, 14);
        PlayerLoop.Frame();

        // Tile 12 shows level 1's Silver: the first two of its three cookie renderers are enabled
        // and the third is not.
        Assert.Equal(new[] { true, true, false }, System.Array.ConvertAll(first.cookySprites.ToArray(), c => c.CachedRenderer.enabled));
        // The first tile's sprite is switched to the frame named by its brokenSprite.
        Assert.Equal(first.GetComponent<tk2dSprite>().GetSpriteIdByName("broken"), first.GetComponent<tk2dSprite>().spriteId);
        Assert.Contains(second, menu.menuButtons);                 // opened by level 12's trophy
        Assert.DoesNotContain(third, menu.menuButtons);            // level 13 has none yet
        Assert.Equal(Color.gray, third.GetComponent<tk2dSprite>().color);
        Assert.Empty(PlayerLoop.Errors);
    }

    private static LoadLevelButtonCombo ComboTile(MenuSelection menu, int id)
    {
        var go = new GameObject("Tile" + id);
        // The collection holds both the tile and broken frames, so the later switch by name finds
        // its frame.
        go.AddComponent<tk2dSprite>().SetSprite(new tk2dSpriteCollectionData("tile", "broken"), 0);
        // The object stays inactive while LoadLevelButtonCombo is added and configured; Unity
        // delays Awake on an inactive object, so the component first runs with every field already
        // set.
        go.SetActive(false);
        LoadLevelButtonCombo tile = go.AddComponent<LoadLevelButtonCombo>();
        tile.loadLevelID = id;
        tile.menuSelection = menu;
        tile.brokenSprite = "broken";
        tile.lockedColor = Color.gray;
        tile.standardFrame = tile.overFrame = tile.downFrame = tile.upFrame = "tile";
        // Each cookie is a separate object outside the tile.
        tile.cookySprites = new System.Collections.Generic.List<tk2dSprite>();
        for (int i = 0; i < 3; i++)
            tile.cookySprites.Add(new GameObject("Cookie").AddComponent<tk2dSprite>());
        // Every tile joins menuButtons before activation; the test then checks that a locked tile
        // has been removed.
        menu.menuButtons.Add(tile);
        go.SetActive(true);
        return tile;
    }

    private static void BuildCamera()
    {
        // Serves as a whole scene builder for levels: it only makes the scene's main camera
        // orthographic.
        Scenes.MainCamera().orthographic = true;
    }

    // The main menu as its scene holds it: camera, key bindings, the GUI manager and one button.
    private static void BuildMenu(System.Action<LoadLevelButton> setup)
    {
        BuildCamera();
        // Instantiates the key bindings prefab from Resources, as the menu scene carries it.
        Object.Instantiate(Resources.Load("CustomKeyBinds"));
        new GameObject("GUIManager").AddComponent<GUIManager>().operateSolo = true;
        var menu = new GameObject("Menu").AddComponent<MenuSelection>();
        menu.upDownKeys = true;
        var go = new GameObject("Play");
        // The button sits under the menu object.
        go.transform.parent = menu.transform;
        // The collection carries both play and playOver, the frame names assigned to the button
        // below.
        go.AddComponent<tk2dSprite>().SetSprite(new tk2dSpriteCollectionData("play", "playOver"), 0);
        LoadLevelButton button = go.AddComponent<LoadLevelButton>();
        button.standardFrame = button.downFrame = button.upFrame = "play";
        button.overFrame = "playOver";
        button.menuSelection = menu;
        button.loadLevelID = 6;
        button.selectionLoadOutScreen = false;
        // setup runs after the defaults, so each test can override any of them before the button
        // joins the menu.
        setup(button);
        menu.menuButtons.Add(button);
    }
}
