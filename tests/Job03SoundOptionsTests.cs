// Job 3: the sound and music options. An options menu as the scene holds it (GUIManager, a
// MenuSelection on the options camera, sub-menu buttons opening the music and sound cameras with
// their option controllers, the mute toggles), driven by pad input through the frame loop.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Scenes;

public class Job03SoundOptionsTests : GameTest
{
    [Fact]
    public void Options_set_volumes_and_mutes_that_sounds_and_music_follow_and_a_fresh_start_keeps()
    {
        FreshStart();
        SteamPlayerPrefs.SetInt("MusicVolume", 50);
        SteamPlayerPrefs.SetInt("SoundEffectVolume", 50);
        SteamPlayerPrefs.SetInt("Music", 1);
        SteamPlayerPrefs.SetInt("Sound", 1);
        MenuSelection menu = BuildOptionsMenu();
        var musicOptions = Object.FindObjectOfType<musicOptionController>();
        var sfxOptions = Object.FindObjectOfType<sfxOptionController>();
        AudioManager.PlayMusic(Clip("song"), 1f);
        AudioSource music = AudioManager.Instance.GetComponent<AudioSource>();
        AudioSource loop = AudioManager.PlaySound(Clip("engine"), 1f, Vector3.zero, true);
        PlayerLoop.Run(2);
        Assert.Equal(0.5f, music.volume, 3);

        Press("Xbox_Button_A");                         // opens the music volume menu
        Nudge("Xbox_Axis_LAHorizontal", 1f);            // 50 -> 51
        Assert.Equal("51", musicOptions.volumeText.text);
        Assert.Equal(0.51f, music.volume, 3);
        Nudge("Xbox_Axis_LAVertical", 1f);              // to the mute row
        Nudge("Xbox_Axis_LAHorizontal", -1f);           // mutes the music
        Assert.True(music.mute);
        Assert.Equal("Off", musicOptions.onOffText.text);
        Press("Xbox_Button_B");                         // back to the options
        Assert.False(musicOptions.volumeCamera.enabled);

        Nudge("Xbox_Axis_LAVertical", 1f);              // to the sound button
        Press("Xbox_Button_A");
        Nudge("Xbox_Axis_LAHorizontal", -1f);           // 50 -> 49
        Press("Xbox_Button_B");
        Assert.Equal("49", sfxOptions.volumeText.text);
        Assert.Equal(0.49f, loop.volume, 3);
        AudioSource shot = AudioManager.PlaySound(Clip("hit"), 0.5f, Vector3.zero);
        Assert.Equal(0.245f, shot.volume, 3);

        Nudge("Xbox_Axis_LAVertical", 1f);              // past the music toggle
        Nudge("Xbox_Axis_LAVertical", 1f);              // to the sound toggle
        Press("Xbox_Button_A");
        Assert.True(loop.mute && shot.mute);
        Assert.False(menu.menuButtons[2].toggleState);  // the music toggle left alone
        Assert.Empty(PlayerLoop.Errors);

        PlayerLoop.Quit();
        FreshStart();
        AudioManager.PlayMusic(Clip("song"));
        Assert.Equal(51, AudioManager.Instance.MusicVolume);
        Assert.Equal(49, AudioManager.Instance.SoundVolume);
        Assert.True(AudioManager.Instance.GetComponent<AudioSource>().mute);
        Assert.True(AudioManager.PlaySound(Clip("hit"), Vector3.zero).mute);
    }

    // Each toggle turns its mute by its own rule: the pause-menu toggles start from the saved mute,
    // the main-menu sound toggle is "on" when sound plays, the music toggle is "on" when muted.
    [Theory]
    [InlineData(typeof(ToggleSoundButton), true, false, true)]
    [InlineData(typeof(ToggleMusicButton), false, false, true)]
    [InlineData(typeof(ToggleSoundPauseButton), false, true, false)]
    [InlineData(typeof(ToggleMusicPauseButton), false, true, false)]
    public void A_toggle_flips_its_mute_from_its_start_state(System.Type type, bool shownOn, bool savedMuted, bool mutedAfter)
    {
        FreshStart();
        bool sound = type.Name.Contains("Sound");
        SteamPlayerPrefs.SetInt(sound ? "Sound" : "Music", savedMuted ? 0 : 1);
        var go = new GameObject("Options");
        var menu = go.AddComponent<MenuSelection>();
        var toggle = (GUIButton)Button(type.Name, type);
        toggle.isToggle = true;
        toggle.toggleState = shownOn;
        menu.menuButtons.Add(toggle);
        toggle.menuSelection = menu;
        new GameObject("GUI").AddComponent<GUIManager>().operateSolo = true;
        PlayerLoop.Run(2);

        Press("Xbox_Button_A");

        Assert.Equal(mutedAfter, sound ? AudioManager.Instance.MuteSound : AudioManager.Instance.MuteMusic);
        Assert.Equal(mutedAfter ? 0 : 1, SteamPlayerPrefs.GetInt(sound ? "Sound" : "Music", -1));
        Assert.Empty(PlayerLoop.Errors);
    }

