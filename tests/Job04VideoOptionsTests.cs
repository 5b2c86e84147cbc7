// Job 4: the video options. A menu as the scene holds it (GUIManager, MenuSelection with the
// quality, resolution, window mode and apply buttons) driven by pad input through the frame loop;
// the settings are applied by Apply and again at the next start by GraphicsSetting.
using System.Collections.Generic;
using System.Reflection.Emit;
using I2.Loc;
using TMPro;
using UnityEngine;
using Xunit;

public class Job04VideoOptionsTests : GameTest
{
    [Fact]
    public void Chosen_quality_resolution_and_window_mode_apply_and_come_back_at_the_next_start()
    {
        FreshStart();
        SteamPlayerPrefs.SetInt("qualitySettingIndex", 2);
        SteamPlayerPrefs.SetInt("screenResIndex", 3);
        SteamPlayerPrefs.SetInt("windowMode", (int)WindowMode.FULLSCREEN);
        var quality = Button<GraphicQualityButton>();
        var resolution = Button<ScreenResolutionButton>();
        var window = Button<FullscreenWindowButton>();
        quality.textBox = Text();
        resolution.textBox = Text();
        window.textBox = Text();
        Menu(quality, resolution, window, Button<ApplyButton>());
        PlayerLoop.Run(20);
        Assert.Equal("Simple", quality.textBox.text);
        Assert.Equal("1280x1024", resolution.textBox.text);
        Assert.Equal("Fullscreen", window.textBox.text);

        Nudge("Xbox_Axis_LAHorizontal", 1f);        // quality up
        Nudge("Xbox_Axis_LAVertical", 1f);
        Nudge("Xbox_Axis_LAHorizontal", -1f);       // resolution down
        Nudge("Xbox_Axis_LAVertical", 1f);
        Nudge("Xbox_Axis_LAHorizontal", 1f);        // windowed
        Assert.Equal("Good", quality.textBox.text);
        Assert.Equal("1280x720", resolution.textBox.text);
        Assert.Equal("Windowed", window.textBox.text);
        Assert.Equal(5, QualitySettings.GetQualityLevel());   // nothing applied yet
        Nudge("Xbox_Axis_LAVertical", 1f);
        Press("Xbox_Button_A");                     // apply

        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
        Assert.False(Screen.fullScreen);
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.Empty(PlayerLoop.Errors);

        PlayerLoop.Quit();
        FreshStart();
        Program.BuildSplash();
        PlayerLoop.Frame();
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
        Assert.False(Screen.fullScreen);
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.Equal(120, Application.targetFrameRate);
    }

    // A saved index past the end is clamped to the last entry and written back; stepping past
    // either end wraps around.
    [Fact]
    public void Indexes_are_clamped_at_start_and_wrap_when_stepping()
    {
        FreshStart();
        SteamPlayerPrefs.SetInt("qualitySettingIndex", 9);
        SteamPlayerPrefs.SetInt("screenResIndex", 0);
        var quality = Button<GraphicQualityButton>();
        var resolution = Button<ScreenResolutionButton>();
        quality.textBox = Text();
        resolution.textBox = Text();
        Menu(quality, resolution);
        PlayerLoop.Run(20);
        Assert.Equal("Fantastic", quality.textBox.text);
        Assert.Equal(5, SteamPlayerPrefs.GetInt("qualitySettingIndex"));

        Nudge("Xbox_Axis_LAHorizontal", 1f);
        Assert.Equal("Fastest", quality.textBox.text);
        Assert.Equal(0, SteamPlayerPrefs.GetInt("temp_qualitySettingIndex"));
        Nudge("Xbox_Axis_LAVertical", 1f);
        Nudge("Xbox_Axis_LAHorizontal", -1f);
        Assert.Equal("1920x1080", resolution.textBox.text);
        Assert.Equal(7, SteamPlayerPrefs.GetInt("temp_screenResIndex"));
    }

