// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// Nothing reaches a device: a source "plays" its clip for the clip's length (scaled by pitch,
// in unscaled time) and reports it through isPlaying and time.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
    }

    public class AudioClip : Object
    {
        int sampleCount;
        int sampleRate;

        /// <summary>Makes a clip of lengthSamples samples per channel at frequency samples a second.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0) throw new System.ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new System.ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new System.ArgumentException("Frequency in created clip must be greater than 0");
            var clip = new AudioClip { sampleCount = lengthSamples, sampleRate = frequency };
            clip.name = name;
            return clip;
        }

        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }
    }

    public class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _volume = 1f, _pitch = 1f;
        // Playback is not copied by Instantiate.
        [System.NonSerialized] float _time;
        [System.NonSerialized] bool playing, paused;
        [System.NonSerialized] int startFrame = -1;

        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool ignoreListenerVolume;
        public float panStereo;
        public float spread;
        public float dopplerLevel = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                if (value == _clip) return;
                Stop();
                _clip = value;
            }
        }

        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public float pitch { get { return _pitch; } set { _pitch = Mathf.Clamp(value, -3f, 3f); } }

        /// <summary>Playback position in seconds within the clip.</summary>
        public float time
        {
            get { return _time; }
            set { _time = _clip == null ? 0f : Mathf.Clamp(value, 0f, _clip.length); }
        }

        public bool isPlaying { get { return !paused && playing; } }

        public void Play()
        {
            if (_clip == null || !isActiveAndEnabled) return;
            // Restarts a clip that is sounding; otherwise starts where time points (0, a position
            // set before, or where Pause left it).
            if (playing && !paused || _time >= _clip.length) _time = 0f;
            playing = true;
            paused = false;
            startFrame = Time.frameCount;
        }

        public void Pause() { if (playing) paused = true; }

        public void Stop()
        {
            playing = false;
            paused = false;
            _time = 0f;
        }

        void OnEnable()
        {
            if (playOnAwake && _clip != null) Play();
        }

        void OnDisable() { Stop(); }

        void Update()
        {
            // What starts this frame is heard from the next one on.
            if (!isPlaying || startFrame == Time.frameCount) return;
            float len = _clip.length;
            if (len <= 0f) { Stop(); return; }
            _time += Time.unscaledDeltaTime * _pitch;
            if (_time >= len - 1e-5f || _time < 0f)
            {
                if (loop) _time = Mathf.Repeat(_time, len);
                else Stop();
            }
        }
    }
}
