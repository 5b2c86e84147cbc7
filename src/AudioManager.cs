using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the sound effects and the one music track under the volume and mute settings of the
/// option menus. It creates itself, kept across scene loads, on first use. It reads the settings
/// from SteamPlayerPrefs: "MusicVolume" and "SoundEffectVolume" (0 to 100, saved by the option
/// menus when they are left), "Music" and "Sound" (1 on, 0 muted, saved here).
/// </summary>
public class AudioManager : MonoBehaviour
{
    private const float musicFadeTime = 1f;

    private static AudioManager instance;

    private int musicVolume = 100;
    private int soundVolume = 100;
    private bool muteMusic;
    private bool muteSound;

    private AudioSource music;
    private float musicClipVolume = 1f;
    private float musicFade = 1f;
    private Coroutine fadeOut;

    private class Sound
    {
        public AudioSource source;
        public float volume;
    }
    private readonly List<Sound> sounds = new List<Sound>();

    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Awake sets instance.
                new GameObject("AudioManager").AddComponent<AudioManager>();
            }
            return instance;
        }
    }

    public int MusicVolume
    {
        get { return musicVolume; }
        set
        {
            musicVolume = Mathf.Clamp(value, 0, 100);
            ApplyMusic();
        }
    }

    public int SoundVolume
    {
        get { return soundVolume; }
        set
        {
            soundVolume = Mathf.Clamp(value, 0, 100);
            ApplySounds();
        }
    }

    public bool MuteMusic
    {
        get { return muteMusic; }
        set
        {
            muteMusic = value;
            SteamPlayerPrefs.SetInt("Music", value ? 0 : 1);
            ApplyMusic();
        }
    }

    public bool MuteSound
    {
        get { return muteSound; }
        set
        {
            muteSound = value;
            SteamPlayerPrefs.SetInt("Sound", value ? 0 : 1);
            ApplySounds();
        }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        musicVolume = Mathf.Clamp(SteamPlayerPrefs.GetInt("MusicVolume", 100), 0, 100);
        soundVolume = Mathf.Clamp(SteamPlayerPrefs.GetInt("SoundEffectVolume", 100), 0, 100);
        muteMusic = SteamPlayerPrefs.GetInt("Music", 1) == 0;
        muteSound = SteamPlayerPrefs.GetInt("Sound", 1) == 0;

        music = gameObject.AddComponent<AudioSource>();
        music.playOnAwake = false;
        music.loop = true;
        ApplyMusic();
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Forgets sounds whose object is gone and destroys the objects of one-shot sounds that ended.
    /// </summary>
    private void Update()
    {
        for (int i = sounds.Count - 1; i >= 0; --i)
        {
            AudioSource source = sounds[i].source;
            if (source == null)
            {
                sounds.RemoveAt(i);
            }
            else if (!source.loop && !source.isPlaying)
            {
                Destroy(source.gameObject);
                sounds.RemoveAt(i);
            }
        }
    }

    // SOUNDS

    public static AudioSource PlaySound(AudioClip clip, Vector3 position)
    {
        return PlaySound(clip, 1f, position, false);
    }

    public static AudioSource PlaySound(AudioClip clip, Transform parent)
    {
        return PlaySound(clip, 1f, parent, false);
    }

    public static AudioSource PlaySound(AudioClip clip, float volume, Vector3 position)
    {
        return PlaySound(clip, volume, position, false);
    }

    public static AudioSource PlaySound(AudioClip clip, float volume, Transform parent)
    {
        return PlaySound(clip, volume, parent, false);
    }

    /// <summary>
    /// Plays at a fixed position; the object stays until the clip ends, or the scene changes if
    /// it loops.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, Vector3 position, bool loop)
    {
        if (clip == null)
            return null;

        GameObject go = new GameObject("Sound " + clip.name);
        go.transform.position = position;
        return Instance.Play(go, clip, volume, loop);
    }

    /// <summary>
    /// Plays on a child of parent, so it follows it and goes when it goes.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, Transform parent, bool loop)
    {
        if (clip == null || parent == null)
            return null;

        GameObject go = new GameObject("Sound " + clip.name);
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        return Instance.Play(go, clip, volume, loop);
    }

    private AudioSource Play(GameObject go, AudioClip clip, float volume, bool loop)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = clip;
        source.loop = loop;
        Sound sound = new Sound { source = source, volume = volume };
        sounds.Add(sound);
        Apply(sound);
        source.Play();
        return source;
    }

    private void Apply(Sound sound)
    {
        sound.source.volume = sound.volume * soundVolume / 100f;
        sound.source.mute = muteSound;
    }

    private void ApplySounds()
    {
        foreach (Sound sound in sounds)
        {
            if (sound.source != null)
                Apply(sound);
        }
    }

    // MUSIC

    public static void PlayMusic(AudioClip clip)
    {
        PlayMusic(clip, 1f);
    }

    /// <summary>
    /// Replaces the track, looping; the same track already playing goes on at the new volume.
    /// A fade-out in progress is cancelled.
    /// </summary>
    public static void PlayMusic(AudioClip clip, float volume)
    {
        AudioManager m = Instance;
        if (m.fadeOut != null)
        {
            m.StopCoroutine(m.fadeOut);
            m.fadeOut = null;
        }
        m.musicClipVolume = volume;
        m.musicFade = 1f;
        m.ApplyMusic();

        if (m.music.clip == clip && m.music.isPlaying)
            return;

        m.music.Stop();
        m.music.clip = clip;
        if (clip != null)
            m.music.Play();
    }

    public static void FadeOutMusic()
    {
        AudioManager m = Instance;
        if (m.fadeOut == null && m.music.isPlaying)
            m.fadeOut = m.StartCoroutine(m.FadeOut());
    }

    // Unscaled time, so the fade also runs while the game is paused.
    private IEnumerator FadeOut()
    {
        while (musicFade > 0f)
        {
            yield return null;
            musicFade = Mathf.Max(0f, musicFade - Time.unscaledDeltaTime / musicFadeTime);
            ApplyMusic();
        }
        music.Stop();
        fadeOut = null;
    }

    private void ApplyMusic()
    {
        music.volume = musicClipVolume * musicFade * musicVolume / 100f;
        music.mute = muteMusic;
    }
}
