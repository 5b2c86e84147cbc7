// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// A particle system draws nothing; it keeps its settings and counts its particles on its own
// clock (game time): while emitting it puts out emissionRate particles a second (it loops), and
// each particle lives startLifetime.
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

        enum State { Stopped, Playing }

        public float startLifetime = 5f;
        public Color startColor = Color.white;
        public float emissionRate = 10f;
        public int maxParticles = 1000;

        // Playback is not copied by Instantiate.
        [System.NonSerialized] State state = State.Stopped;
        bool emissionEnabled = true;
        [System.NonSerialized] float clearedAt = float.NegativeInfinity;
        // Clock spans of continuous emission (the last one may still be open).
        readonly List<float[]> spans = new List<float[]>();

        public EmissionModule emission { get { return new EmissionModule(this); } }

        float Clock { get { return Time.time; } }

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
                return Mathf.Min(Mathf.FloorToInt(count + 1e-4f), maxParticles);
            }
        }

        public bool isPlaying { get { return state == State.Playing; } }

        public bool IsAlive(bool withChildren)
        {
            if (state != State.Stopped || particleCount > 0) return true;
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
                ps.state = State.Stopped;
                ps.CloseSpan();
            }
        }

        public void Clear() { Clear(true); }

        /// <summary>Removes the particles that are out; emission goes on.</summary>
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Family(withChildren)) ps.clearedAt = ps.Clock;
        }

        void PlayOne()
        {
            if (isPlaying) return;
            float now = Clock;
            spans.RemoveAll(s => s[1] + startLifetime <= now);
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
            spans.Add(new[] { Clock, float.PositiveInfinity });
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
            PlayOne();
        }

        void OnDisable()
        {
            Stop(false);
            Clear(false);
        }
    }

    public class ParticleSystemRenderer : Renderer { }
}
