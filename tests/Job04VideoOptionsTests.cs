// Job 4: the video options. A menu as the scene holds it (GUIManager, MenuSelection with the
// quality, resolution, window mode and apply buttons) driven by pad input through the frame loop;
// the settings are applied by Apply and again at the next start by GraphicsSetting.
using UnityEngine;
using Xunit;
using static Scenes;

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
        Menu("VideoMenu", quality, resolution, window, Button<ApplyButton>());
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
        Menu("VideoMenu", quality, resolution);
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

    // On a fresh save the resolution starts at the largest, as Apply and GraphicsSetting take it,
    // so applying only a new quality keeps the screen.
    [Fact]
    public void On_a_fresh_save_applying_only_a_new_quality_keeps_the_largest_resolution()
    {
        FreshStart();
        SteamPlayerPrefs.DeleteAll();
        var quality = Button<GraphicQualityButton>();
        var resolution = Button<ScreenResolutionButton>();
        quality.textBox = Text();
        resolution.textBox = Text();
        Menu("VideoMenu", quality, resolution, Button<ApplyButton>());
        PlayerLoop.Run(20);
        Assert.Equal("1920x1080", resolution.textBox.text);

        Nudge("Xbox_Axis_LAHorizontal", 1f);        // quality up from the first
        Nudge("Xbox_Axis_LAVertical", 1f);
        Nudge("Xbox_Axis_LAVertical", 1f);
        Press("Xbox_Button_A");                     // apply
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(1920, Screen.width);
        Assert.Equal(1080, Screen.height);
        Assert.Empty(PlayerLoop.Errors);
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
        Menu("VideoMenu", fullscreen, windowed, Button<ApplyButton>());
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

    // A fresh program on a 1920x1080 full screen at the top quality.
    private static void FreshStart()
    {
        Scenes.FreshStart();
        Screen.SetResolution(1920, 1080, true);
        QualitySettings.SetQualityLevel(5, true);
    }
}
