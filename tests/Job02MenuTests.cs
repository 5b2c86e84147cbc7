// Job 2, menu navigation: the main menu as its scene holds it (menu cameras, their selections,
// the GUI manager, the intro animation), driven by keys through MenuSelection, and by the mouse.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the main menu in code as its scene holds it and drives it through PlayerLoop frames with
/// keys, stick axes and mouse positions, asserting the selected index, highlights, camera enable
/// states and quit requests. BuildMainMenu returns a Menu record of the pieces the tests reach for;
/// Button and MenuCamera are the shared builders. Each button made by Button gets a sprite, a box
/// collider, an arrow child and a place in its menu's menuButtons list, and each menu camera gets a
/// MenuSelectionControl listing its menu and becomes that menu's parent. Most tests first run 1.5
/// seconds so the intro animation selects the first button before any input.
/// </summary>
public class Job02MenuTests : GameTest
{
    /// <summary>
    /// xUnit creates a new instance per test, so key input is on for each test.
    /// </summary>
    public Job02MenuTests()
    {
        Scenes.KeysOn();
    }

    /// <summary>
    /// References wired up by BuildMainMenu, so tests reach the components without searching the
    /// scene.
    /// </summary>
    private class Menu
    {
        public Camera mainCam, optionCam, creditCam;
        public MenuSelection main;
        public SubMenuSelection options;
        public LoadLevelButton play;
        public ActivateCameraAnimationButton optionsButton;
        public QuitButton quit;
        public ActivateCameraButton optionsBack;
    }

