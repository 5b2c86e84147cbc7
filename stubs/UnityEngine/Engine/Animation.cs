// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// Legacy Animation: clips have a name and a length and animate nothing; a playing state runs for
// its clip's length in scaled time and then stops (or loops, by wrap mode).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4,
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; the engine derives it from the clip's curves, here it is set directly.</summary>
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public AnimationClip() { }

        /// <summary>A clip asset's event: playback passing its time sends functionName to the object.</summary>
        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationState
    {
        internal Animation owner;
        internal float fadeRate;    // weight change per second while cross-fading; 0 when not fading
        internal int startFrame = -1;

        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }

        public float length { get { return clip != null ? clip.length : 0f; } }

        internal WrapMode EffectiveWrap
        {
            get
            {
                WrapMode w = wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode;
                return w == WrapMode.Default ? WrapMode.Once : w;
            }
        }

        internal void Stop()
        {
            enabled = false;
            time = 0f;
            weight = 0f;
            fadeRate = 0f;
        }
    }

    public class Animation : Behaviour
    {
        // The clips and their state names are what Instantiate copies; the states are built from them.
        List<AnimationClip> clips = new List<AnimationClip>();
        List<string> clipNames = new List<string>();
        [System.NonSerialized] List<AnimationState> stateList;
        AnimationClip _clip;
        WrapMode _wrapMode = WrapMode.Default;

        List<AnimationState> states
        {
            get
            {
                if (stateList == null)
                {
                    stateList = new List<AnimationState>();
                    for (int i = 0; i < clips.Count; i++)
                        stateList.Add(new AnimationState { owner = this, name = clipNames[i], clip = clips[i], wrapMode = clips[i].wrapMode });
                }
                return stateList;
            }
        }

        /// <summary>The default clip, played by Play(); setting it also adds it as a state.</summary>
        public AnimationClip clip
        {
            get { return _clip; }
            set
            {
                _clip = value;
                if (value != null && this[value.name] == null) AddClip(value, value.name);
            }
        }

        /// <summary>Setting it sets the wrap mode of every state too.</summary>
        public WrapMode wrapMode
        {
            get { return _wrapMode; }
            set
            {
                _wrapMode = value;
                foreach (AnimationState s in states) s.wrapMode = value;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in states) if (s.name == name) return s;
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState s in states) if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new System.NullReferenceException("AddClip: clip is null");
            AnimationState s = this[newName];
            if (s == null)
            {
                s = new AnimationState { owner = this, name = newName };
                states.Add(s);
                clips.Add(clip);
                clipNames.Add(newName);
            }
            else clips[clipNames.IndexOf(newName)] = clip;
            s.clip = clip;
            s.wrapMode = clip.wrapMode;
        }

        public bool Play() { return _clip != null && Play(_clip.name, PlayMode.StopSameLayer); }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        /// <summary>
        /// Every state is on one layer, so both modes stop the others. A state that is already
        /// playing goes on from where it is.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in states) if (s != target) s.Stop();
            Begin(target);
            target.weight = 1f;
            target.fadeRate = 0f;
            return true;
        }

        /// <summary>The others fade out over fadeLength and stop when their weight reaches 0.</summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return;
            }
            if (fadeLength <= 0f)
            {
                Play(animation, mode);
                return;
            }
            foreach (AnimationState s in states)
                if (s != target && s.enabled) s.fadeRate = -1f / fadeLength;
            Begin(target);
            target.fadeRate = target.weight < 1f ? 1f / fadeLength : 0f;
        }

        void Begin(AnimationState s)
        {
            if (!s.enabled) s.startFrame = Time.frameCount;
            s.enabled = true;
        }

        /// <summary>Stops every state and rewinds it.</summary>
        public void Stop()
        {
            foreach (AnimationState s in states) s.Stop();
        }

        public void Rewind()
        {
            foreach (AnimationState s in states) s.time = 0f;
        }

        /// <summary>Would apply the current poses; clips animate nothing here.</summary>
        public void Sample() { }

        void OnEnable()
        {
            if (_clip != null) Play();
        }

        void OnDisable() { Stop(); }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in states.ToArray())
            {
                // A state started this frame is at time 0 until the next one.
                if (!s.enabled || s.startFrame == Time.frameCount) continue;
                if (s.fadeRate != 0f)
                {
                    s.weight = Mathf.Clamp01(s.weight + s.fadeRate * dt);
                    if (s.fadeRate < 0f && s.weight <= 0f) { s.Stop(); continue; }
                    if (s.fadeRate > 0f && s.weight >= 1f) s.fadeRate = 0f;
                }
                float from = s.time;
                s.time += dt;
                float len = s.length;
                SendEvents(s, from, s.time);
                switch (s.EffectiveWrap)
                {
                    case WrapMode.Loop:
                        if (len > 0f) s.time = Mathf.Repeat(s.time, len);
                        break;
                    default:
                        if (s.time >= len - 1e-5f || s.time < 0f) s.Stop();
                        break;
                }
            }
        }

        // Events in [from, to); the end of a clip counts, and a loop goes on from its start.
        void SendEvents(AnimationState s, float from, float to)
        {
            if (s.clip == null) return;
            float len = s.length;
            foreach (AnimationEvent e in s.clip.events.ToArray())
                if (e.time >= from && (e.time < to || (to >= len && e.time <= len)))
                    gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
            if (to > len && len > 0f && s.EffectiveWrap == WrapMode.Loop)
                SendEvents(s, 0f, to - len);
        }
    }

    [System.Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>
    /// Evaluates its keys with flat tangents (what new Keyframe(time, value) and EaseInOut give), so
    /// each segment eases in and out between its two values; clamped before the first and after the
    /// last key.
    /// </summary>
    [System.Serializable]
    public class AnimationCurve
    {
        Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys == null ? new Keyframe[0] : (Keyframe[])keys.Clone();
            System.Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            int n = _keys.Length;
            if (n == 0) return 0f;
            if (n == 1 || time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;
            int i = 0;
            while (time > _keys[i + 1].time) i++;
            Keyframe a = _keys[i], b = _keys[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float s = (time - a.time) / dt;
            return a.value + (b.value - a.value) * s * s * (3f - 2f * s);
        }
    }
}