    // The volume stays within 0..100; the mute row unmutes with either direction.
    [Theory]
    [InlineData(100, 1f)]
    [InlineData(0, -1f)]
    public void The_volume_stops_at_its_ends_and_the_mute_row_unmutes(int volume, float push)
    {
        FreshStart();
        SteamPlayerPrefs.SetInt("SoundEffectVolume", volume);
        SteamPlayerPrefs.SetInt("Sound", 0);
        BuildOptionsMenu();
        var sfxOptions = Object.FindObjectOfType<sfxOptionController>();
        PlayerLoop.Run(2);
        Nudge("Xbox_Axis_LAVertical", 1f);              // to the sound button
        Press("Xbox_Button_A");

        Nudge("Xbox_Axis_LAHorizontal", push);
        Assert.Equal(volume, AudioManager.Instance.SoundVolume);
        Assert.Equal(volume.ToString(), sfxOptions.volumeText.text);
        Assert.Equal("Off", sfxOptions.onOffText.text);
        Nudge("Xbox_Axis_LAVertical", -1f);             // to the mute row
        Nudge("Xbox_Axis_LAHorizontal", push);          // unmutes
        Assert.False(AudioManager.Instance.MuteSound);
        Assert.Equal("On", sfxOptions.onOffText.text);
        Assert.Empty(PlayerLoop.Errors);
    }

    // A fresh program: the world, the input and the saved settings as loaded at start; back on B.
    private static void FreshStart()
    {
        Scenes.FreshStart();
        Keys.keyList[Keys.KeyEnum.back] = new List<string> { "Xbox_Button_B" };
    }

    // Options camera with its menu: music, sound (sub-menu buttons), music toggle, sound toggle.
    // The sub-menu cameras come first so their Update runs before the menu's in a frame.
    private static MenuSelection BuildOptionsMenu()
    {
        Camera optionsCam = new GameObject("OptionsCamera").AddComponent<Camera>();
        Camera musicCam = new GameObject("MusicCamera").AddComponent<Camera>();
        Camera sfxCam = new GameObject("SfxCamera").AddComponent<Camera>();
        musicCam.enabled = sfxCam.enabled = false;
        var musicOptions = musicCam.gameObject.AddComponent<musicOptionController>();
        var sfxOptions = sfxCam.gameObject.AddComponent<sfxOptionController>();

        var menu = new GameObject("OptionsMenu").AddComponent<MenuSelection>();
        menu.upDownKeys = true;
        optionsCam.gameObject.AddComponent<MenuSelectionControl>().MenuSelections = new[] { menu };
        var musicButton = (CameraSubMenuButton)Button("Music", typeof(CameraSubMenuButton));
        var sfxButton = (CameraSubMenuButton)Button("Sound", typeof(CameraSubMenuButton));
        foreach (var b in new[] { musicButton, sfxButton })
        {
            b.deactivatingCameras = optionsCam;
            b.subMenu = new GameObject(b.name + "Menu");
            b.subMenu.SetActive(false);
        }
        musicButton.activatingCameras = musicCam;
        sfxButton.activatingCameras = sfxCam;
        var musicToggle = (GUIButton)Button("MusicToggle", typeof(ToggleMusicPauseButton));
        var soundToggle = (GUIButton)Button("SoundToggle", typeof(ToggleSoundPauseButton));
        foreach (GUIButton b in new[] { musicButton, sfxButton, musicToggle, soundToggle })
        {
            b.isToggle = b is ToggleMusicPauseButton || b is ToggleSoundPauseButton;
            b.menuSelection = menu;
            menu.menuButtons.Add(b);
        }

        musicOptions.volumeCamera = musicCam;
        musicOptions.subMenuOption = musicButton;
        musicOptions.volumeText = Text();
        musicOptions.onOffText = Text();
        musicOptions.minusArrow = musicOptions.plusArrow = new GameObject("Arrows");
        musicOptions.firstArrow = new GameObject("Row1");
        musicOptions.secondArrow = new GameObject("Row2");
        sfxOptions.sfxCamera = sfxCam;
        sfxOptions.subMenuOption = sfxButton;
        sfxOptions.volumeText = Text();
        sfxOptions.onOffText = Text();
        sfxOptions.minusArrow = sfxOptions.plusArrow = new GameObject("Arrows");
        sfxOptions.firstArrow = new GameObject("Row1");
        sfxOptions.secondArrow = new GameObject("Row2");
        new GameObject("GUI").AddComponent<GUIManager>().operateSolo = true;
        return menu;
    }

    private static Component Button(string name, System.Type type)
    {
        var go = new GameObject(name);
        go.AddComponent<tk2dSprite>();
        go.AddComponent<BoxCollider>();
        return go.AddComponent(type);
    }
}