    [Fact]
    public void Keys_move_the_highlight_open_options_go_back_and_quit()
    {
        Menu m = BuildMainMenu();
        PlayerLoop.RunFor(1.5f);                       // the intro animation selects the first button
        Assert.True(m.main.started);
        // The first button, Play, is selected once the intro has finished.
        Assert.Equal(0, m.main.getSelectedIndex());

        Tap(KeyCode.UpArrow);                          // up steps forward through the list
        Assert.Equal(1, m.main.getSelectedIndex());
        // The highlight moved: the options button's background highlight is shown and Play's arrow
        // is hidden.
        Assert.True(m.optionsButton.bgHighlight.activeSelf);
        Assert.False(m.play.arrow.activeSelf);
        Tap(KeyCode.Return);                           // options: the cameras swap
        Assert.True(m.optionCam.enabled);
        Assert.False(m.mainCam.enabled);
        Assert.False(m.main.gameObject.activeSelf);    // MenuSelectionControl hides the main menu
        Assert.True(m.options.gameObject.activeSelf);
        Assert.NotEqual(0f, m.options.transform.localPosition.x);   // optionCameraAnim punches it in

        Tap(KeyCode.Escape);                           // back on the first option button goes back
        Assert.True(m.mainCam.enabled);
        Assert.False(m.optionCam.enabled);
        Assert.True(m.main.gameObject.activeSelf);

        // From options at index 1, the first step back gives 0 and the second wraps to 2, the Quit
        // button.
        Tap(KeyCode.DownArrow);                        // down steps back, wrapping round
        Tap(KeyCode.DownArrow);
        Assert.Equal(2, m.main.getSelectedIndex());
        // Quitting is only requested by the press below, not by selecting Quit.
        Assert.False(PlayerLoop.QuitRequested);
        Tap(KeyCode.Return);
        Assert.True(PlayerLoop.QuitRequested);
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void A_confirmed_button_asks_first_no_returns_to_the_menu_and_yes_goes_on()
    {
        // The message key is resolved through I2 localization, so the language is fixed to get the
        // English text asserted below.
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        SceneManager.RegisterScene(1, "newMainMenu", () => BuildMainMenu());
        // A null builder leaves Level6 empty; the test only checks that it becomes active.
        SceneManager.RegisterScene(6, "Level6", null);
        SceneManager.LoadScene(1);
        PlayerLoop.RunFor(1.5f);
        LoadLevelButton play = Object.FindObjectOfType<LoadLevelButton>();
        // Confirmation is switched on for the live button found in the loaded scene, after the
        // menu was built.
        play.loadConfirmationRequired = true;
        play.loadConfirmationMessage = "Confirmation02";

        Tap(KeyCode.Return);
        ConfirmDialogMenu dialog = Object.FindObjectOfType<ConfirmDialogMenu>();
        Assert.True(ConfirmDialogMenu.dialogIsOpen);
        Assert.Equal("Return to the main menu?", dialog.messageTextLabel.text);
        Assert.False(play.menuSelection.enabled);               // the menu behind waits
        Assert.False(play.enabled);
        Tap(KeyCode.RightArrow);                                 // to "no"
        Assert.Same(dialog.noButton, dialog.menuSelectionCom.getSelectedButton);
        Tap(KeyCode.Return);
        Assert.False(ConfirmDialogMenu.dialogIsOpen);
        // The dialog's component has been destroyed, so it converts to false.
        Assert.False(dialog);
        Assert.True(play.menuSelection.enabled);
        Assert.True(play.enabled);
        // Answering no loads nothing: the menu scene is still active.
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);

        Tap(KeyCode.Return);
        Tap(KeyCode.Return);                                     // "yes" is highlighted first
        Assert.False(ConfirmDialogMenu.dialogIsOpen);
        // The load after yes finishes over later frames, so this waits for index 6.
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 6, 300));
        Assert.Empty(PlayerLoop.Errors);
    }

    // A held stick repeats a move every 0.3 s; a fresh push moves at once; inactive buttons are
    // stepped over.
    [Fact]
    public void A_held_stick_repeats_and_skips_inactive_buttons()
    {
        Menu m = BuildMainMenu();
        PlayerLoop.RunFor(1.5f);
        // Options is switched off; stick moves must pass over it.
        m.optionsButton.isActive = false;
        // A positive vertical axis steps forward like the up key: from 0 past inactive 1 to 2, at
        // once.
        Input.SetAxis("Xbox_Axis_LAVertical", 1f);
        PlayerLoop.Frame();
        Assert.Equal(2, m.main.getSelectedIndex());             // past the inactive one
        // 0.25 s is under the 0.3 s repeat delay, so no second move yet.
        PlayerLoop.RunFor(0.25f);
        Assert.Equal(2, m.main.getSelectedIndex());
        // 0.35 s held in all passes the delay: the repeat steps forward from 2 and wraps to 0.
        PlayerLoop.RunFor(0.1f);
        Assert.Equal(0, m.main.getSelectedIndex());             // repeated, wrapping round
        // One frame at rest ends the hold, so the opposite push below moves at once: back from 0,
        // wrapping to 2.
        Input.SetAxis("Xbox_Axis_LAVertical", 0f);
        PlayerLoop.Frame();
        Input.SetAxis("Xbox_Axis_LAVertical", -1f);
        PlayerLoop.Frame();
        Assert.Equal(2, m.main.getSelectedIndex());
        Assert.Empty(PlayerLoop.Errors);
    }

    // A sub menu on its own camera: the parent's buttons stop taking clicks; back undoes it all.
    [Fact]
    public void A_camera_sub_menu_opens_and_back_returns_to_the_parent()
    {
        // Placed before the main menu: a menu woken in the frame of the press would take it too.
        var sub = new GameObject("SubMenu").AddComponent<MenuSelection>();
        // Only the sub menu's one button exists here; a Return in the sub menu is what the test
        // uses to go back.
        sub.upDownKeys = true;
        // The sub menu's camera starts off, with the sub menu parented under it.
        Camera subCam = MenuCamera("Sub Camera", false, sub);
        Button<GUIButton>(sub, "SubButton");
        Menu m = BuildMainMenu();
        foreach (GUIButton b in m.main.menuButtons) b.gameObject.AddComponent<BoxCollider>();
        CameraSubMenuButton open = Button<CameraSubMenuButton>(m.main, "OpenSub");
        open.gameObject.AddComponent<BoxCollider>();
        open.activatingCameras = subCam;
        open.deactivatingCameras = m.mainCam;
        open.subMenu = sub.gameObject;
        PlayerLoop.RunFor(1.5f);

        Tap(KeyCode.DownArrow);                                  // wraps to the last button
        Tap(KeyCode.Return);
        Assert.True(subCam.enabled && !m.mainCam.enabled && sub.started);
        // While the sub menu is open, the parent's Play collider is disabled, so it takes no
        // clicks.
        Assert.False(m.play.GetComponent<BoxCollider>().enabled);
        Tap(KeyCode.Return);                                     // a press in the sub menu returns
        // Going back undoes each step: cameras swap back, the sub menu object is deactivated, its
        // started flag is cleared and the parent's collider is enabled again.
        Assert.True(m.mainCam.enabled && !subCam.enabled && !sub.gameObject.activeSelf && !sub.started);
        Assert.True(m.play.GetComponent<BoxCollider>().enabled);
        Assert.Empty(PlayerLoop.Errors);
    }

    // A sub menu's own back: cameras swap back and the parent highlights its first button,
    // unless the sub menu forbids going back.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Back_in_a_sub_menu_returns_to_its_parent_unless_it_cannot(bool canBack)
    {
        Menu m = BuildMainMenu();
        // A SubMenuSelection carries its own back targets: the cameras to switch and the selection
        // to return to.
        var sub = new GameObject("StickerMenu").AddComponent<SubMenuSelection>();
        sub.upDownKeys = true;
        Camera subCam = MenuCamera("Sticker Camera", false, sub);
        GUIButton first = Button<GUIButton>(sub, "First");
        sub.activateCamera = m.mainCam;
        sub.deactivateCamera = subCam;
        sub.activateSelection = m.main;
        sub.canBack = canBack;
        PlayerLoop.RunFor(1.5f);
        // Moves the main menu to index 1, so a return to its first button on back is visible as
        // index 0.
        Tap(KeyCode.UpArrow);
        // Cameras are swapped by hand; two frames let the sub menu see its camera on and highlight
        // its first button.
        m.mainCam.enabled = false;
        subCam.enabled = true;
        PlayerLoop.Run(2);
        Assert.True(first.arrow.activeSelf);                         // highlighted on opening

        Tap(KeyCode.Escape);
        // With canBack false nothing changes: the sub camera stays on, its first button stays
        // highlighted and the main menu keeps index 1.
        Assert.Equal(canBack, m.mainCam.enabled);
        Assert.Equal(!canBack, subCam.enabled);
        Assert.Equal(!canBack, first.arrow.activeSelf);
        Assert.Equal(canBack ? 0 : 1, m.main.getSelectedIndex());
        Assert.Empty(PlayerLoop.Errors);
    }

    // The control menu moves along the buttons' links, at most once per buttonMoveDelay; back
    // jumps to the first button, and on it leaves the menu, which raises resetDefault.
    [Fact]
    public void The_control_menu_follows_button_links_and_back_leaves_it()
    {
        Menu m = BuildMainMenu();
        var controls = new GameObject("ControlMenu").AddComponent<MenuSelection>();
        Camera controlCam = MenuCamera("Control Camera", false, controls);
        ActivateCameraButton back = Button<ActivateCameraButton>(controls, "ControlBack");
        // back returns to the main camera and turns the control camera off.
        back.activatingCameras = new[] { m.mainCam };
        back.deactivatingCameras = new[] { controlCam };
        GUIButton left = Button<GUIButton>(controls, "Left"), right = Button<GUIButton>(controls, "Right");
        // Links: down from back leads to left, right from left leads to right, and left from right
        // leads back to left.
        back.gameObject.AddComponent<menuFlowDirection>().downOption = left;
        left.gameObject.AddComponent<menuFlowDirection>().rightOption = right;
        right.gameObject.AddComponent<menuFlowDirection>().leftOption = left;
        // The flow manager sits on the control camera and moves the controls menu along these
        // links.
        var flow = controlCam.gameObject.AddComponent<controlMenuMenuFlowManager>();
        flow.menuSel = controls;
        flow.controlCam = controlCam;
        flow.buttonMoveDelay = 0.25f;
        int resets = 0;
        // Counts resetDefault events; only leaving the menu should raise one.
        flow.resetDefault += () => resets++;
        PlayerLoop.RunFor(1.5f);

        m.mainCam.enabled = false;
        controlCam.enabled = true;
        // One frame after its camera turns on, the control menu selects its first button, back.
        PlayerLoop.Frame();
        Assert.Same(back, controls.getSelectedButton);
        // A negative vertical axis is down: from back it follows downOption to left.
        Input.SetAxis("Xbox_Axis_LAVertical", -1f);
        PlayerLoop.Frame();
        Assert.Same(left, flow.curFlowDirection.GetComponent<GUIButton>());
        Input.SetAxis("Xbox_Axis_LAVertical", 0f);
        // Right is pushed straight after the last move, within buttonMoveDelay, so the first frame
        // ignores it.
        Input.SetAxis("Xbox_Axis_LAHorizontal", 1f);
        PlayerLoop.Frame();
        Assert.Same(left, controls.getSelectedButton);            // too soon after the last move
        // Another 0.25 s passes the delay and the held push follows left's rightOption.
        PlayerLoop.RunFor(0.25f);
        Assert.Same(right, controls.getSelectedButton);
        Input.SetAxis("Xbox_Axis_LAHorizontal", 0f);

        // The first back jumps to the back button and keeps the control menu open.
        Tap(KeyCode.Escape);
        Assert.Same(back, controls.getSelectedButton);
        Assert.True(controlCam.enabled);
        // The second back, on the back button, leaves the menu: cameras swap and resetDefault
        // fires once.
        Tap(KeyCode.Escape);
        Assert.False(controlCam.enabled);
        Assert.True(m.mainCam.enabled);
        Assert.Equal(1, resets);
        Assert.Empty(PlayerLoop.Errors);
    }

    // The mouse: the engine's OnMouse messages, sent to the collider under it, move the GUI focus
    // and click the button.
    [Fact]
    public void Hovering_focuses_and_highlights_a_button_and_a_click_applies_it()
    {
        Menu m = BuildMainMenu();
        // An orthographic camera at z -10 looking at Play at y 2 and Quit at y -2, so MouseAt can
        // aim at either.
        m.mainCam.orthographic = true;
        m.mainCam.transform.position = new Vector3(0f, 0f, -10f);
        m.play.transform.position = new Vector3(0f, 2f, 0f);
        m.quit.transform.position = new Vector3(0f, -2f, 0f);
        PlayerLoop.RunFor(1.5f);
        // Quit fires on the up event, which is why pressing the mouse alone does not quit and
        // releasing it does.
        m.quit.triggeringEvents.Add(GUIInputState.up);
        tk2dSprite quitSprite = m.quit.GetComponent<tk2dSprite>();

        // Hovering Quit gives it focus and its over frame, and moves the menu selection to it,
        // index 2, hiding Play's arrow.
        MouseAt(-2f);
        Assert.True(m.quit.hasFocus);
        Assert.Equal(quitSprite.GetSpriteIdByName("btnOver"), quitSprite.spriteId);
        Assert.Equal(2, m.main.getSelectedIndex());
        Assert.False(m.play.arrow.activeSelf);
        // Moving to Play takes the focus away from Quit, which returns to its plain frame.
        MouseAt(2f);
        Assert.True(m.play.hasFocus);
        Assert.False(m.quit.hasFocus);
        Assert.Equal(quitSprite.GetSpriteIdByName("btn"), quitSprite.spriteId);

        MouseAt(-2f);
        Input.Press(KeyCode.Mouse0);
        PlayerLoop.Frame();
        Assert.False(PlayerLoop.QuitRequested);
        Input.Release(KeyCode.Mouse0);
        PlayerLoop.Frame();
        Assert.True(PlayerLoop.QuitRequested);
        Assert.Empty(PlayerLoop.Errors);
    }

    // The mouse over the world point (0, y) of the orthographic main camera (size 5).
    private static void MouseAt(float y)
    {
        // An orthographic size of 5 shows world y from -5 to 5 across the screen height; y -2 maps
        // to (-0.4 + 1) * 0.5 = 0.3 of the height and y 2 to 0.7, both at the horizontal centre.
        Input.SetMousePosition(new Vector3(Screen.width * 0.5f, (y / 5f + 1f) * 0.5f * Screen.height, 0f));
        PlayerLoop.Frame();
    }

    private static void Tap(KeyCode key)
    {
        // Each tap is followed by two frames, so effects that land a frame after the press are
        // visible to the next assertion.
        Scenes.Tap(key, framesAfter: 2);
    }

    private static tk2dSprite Sprite(GameObject go)
    {
        tk2dSprite s = go.AddComponent<tk2dSprite>();
        // One shared collection carries every frame name the builders assign, so setting any of
        // them by name finds a frame.
        s.SetSprite(new tk2dSpriteCollectionData("btn", "btnOver", "buttonBG01", "buttonBG02", "idle_en", "over_en"), 0);
        return s;
    }

    /// <summary>
    /// Builds a button of any GUIButton type under a menu and adds it to that menu's list; the
    /// order of calls sets the list order, and so the indices the tests assert.
    /// </summary>
    private static T Button<T>(MenuSelection menu, string name) where T : GUIButton
    {
        var go = new GameObject(name);
        go.transform.parent = menu.transform;
        Sprite(go);
        go.AddComponent<BoxCollider>();
        T b = go.AddComponent<T>();
        b.standardFrame = b.downFrame = b.upFrame = "btn";
        b.overFrame = "btnOver";
        b.menuSelection = menu;
        // The arrow child is the highlight that tests check through activeSelf.
        b.arrow = new GameObject(name + "Arrow");
        b.arrow.transform.parent = go.transform;
        menu.menuButtons.Add(b);
        return b;
    }

    private static Camera MenuCamera(string name, bool on, MenuSelection menu)
    {
        var go = new GameObject(name);
        Camera cam = go.AddComponent<Camera>();
        cam.enabled = on;
        // The camera's MenuSelectionControl lists its menu; the menu hides or shows with its
        // camera, as the options test shows.
        go.AddComponent<MenuSelectionControl>().MenuSelections = new[] { menu };
        menu.transform.parent = go.transform;
        return cam;
    }

    private static Menu BuildMainMenu()
    {
        var m = new Menu();
        Object.Instantiate(Resources.Load("CustomKeyBinds"));
        new GameObject("GUIManager").AddComponent<GUIManager>().operateSolo = true;

        m.main = new GameObject("MainMenu").AddComponent<MenuSelection>();
        m.main.upDownKeys = true;
        m.mainCam = MenuCamera("Main Camera", true, m.main);
        // Tagged so Camera.main finds it.
        m.mainCam.tag = "MainCamera";
        m.options = new GameObject("OptionMenu").AddComponent<SubMenuSelection>();
        m.options.upDownKeys = true;
        m.optionCam = MenuCamera("Option Camera", false, m.options);
        // Moves the options menu's transform when the options camera opens, which the options test
        // sees as a non-zero local x.
        m.optionCam.gameObject.AddComponent<optionCameraAnim>().menuObject = m.options.transform;
        var credits = new GameObject("CreditMenu").AddComponent<MenuSelection>();
        m.creditCam = MenuCamera("Credit Camera", false, credits);
        // The credit menu gets a single back button.
        Button<ActivateCameraButton>(credits, "CreditsBack");

        m.play = Button<LoadLevelButton>(m.main, "Play");
        m.play.loadLevelID = 6;
        m.play.selectionLoadOutScreen = false;
        // Swaps the cameras like ActivateCameraButton, with a background and a highlight object
        // the test checks for the selection.
        m.optionsButton = Button<ActivateCameraAnimationButton>(m.main, "Options");
        m.optionsButton.activatingCameras = new[] { m.optionCam };
        m.optionsButton.deactivatingCameras = new[] { m.mainCam };
        m.optionsButton.bg = new GameObject("OptionsBG");
        Sprite(m.optionsButton.bg);
        m.optionsButton.bgHighlight = new GameObject("OptionsBGHighlight");
        m.quit = Button<QuitButton>(m.main, "Quit");

        m.optionsBack = Button<ActivateCameraButton>(m.options, "Back");
        m.optionsBack.activatingCameras = new[] { m.mainCam };
        m.optionsBack.deactivatingCameras = new[] { m.optionCam };

        // The intro animation: the title punches in and then selects the first button.
        var anim = new GameObject("MainMenuAnimation").AddComponent<mainMenuAnimation>();
        // The animation holds the main, options and credit selections and the option and credit
        // cameras.
        anim.selection = m.main;
        anim.optionSelection = m.options;
        anim.creditSelection = credits;
        anim.optionCamera = m.optionCam;
        anim.creditCamera = m.creditCam;
        anim.struggle = Sprite(new GameObject("Struggle"));
        anim.fist = Sprite(new GameObject("Fist"));
        anim.miniChunks = Sprite(new GameObject("Chunks"));
        anim.brickExplosion = new GameObject("Bricks").AddComponent<ParticleSystem>();
        // The Play label's animation, linked both to the intro animation and to the Play button
        // through btnMainAnimation.
        var label = new GameObject("PlayLabel").AddComponent<mainMenuButtonAnimation>();
        label.spriteObject = Sprite(label.gameObject);
        label.idleFrame = "idle";
        label.overFrame = "over";
        label.mainAnimation = anim;
        m.play.btnMainAnimation = label;
        return m;
    }
}
