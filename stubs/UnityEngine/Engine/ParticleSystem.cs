// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// A particle system draws nothing; it keeps its settings and counts its particles on its own
// clock (game time, frozen while paused): while emitting it puts out emissionRate particles a
// second, for duration seconds a run unless it loops, and each particle lives startLifetime.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        /// <summary>Writes through to its system, as the engine's module structs do.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled
            {
                get { return system.emissionEnabled; }
                set { system.SetEmission(value); }
            }
        }

        enum State { Stopped, Playing, Paused }

        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public float startLifetime = 5f;
        public float startSize = 1f;
        public Color startColor = Color.white;
        public float emissionRate = 10f;
        public int maxParticles = 1000;

        // Playback is not copied by Instantiate.
        [System.NonSerialized] State state = State.Stopped;
        bool emissionEnabled = true;
        [System.NonSerialized] float baseTime, pausedAt;
        [System.NonSerialized] float runEnd;    // clock time the current run stops emitting by itself
        [System.NonSerialized] float clearedAt = float.NegativeInfinity;
        // Clock spans of continuous emission (the last one may still be open), and bursts of Emit.
        readonly List<float[]> spans = new List<float[]>();
        readonly List<KeyValuePair<float, int>> bursts = new List<KeyValuePair<float, int>>();

        public EmissionModule emission { get { return new EmissionModule(this); } }

        float Clock { get { return state == State.Paused ? pausedAt : Time.time - baseTime; } }

        public int particleCount
        {
            get
            {
                float now = Clock, oldest = Mathf.Max(now - startLifetime, clearedAt);
                float count = 0f;
                foreach (float[] s in spans)
                {
                    float span = Mathf.Min(now, s[1]) - Mathf.Max(s[0], oldest);
                    if (span > 0f) count += span * emissionRate;
                }
                int n = Mathf.FloorToInt(count + 1e-4f);
                foreach (var b in bursts)
                    if (b.Key >= clearedAt && now - b.Key < startLifetime) n += b.Value;
                return Mathf.Min(n, maxParticles);
            }
        }

        // Playing until a run that doesn't loop has gone on for duration and its last particle died.
        public bool isPlaying { get { return state == State.Playing && (Clock < runEnd || particleCount > 0); } }
        public bool isPaused { get { return state == State.Paused; } }
        public bool isStopped { get { return !isPlaying && !isPaused; } }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            if (state != State.Stopped && Clock < runEnd || particleCount > 0) return true;
            if (withChildren)
                foreach (ParticleSystem ps in Children()) if (ps.IsAlive(false)) return true;
            return false;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.PlayOne();
        }

        public void Stop() { Stop(true); }

        /// <summary>Stops emitting; the particles already out live on.</summary>
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                if (ps.state == State.Stopped) continue;
                if (ps.state == State.Paused) ps.baseTime = Time.time - ps.pausedAt;
                ps.state = State.Stopped;
                ps.CloseSpan();
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
                if (ps.state == State.Playing)
                {
                    ps.pausedAt = ps.Clock;
                    ps.state = State.Paused;
                }
        }

        public void Clear() { Clear(true); }

        /// <summary>Removes the particles that are out; emission goes on.</summary>
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.clearedAt = ps.Clock;
                ps.bursts.Clear();
            }
        }

        /// <summary>Puts out count particles at once, playing or not.</summary>
        public void Emit(int count)
        {
            if (count > 0) bursts.Add(new KeyValuePair<float, int>(Clock, count));
        }

        void PlayOne()
        {
            if (state == State.Paused)
            {
                baseTime = Time.time - pausedAt;
                state = State.Playing;
                return;
            }
            if (isPlaying) return;
            float now = Clock;
            spans.RemoveAll(s => s[1] + startLifetime <= now);
            bursts.RemoveAll(b => b.Key + startLifetime <= now);
            runEnd = loop ? float.PositiveInfinity : now + duration;
            state = State.Playing;
            if (emissionEnabled) OpenSpan();
        }

        void SetEmission(bool on)
        {
            if (on == emissionEnabled) return;
            emissionEnabled = on;
            if (!on) CloseSpan();
            else if (state != State.Stopped) OpenSpan();
        }

        void OpenSpan()
        {
            float now = Clock;
            if (now < runEnd) spans.Add(new[] { now, runEnd });
        }

        void CloseSpan()
        {
            float now = Clock;
            foreach (float[] s in spans) s[1] = Mathf.Min(s[1], now);
        }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            yield return this;
            if (withChildren)
                foreach (ParticleSystem ps in Children()) yield return ps;
        }

        IEnumerable<ParticleSystem> Children()
        {
            foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>(true))
                if (!ReferenceEquals(ps, this)) yield return ps;
        }

        void OnEnable()
        {
            if (playOnAwake) PlayOne();
        }

        void OnDisable()
        {
            Stop(false);
            Clear(false);
        }
    }

    public class ParticleSystemRenderer : Renderer { }
}
