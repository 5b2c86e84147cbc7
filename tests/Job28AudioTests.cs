// Job 28: audio and music blending. Level objects as a scene holds them: a MusicAudioBlender with
// its tracks and blend properties, AudioActions fired by a level-load trigger, SCMAudioSource and
// AudioModulator, all playing through AudioManager under the music and sound settings.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Scenes;

public class Job28AudioTests : GameTest
{
    [Fact]
    public void Level_start_plays_action_music_and_sounds_and_the_blender_fades_its_tracks()
    {
        Settings(100, 80);
        var load = new GameObject("LevelLoad").AddComponent<TriggerByLevelLoad>();
        load.operateIndependant = true;
        AudioAction music = Action(load, AudioAction.soundType.music, "theme", 0.5f);
        AudioAction sound = Action(load, AudioAction.soundType.sound, "crowd", 1f);
        sound.loopSound = true;
        sound.transform.position = new Vector3(3f, 1f, 0f);
        MusicAudioBlender blender = Blender(1f);

        PlayerLoop.Run(2);
        AudioSource theme = AudioManager.Instance.GetComponent<AudioSource>();
        Assert.True(theme.isPlaying && theme.loop);
        Assert.Equal("theme", theme.clip.name);
        Assert.Equal(0.5f, theme.volume, 3);
        AudioSource crowd = System.Array.Find(Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name == "crowd");
        Assert.True(crowd.isPlaying);
        Assert.Equal(0.8f, crowd.volume, 3);
        Assert.Equal(new Vector3(3f, 1f, 0f), crowd.transform.position);

        AudioSource calm = blender.tracks[0].source, danger = blender.tracks[1].source;
        Assert.True(calm.isPlaying && danger.isPlaying && blender.isPlaying);
        PlayerLoop.RunFor(1.1f);
        Assert.Equal(0f, calm.volume, 2);
        Assert.Equal(1f, danger.volume, 2);
        Assert.Equal(1f, MusicAudioBlender.GetBlendWeight("danger"));
        Assert.Empty(PlayerLoop.Errors);
    }

    // The blender reads the 0-100 music volume: it scales a track's start volume and its fades,
    // which it also caps.
    [Theory]
    [InlineData(100, 0.8f, 1f)]
    [InlineData(50, 0.4f, 0.25f)]
    public void The_blender_follows_the_music_volume_setting(int musicVolume, float calmStart, float dangerEnd)
    {
        Settings(musicVolume, 100);
        MusicAudioBlender blender = Blender(0f);
        PlayerLoop.Frame();
        Assert.Equal(calmStart, blender.tracks[0].source.volume, 3);

        MusicAudioBlender.SetWeightBlend("danger", 1f);
        PlayerLoop.RunFor(0.5f);
        Assert.InRange(blender.tracks[1].source.volume, 0.45f * musicVolume / 100f, 0.55f * musicVolume / 100f);
        PlayerLoop.RunFor(0.7f);
        Assert.InRange(blender.tracks[1].source.volume, dangerEnd - 0.02f, dangerEnd + 0.02f);

        MusicAudioBlender.SetWeightImmediate("danger", 0f);
        Assert.Equal(0f, blender.tracks[1].source.volume);
        MusicAudioBlender.SetWeightImmediate("nothing", 1f);
        Assert.Equal(-1f, MusicAudioBlender.GetBlendWeight("nothing"));
    }

    // Fading out takes a second of real time, also while the game is paused, then stops; music
    // started during a fade cancels it; the same track asked again just goes on.
    [Fact]
    public void Music_fades_out_in_real_time_and_a_new_track_cancels_the_fade()
    {
        Settings(100, 100);
        AudioClip theme = Clip("theme");
        AudioManager.PlayMusic(theme, 0.6f);
        AudioSource music = AudioManager.Instance.GetComponent<AudioSource>();
        Time.timeScale = 0f;
        AudioManager.FadeOutMusic();
        PlayerLoop.RunFor(0.5f);
        Assert.InRange(music.volume, 0.25f, 0.35f);
        AudioManager.PlayMusic(theme, 0.6f);
        PlayerLoop.RunFor(1.5f);
        Assert.True(music.isPlaying);
        Assert.Equal(0.6f, music.volume, 3);
        Assert.True(music.time > 1f);                   // not restarted

        AudioManager.FadeOutMusic();
        PlayerLoop.RunFor(1.1f);
        Assert.False(music.isPlaying);
        Assert.Equal(0f, music.volume);
        Time.timeScale = 1f;
        Assert.Empty(PlayerLoop.Errors);
    }