    // Two radio buttons share the window mode key: the saved one starts selected, choosing the
    // other unselects it and Apply uses the choice.
    [Fact]
    public void Window_mode_radio_buttons_pick_one_value_for_apply()
    {
        FreshStart();
        SteamPlayerPrefs.SetInt("windowMode", (int)WindowMode.FULLSCREEN);
        SteamPlayerPrefs.SetInt("temp_windowMode", (int)WindowMode.FULLSCREEN);
        SteamPlayerPrefs.SetInt("temp_screenResIndex", 0);
        SteamPlayerPrefs.SetInt("temp_qualitySettingIndex", 1);
        var fullscreen = Button<ToggleSavePlayerPerfButton>();
        var windowed = Button<ToggleSavePlayerPerfButton>();
        fullscreen.prefNumber = (int)WindowMode.FULLSCREEN;
        windowed.prefNumber = (int)WindowMode.WINDOWED;
        fullscreen.prefString = windowed.prefString = "windowMode";
        fullscreen.otherButton = windowed;
        windowed.otherButton = fullscreen;
        fullscreen.isToggle = windowed.isToggle = true;
        Menu(fullscreen, windowed, Button<ApplyButton>());
        PlayerLoop.Run(2);
        Assert.True(fullscreen.toggleState);
        Assert.False(windowed.toggleState);

        Nudge("Xbox_Axis_LAVertical", 1f);
        Press("Xbox_Button_A");
        Assert.True(windowed.toggleState);
        Assert.False(fullscreen.toggleState);
        Assert.Equal((int)WindowMode.WINDOWED, SteamPlayerPrefs.GetInt("temp_windowMode"));
        Nudge("Xbox_Axis_LAVertical", 1f);
        Press("Xbox_Button_A");
        Assert.False(Screen.fullScreen);
        Assert.Equal(800, Screen.width);
        Assert.Equal((int)WindowMode.WINDOWED, SteamPlayerPrefs.GetInt("windowMode"));
        Assert.Empty(PlayerLoop.Errors);
    }

    private static void FreshStart()
    {
        PlayerLoop.Reset();
        Input.Reset();
        RerunTypeInitializer(typeof(SteamPlayerPrefs));
        SteamPlayerPrefs.SetString("ControllerType", "Xbox");
        Keys.keyList.Clear();
        Keys.keyList[Keys.KeyEnum.accept] = new List<string> { "Xbox_Button_A" };
        Keys.active = true;
        Level.instance = null;
        Level.dialogPaused = false;
        LocalizationManager.CurrentLanguage = "English";
        Screen.SetResolution(1920, 1080, true);
        QualitySettings.SetQualityLevel(5, true);
    }

    // TypeInitializer.Invoke runs a type initializer only once; a direct call runs it again.
    private static void RerunTypeInitializer(System.Type type)
    {
        var method = new DynamicMethod("Rerun", null, System.Type.EmptyTypes, typeof(GameTest).Module, true);
        ILGenerator il = method.GetILGenerator();
        il.Emit(OpCodes.Call, type.TypeInitializer);
        il.Emit(OpCodes.Ret);
        ((System.Action)method.CreateDelegate(typeof(System.Action)))();
    }

    private static void Menu(params GUIButton[] buttons)
    {
        var menu = new GameObject("VideoMenu").AddComponent<MenuSelection>();
        menu.upDownKeys = true;
        foreach (GUIButton b in buttons)
        {
            b.menuSelection = menu;
            menu.menuButtons.Add(b);
        }
        new GameObject("GUI").AddComponent<GUIManager>().operateSolo = true;
    }

    private static T Button<T>() where T : GUIButton
    {
        var go = new GameObject(typeof(T).Name);
        go.AddComponent<tk2dSprite>();
        return go.AddComponent<T>();
    }

    private static TextMeshPro Text()
    {
        return new GameObject("Text").AddComponent<TextMeshPro>();
    }

    private static void Press(string button)
    {
        Input.PressButton(button);
        PlayerLoop.Frame();
        Input.ReleaseButton(button);
        PlayerLoop.Run(3);
    }

    private static void Nudge(string axis, float value)
    {
        Input.SetAxis(axis, value);
        PlayerLoop.Frame();
        Input.SetAxis(axis, 0f);
        PlayerLoop.Run(20);
    }
}
