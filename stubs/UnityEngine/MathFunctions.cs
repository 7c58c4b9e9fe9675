// Stand-in for the engine's maths helpers (UnityEngine): Mathf, Random, AnimationCurve with
// Keyframe, and the SystemLanguage enum. RoundToInt rounds halves to even and Sign(0) is 1, as
// the engine does.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Log(float f, float p) => (float)Math.Log(f, p);
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;

        /// <summary>
        /// Deterministic 2D gradient noise in 0..1: each whole-number lattice point has a hashed
        /// diagonal gradient, blended with the smootherstep fade. Lattice points give 0.5.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            int ix = (int)Math.Floor(x), iy = (int)Math.Floor(y);
            float fx = x - ix, fy = y - iy;
            float u = Fade(fx), v = Fade(fy);
            float n0 = LerpUnclamped(Gradient(ix, iy, fx, fy), Gradient(ix + 1, iy, fx - 1f, fy), u);
            float n1 = LerpUnclamped(Gradient(ix, iy + 1, fx, fy - 1f), Gradient(ix + 1, iy + 1, fx - 1f, fy - 1f), u);
            return Clamp01(0.5f + 0.5f * LerpUnclamped(n0, n1, v));
        }

        static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        static float Gradient(int ix, int iy, float dx, float dy)
        {
            unchecked
            {
                uint h = (uint)ix * 0x8da6b343u ^ (uint)iy * 0xd8163841u;
                h = (h ^ (h >> 16)) * 0x85ebca6bu;
                h = (h ^ (h >> 13)) * 0xc2b2ae35u;
                h ^= h >> 16;
                return ((h & 0x40000000u) == 0 ? dx : -dx) + ((h & 0x80000000u) == 0 ? dy : -dy);
            }
        }
    }

    public static class Random
    {
        static System.Random _rng = new System.Random();

        public static void InitState(int seed) => _rng = new System.Random(seed);

        /// <summary>A number from 0 to 1.</summary>
        public static float value => (float)_rng.NextDouble();

        /// <summary>A float from min to max.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>An int from min up to but not including max; min when max is not above it.</summary>
        public static int Range(int min, int max) => max > min ? _rng.Next(min, max) : min;
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys (sorted by time), linear between them and clamped outside.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time <= b.time)
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public enum SystemLanguage
    {
        Arabic, Chinese, Czech, Dutch, French, German, Hungarian, Italian, Japanese, Korean,
        Norwegian, Polish, Portuguese, Russian, Spanish, Turkish, ChineseSimplified, ChineseTraditional, Unknown
    }
}