    // A one-shot sound's object goes when it ends; SCMAudioSource's looping sound rides on its
    // object and goes with it; with the music switched off AudioModulator pauses its source and a
    // blender starts no track.
    [Fact]
    public void Sound_objects_end_with_their_clip_or_their_parent_and_modulation_and_blending_respect_music_off()
    {
        Settings(100, 100);
        AudioSource shot = AudioManager.PlaySound(AudioClip.Create("hit", 4410, 1, 44100, false), Vector3.zero);
        var cart = new GameObject("Cart");
        var source = cart.AddComponent<SCMAudioSource>();
        source.isSound = source.loopSound = true;
        source.clip = Clip("wheels");
        var wind = new GameObject("Wind");
        wind.SetActive(false);
        var windSource = wind.AddComponent<AudioSource>();
        windSource.clip = Clip("wind");
        windSource.loop = true;
        wind.AddComponent<AudioModulator>();
        wind.SetActive(true);
        PlayerLoop.RunFor(1.1f);
        Assert.False(shot);
        AudioSource wheels = cart.GetComponentInChildren<AudioSource>();
        Assert.True(wheels.isPlaying && wheels.loop);
        Assert.InRange(windSource.volume, 0f, 0.5f);
        Assert.True(windSource.isPlaying);

        Object.Destroy(cart);
        AudioManager.Instance.MuteMusic = true;
        PlayerLoop.Run(2);
        Assert.False(wheels);
        Assert.False(windSource.isPlaying);
        MusicAudioBlender blender = Blender(0f);
        PlayerLoop.Frame();
        Assert.False(blender.tracks[0].source.isPlaying);
        Assert.Empty(PlayerLoop.Errors);
    }

    private static void Settings(int musicVolume, int soundVolume)
    {
        SteamPlayerPrefs.SetInt("MusicVolume", musicVolume);
        SteamPlayerPrefs.SetInt("SoundEffectVolume", soundVolume);
        SteamPlayerPrefs.SetInt("Music", 1);
        SteamPlayerPrefs.SetInt("Sound", 1);
        Time.timeScale = 1f;
    }

    private static AudioAction Action(Trigger trigger, AudioAction.soundType type, string clip, float volume)
    {
        var action = new GameObject("Audio " + clip).AddComponent<AudioAction>();
        action.sType = type;
        action.clip = Clip(clip);
        action.volume = volume;
        Scenes.Link(action, trigger);
        return action;
    }

    // Two tracks crossfaded by one "danger" property: calm (0.8) fades out, danger (0) fades in.
    private static MusicAudioBlender Blender(float dangerWeight)
    {
        var go = new GameObject("Music");
        go.SetActive(false);
        var blender = go.AddComponent<MusicAudioBlender>();
        var danger = new MusicBlendProperty { name = "danger", weight = dangerWeight };
        blender.blendProperties.Add(danger);
        blender.tracks.Add(Track("calm", 0.8f, danger, new AnimationCurve(new Keyframe(0f, 0.8f), new Keyframe(1f, 0f))));
        blender.tracks.Add(Track("danger", 0f, danger, new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f))));
        go.SetActive(true);
        return blender;
    }

    private static MusicAudioTrack Track(string name, float volume, MusicBlendProperty property, AnimationCurve curve)
    {
        var track = new MusicAudioTrack { name = name, clip = Clip(name), volume = volume, pitch = 1f, loop = true };
        track.blendPropertyLinks.Add(new MusicBlendLink { property = property, volumeCurve = curve, affectPitch = false });
        return track;
    }
}
