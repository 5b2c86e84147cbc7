// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// A particle system draws nothing; it keeps its settings and tracks its particles on its own
// clock (game time): while emitting it puts out Rate particles a second (it loops), and each
// particle lives Lifetime.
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

        // Fixed, as nothing sets them: seconds a particle lives, particles emitted a second.
        const float Lifetime = 5f, Rate = 10f;

        public Color startColor = Color.white;

        // Playback is not copied by Instantiate.
        [System.NonSerialized] bool playing;
        bool emissionEnabled = true;
        [System.NonSerialized] float clearedAt = float.NegativeInfinity;
        // Clock spans of continuous emission (the last one may still be open).
        readonly List<float[]> spans = new List<float[]>();

        public EmissionModule emission { get { return new EmissionModule(this); } }

        float Clock { get { return Time.time; } }

        // A whole particle was emitted within the last lifetime and since the last Clear.
        bool HasParticles
        {
            get
            {
                float now = Clock, oldest = Mathf.Max(now - Lifetime, clearedAt);
                float emitting = 0f;
                foreach (float[] s in spans)
                    emitting += Mathf.Max(0f, Mathf.Min(now, s[1]) - Mathf.Max(s[0], oldest));
                return emitting * Rate + 1e-4f >= 1f;
            }
        }

        public bool isPlaying { get { return playing; } }

        public bool IsAlive(bool withChildren)
        {
            if (playing || HasParticles) return true;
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
                if (!ps.playing) continue;
                ps.playing = false;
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
            spans.RemoveAll(s => s[1] + Lifetime <= now);
            playing = true;
            if (emissionEnabled) OpenSpan();
        }

        void SetEmission(bool on)
        {
            if (on == emissionEnabled) return;
            emissionEnabled = on;
            if (!on) CloseSpan();
            else if (playing) OpenSpan();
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
