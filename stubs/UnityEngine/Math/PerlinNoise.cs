// Stand-in for UnityEngine's Mathf.PerlinNoise (plain engine stand-in: real math, no engine).
// Own 2D gradient noise: a fixed shuffled lattice of 8 gradient directions with quintic fade.
namespace UnityEngine
{
    public static partial class Mathf
    {
        private static readonly int[] perm = BuildPermutation();

        private static readonly float[] gradX = { 1f, -1f, 0f, 0f, 0.70710678f, -0.70710678f, 0.70710678f, -0.70710678f };
        private static readonly float[] gradY = { 0f, 0f, 1f, -1f, 0.70710678f, 0.70710678f, -0.70710678f, -0.70710678f };

        private static int[] BuildPermutation()
        {
            int[] p = new int[512];
            for (int i = 0; i < 256; i++) p[i] = i;
            uint state = 0x2545F491u;
            for (int i = 255; i > 0; i--)
            {
                state = state * 1664525u + 1013904223u;
                int j = (int)((state >> 8) % (uint)(i + 1));
                int tmp = p[i]; p[i] = p[j]; p[j] = tmp;
            }
            for (int i = 0; i < 256; i++) p[256 + i] = p[i];
            return p;
        }

        private static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }

        private static float Corner(int hash, float dx, float dy)
        {
            int g = hash & 7;
            return gradX[g] * dx + gradY[g] * dy;
        }

        /// <summary>Smooth noise in [0, 1], 0.5 on average; the same input always gives the same value.</summary>
        public static float PerlinNoise(float x, float y)
        {
            float fx = Floor(x), fy = Floor(y);
            int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
            float dx = x - fx, dy = y - fy;
            int aa = perm[perm[xi] + yi], ab = perm[perm[xi] + yi + 1];
            int ba = perm[perm[xi + 1] + yi], bb = perm[perm[xi + 1] + yi + 1];
            float u = Fade(dx), v = Fade(dy);
            float x1 = LerpUnclamped(Corner(aa, dx, dy), Corner(ba, dx - 1f, dy), u);
            float x2 = LerpUnclamped(Corner(ab, dx, dy - 1f), Corner(bb, dx - 1f, dy - 1f), u);
            float n = LerpUnclamped(x1, x2, v);
            // n lies within about +-0.71 for unit gradients; spread it over [0, 1].
            return Clamp01(0.5f + n * 0.70710678f);
        }
    }
}
