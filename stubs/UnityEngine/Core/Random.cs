// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Draws every value from one shared System.Random, which InitState replaces. A given seed
    /// repeats the same sequence here, but it gives different numbers than Unity's own generator
    /// would for that seed.
    /// </summary>
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // Inclusive of both ends.
        public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Max exclusive; min when max <= min.
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = rng.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3((float)(rng.NextDouble() * 2 - 1), (float)(rng.NextDouble() * 2 - 1), (float)(rng.NextDouble() * 2 - 1));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}
