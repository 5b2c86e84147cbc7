// Job 6, controls: key rebinding in the controls menu, saved per device, defaults and prompts.
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Scenes;

/// <summary>
/// IDisposable makes xUnit call Dispose after each test in this class.
/// </summary>
public class Job06ControlsTests : GameTest, System.IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with keys on and an empty
    /// save.
    /// </summary>
    public Job06ControlsTests()
    {
        Scenes.KeysOn();
        SteamPlayerPrefs.DeleteAll();
    }

    // Other tests start from the default bindings.
    public void Dispose()
    {
        // Drops the saved bindings for each device, plus the controller type that the pad test
        // writes.
        foreach (string device in new[] { "Keyboard", "Xbox", "PS4", "ControllerType" })
            SteamPlayerPrefs.DeleteKey(device);
        // Writes the deletions out so they hold for the next test.
        SteamPlayerPrefs.Save();
    }

    // The key map as a scene holds it (Level instantiates the same prefab in the editor).
    private static CustomKeybinds Keybinds()
    {
        // The bindings are read from the save when this is instantiated, so a later call after a
        // reset picks up whatever a test saved.
        return ((GameObject)Object.Instantiate(Resources.Load("CustomKeyBinds"))).GetComponent<CustomKeybinds>();
    }

    /// <summary>
    /// Each button is parented under the given menu object, so activating that menu wakes every
    /// button it holds.
    /// </summary>
    private static T Button<T>(GameObject menu, string name) where T : GUIButton
    {
        var go = new GameObject(name);
        go.transform.SetParent(menu.transform, false);
        go.AddComponent<tk2dSprite>();
        T button = go.AddComponent<T>();
        button.operateIndependant = true;
        return button;
    }

    private static TMPro.TextMeshPro Text(Component owner)
    {
        var go = new GameObject("Text");
        go.transform.SetParent(owner.transform, false);
        return go.AddComponent<TMPro.TextMeshPro>();
    }

    /// <summary>
    /// The button is named after its action, and its text box is a child that shows the bound key,
    /// for example "space" for jump.
    /// </summary>
    private static KeybindButton Bind(GameObject menu, CustomKeybinds keybinds, Keys.KeyEnum action, KeybindButton.controlType type)
    {
        KeybindButton b = Button<KeybindButton>(menu, action.ToString());
        b.action = action;
        b.type = type;
        b.KeybindManager = keybinds;
        b.textBox = Text(b);
        return b;
    }

    /// <summary>
    /// The same component serves as either save or reset; the two flags are always set opposite.
    /// Its error text is checked to see whether a save was refused.
    /// </summary>
    private static KeybindResetSaveButton SaveOrReset(GameObject menu, CustomKeybinds keybinds, bool save)
    {
        KeybindResetSaveButton b = Button<KeybindResetSaveButton>(menu, save ? "Save" : "Reset");
        b.saveButton = save;
        b.resetButton = !save;
        b.KeybindManager = keybinds;
        b.error = Text(b);
        return b;
    }

    [Fact]
    public void Rebinding_jump_in_the_controls_menu_is_saved_and_kept_after_a_restart()
    {
        CustomKeybinds keybinds = Keybinds();
        var menu = new GameObject("ControlsMenu");
        // Components on an inactive object don't wake until it is activated, so every field is set
        // before the menu starts.
        menu.SetActive(false);
        KeybindButton jump = Bind(menu, keybinds, Keys.KeyEnum.jump, KeybindButton.controlType.Keyboard);
        KeybindResetSaveButton save = SaveOrReset(menu, keybinds, true);
        jump.saveButton = save;
        MenuSelection selection = menu.AddComponent<MenuSelection>();
        // This lets the arrow keys move the selection, which the down arrow tap below relies on.
        selection.upDownKeys = true;
        selection.menuButtons.Add(jump);
        selection.menuButtons.Add(save);
        menu.SetActive(true);

        PlayerLoop.Frame();
        // The default keyboard key for jump is shown as "space".
        Assert.Equal("space", jump.textBox.text);
        // Return accepts on the selected jump button, which then shows the localized "enter a key"
        // prompt instead of the key.
        Tap(KeyCode.Return);                     // accept on the jump button: waits for a key
        Assert.True(jump.changeActive);
        Assert.Equal(I2.Loc.ScriptLocalization.Get("Menu/Control_Enter"), jump.textBox.text);
        Tap(KeyCode.Q);                          // captured by OnGUI from the key event
        // The key is shown capitalised as "Q" but saved as "Keyboard_Key_q".
        Assert.Equal("Q", jump.textBox.text);
        Assert.False(jump.changeActive);
        Tap(KeyCode.DownArrow);                  // to the save button
        Assert.Same(save, selection.getSelectedButton);
        // Moving the selection leaves the new binding as it is.
        Assert.Equal("Q", jump.textBox.text);
        Tap(KeyCode.Return);
        Assert.False(save.error.gameObject.activeSelf);
        // A device's bindings are saved in one string under the device name, with each entry
        // written as action, colon, key and a trailing comma.
        Assert.Contains("jump:Keyboard_Key_q,", SteamPlayerPrefs.GetString("Keyboard", ""));

        // After the reset, a new key map loads from the save. The new key replaces the default
        // space key instead of being added to it.
        PlayerLoop.Reset();                      // the program starts again
        Keybinds();
        Assert.Contains("Keyboard_Key_q", Keys.keyList[Keys.KeyEnum.jump]);
        Assert.DoesNotContain("Keyboard_Key_space", Keys.keyList[Keys.KeyEnum.jump]);
        // The key is pressed and a frame runs before KeyDown reads it.
        Input.Press(KeyCode.Q);
        PlayerLoop.Frame();
        Assert.True(Keys.KeyDown(Keys.KeyEnum.jump));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Saving_is_refused_while_two_actions_share_a_key_and_reset_brings_back_the_defaults()
    {
        CustomKeybinds keybinds = Keybinds();
        var menu = new GameObject("ControlsMenu");
        menu.SetActive(false);
        KeybindButton attack = Bind(menu, keybinds, Keys.KeyEnum.attack, KeybindButton.controlType.Keyboard);
        KeybindResetSaveButton save = SaveOrReset(menu, keybinds, true);
        KeybindResetSaveButton reset = SaveOrReset(menu, keybinds, false);
        attack.saveButton = save;
        attack.resetButton = reset;
        menu.SetActive(true);
        PlayerLoop.Frame();
        Assert.Equal("x", attack.textBox.text);

        // Calling ApplyAction directly puts the button into waiting for a key, with no menu
        // selection involved.
        attack.ApplyAction();
        Tap(KeyCode.UpArrow);                    // "UpArrow" is shown and bound as "Up", moveUp's key
        Assert.Equal("Up", attack.textBox.text);
        // The save is refused while attack shares a key with moveUp. The error shows, nothing is
        // written under "Keyboard", and attack still holds x.
        save.ApplyAction();
        Assert.True(save.error.gameObject.activeSelf);
        Assert.False(SteamPlayerPrefs.HasKey("Keyboard"));
        Assert.Contains("Keyboard_Key_x", Keys.keyList[Keys.KeyEnum.attack]);

        // Reset puts the default x back on the button, and the save then goes through.
        reset.ApplyAction();
        Assert.Equal("x", attack.textBox.text);
        save.ApplyAction();
        Assert.False(save.error.gameObject.activeSelf);
        Assert.Contains("attack:Keyboard_Key_x,", SteamPlayerPrefs.GetString("Keyboard", ""));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Pad_buttons_are_captured_after_a_delay_and_saved_under_the_chosen_controller_type()
    {
        CustomKeybinds keybinds = Keybinds();
        var menu = new GameObject("ControlsMenu");
        menu.SetActive(false);
        // An Xbox-type button shows the pad's default jump button, "A".
        KeybindButton jump = Bind(menu, keybinds, Keys.KeyEnum.jump, KeybindButton.controlType.Xbox);
        KeybindResetSaveButton save = SaveOrReset(menu, keybinds, true);
        ControllerButton ps4 = Button<ControllerButton>(menu, "PS4");
        ControllerButton xbox = Button<ControllerButton>(menu, "Xbox");
        foreach (ControllerButton c in new[] { ps4, xbox })
        {
            // The controller type is taken from the object name, "PS4" or "Xbox".
            c.controllerType = c.name;
            c.keybindManager = keybinds;
            c.controllerButtons = new System.Collections.Generic.List<KeybindButton> { jump };
            c.text = Text(c);
            c.controlTip = new MultiPlatformSkinner[0];
        }
        menu.SetActive(true);
        PlayerLoop.Frame();
        Assert.Equal("A", jump.textBox.text);

        // Choosing PS4 saves the type and relabels jump with the PS4 default, "Cross".
        ps4.ApplyAction();
        Assert.Equal("PS4", SteamPlayerPrefs.GetString("ControllerType", ""));
        Assert.Equal("Cross", jump.textBox.text);
        jump.ApplyAction();
        Input.PressButton("PS4_Button_Circle");  // still held from the press that opened it
        // At 0.25 seconds the held button has not yet been taken; by 0.35 seconds it has. So the
        // capture delay lies between the two.
        PlayerLoop.RunFor(0.25f);
        Assert.True(jump.changeActive);
        PlayerLoop.RunFor(0.1f);
        Assert.Equal("Circle", jump.textBox.text);
        save.ApplyAction();
        Assert.Contains("jump:PS4_Button_Circle,", SteamPlayerPrefs.GetString("PS4", ""));
        // Only the PS4 entry is written; the Xbox bindings stay unsaved.
        Assert.False(SteamPlayerPrefs.HasKey("Xbox"));
        // Circle is still held, so jump reads as pressed under the PS4 binding.
        Assert.True(Keys.KeyPressed(Keys.KeyEnum.jump));

        xbox.ApplyAction();                      // the Xbox pad keeps its own defaults
        Assert.Equal("A", jump.textBox.text);
        // Switching back drops the PS4 binding from the key list, so the held Circle no longer
        // counts as jump.
        Assert.DoesNotContain("PS4_Button_Circle", Keys.keyList[Keys.KeyEnum.jump]);
        Assert.False(Keys.KeyPressed(Keys.KeyEnum.jump));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Keys_are_blocked_by_pause_dialog_and_inactive_input_and_axes_count_past_the_threshold()
    {
        // X is attack, Space is jump and Return is accept. One frame runs so that all three read
        // as pressed.
        Keybinds();
        Input.Press(KeyCode.X);
        Input.Press(KeyCode.Space);
        Input.Press(KeyCode.Return);
        PlayerLoop.Frame();
        try
        {
            // Keys.paused blocks attack but lets jump through.
            Keys.paused = true;
            Assert.False(Keys.KeyPressed(Keys.KeyEnum.attack));
            Assert.True(Keys.KeyPressed(Keys.KeyEnum.jump));
            Keys.paused = false;
            // A paused dialog blocks jump but still lets accept through.
            Level.dialogPaused = true;
            Assert.False(Keys.KeyPressed(Keys.KeyEnum.jump));
            Assert.True(Keys.KeyDown(Keys.KeyEnum.accept));
            Level.dialogPaused = false;
            // Inactive keys block even accept.
            Keys.active = false;
            Assert.False(Keys.KeyDown(Keys.KeyEnum.accept));
        }
        finally
        {
            // Keys are switched back on even if a check fails.
            Scenes.KeysOn();
        }
        // The combination holds only while both keys are down. X is still held, and C is pressed
        // next.
        var combo = new KeyPressFilter { pressType = KeyPressFilter.KeyState.combination, key = Keys.KeyEnum.attack, key2 = Keys.KeyEnum.smashAttack };
        Assert.False(combo.IsValid());
        Input.Press(KeyCode.C);
        PlayerLoop.Frame();
        Assert.True(combo.IsValid());

        // -0.7 counts as moveLeft and -0.5 does not, so the threshold lies between 0.5 and 0.7.
        Input.SetAxis("Xbox_Axis_LAHorizontal", -0.7f);
        Assert.True(Keys.KeyPressed(Keys.KeyEnum.moveLeft));
        Assert.False(Keys.KeyPressed(Keys.KeyEnum.moveRight));
        Assert.True(Keys.KeyUp(Keys.KeyEnum.moveRight));   // an idle axis side reads as up
        Input.SetAxis("Xbox_Axis_LAHorizontal", -0.5f);
        Assert.False(Keys.KeyPressed(Keys.KeyEnum.moveLeft));
        // GetAxisPressed returns the raw value even below the press threshold.
        Assert.Equal(-0.5f, Keys.GetAxisPressed("Horizontal"));
        SteamPlayerPrefs.SetString("ControllerType", "XboxArcade");   // the Xbox axes and its own vertical
        Input.SetAxis("Arcade_Axis_LAVertical", 0.5f);
        // Under XboxArcade, horizontal still reads the Xbox axis while vertical reads the Arcade
        // axis.
        Assert.Equal(-0.5f, Keys.GetAxisPressed("Horizontal"));
        Assert.Equal(0.5f, Keys.GetAxisPressed("Vertical"));
    }

    [Fact]
    public void A_second_press_within_four_tenths_of_a_second_is_a_double_press()
    {
        Keybinds();
        // KeyTimes records press times; CheckKeys runs after every frame so the filter can compare
        // them.
        KeyTimes.InitializeKeys();
        var doublePress = new KeyPressFilter { pressType = KeyPressFilter.KeyState.doublePressed, key = Keys.KeyEnum.dash };
        bool doubled = false;
        // One tap is a press frame and a release frame, each followed by CheckKeys. doubled keeps
        // whether that tap's press counted as a double press.
        System.Action tap = () =>
        {
            Input.Press(KeyCode.LeftShift);     // dash, the last key
            PlayerLoop.Frame();
            KeyTimes.CheckKeys();
            doubled = doublePress.IsValid();
            Input.Release(KeyCode.LeftShift);
            PlayerLoop.Frame();
            KeyTimes.CheckKeys();
        };
        tap();
        tap();
        PlayerLoop.RunFor(0.2f);
        // The tap 0.2 seconds after the one before it falls inside the 0.4-second window, so it
        // counts as a double press.
        tap();
        Assert.True(doubled);
        PlayerLoop.RunFor(0.5f);
        // After 0.5 seconds the window has passed, so the next press is single.
        tap();
        Assert.False(doubled);
    }

    [Fact]
    public void Default_controls_button_clears_the_settings_but_keeps_sound_and_music()
    {
        // Sound and Music are set to 0 and read with a default of 1, so reading 0 afterwards
        // proves both were kept.
        SteamPlayerPrefs.SetInt("Sound", 0);
        SteamPlayerPrefs.SetInt("Music", 0);
        SteamPlayerPrefs.SetString("Keyboard", "jump:Keyboard_Key_k,");
        var menu = new GameObject("Options");
        DefaultControlButton button = Button<DefaultControlButton>(menu, "Defaults");
        PlayerLoop.Frame();
        button.ApplyAction();
        Assert.False(SteamPlayerPrefs.HasKey("Keyboard"));
        Assert.Equal(0, SteamPlayerPrefs.GetInt("Sound", 1));
        Assert.Equal(0, SteamPlayerPrefs.GetInt("Music", 1));
        Assert.Empty(PlayerLoop.Errors);
    }

    [Fact]
    public void Keyboard_prompt_shows_the_bound_key_and_hides_when_a_pad_is_connected()
    {
        // The key map is loaded so the prompt can read jump's key.
        Keybinds();
        var go = new GameObject("Prompt");
        // The object stays inactive until the prompt's fields are set.
        go.SetActive(false);
        btnInstructionKeyboard prompt = go.AddComponent<btnInstructionKeyboard>();
        prompt.showMove = Keys.KeyEnum.jump;
        prompt.keyText = go.AddComponent<tk2dTextMesh>();
        prompt.keySprite = new GameObject("Key").AddComponent<tk2dSprite>();
        prompt.keySprite.SetSprite(new tk2dSpriteCollectionData("Key", "Space"), 0);
        prompt.gamepadParticles = new GameObject("Particles");
        go.SetActive(true);
        // Six frames are enough for the pulse to push the sprite's scale past 1.2.
        PlayerLoop.Run(6);
        Assert.Equal("space", prompt.keyText.text);
        Assert.Equal("Space", prompt.keySprite.CurrentSprite.name);
        Assert.False(prompt.gamepadParticles.activeSelf);
        Assert.True(prompt.keySprite.transform.localScale.x > 1.2f);   // pulsing

        // Naming a joystick counts as a connected pad. The copy made afterwards sees it and
        // switches itself off within its first frame.
        Input.SetJoystickNames("Pad");
        var withPad = Object.Instantiate(go);
        PlayerLoop.Frame();
        Assert.False(withPad.activeSelf);
        Assert.Empty(PlayerLoop.Errors);
    }
}
