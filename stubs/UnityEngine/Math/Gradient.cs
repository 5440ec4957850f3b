// Stand-in for UnityEngine's Gradient, GradientColorKey, GradientAlphaKey and GradientMode (plain engine stand-in: real math, no engine).
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        /// <summary>Colours blend linearly between keys.</summary>
        Blend = 0,
        /// <summary>Each key's colour holds from the previous key up to its own time.</summary>
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Colour keys and alpha keys over time 0..1; a new gradient is opaque white.</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode = GradientMode.Blend;

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
            {
                GradientColorKey[] ck = (GradientColorKey[])colorKeys.Clone();
                Array.Sort(ck, (p, q) => p.time.CompareTo(q.time));
                int i0, i1;
                float f = Locate(ck.Length, j => ck[j].time, time, out i0, out i1);
                c = Color.LerpUnclamped(ck[i0].color, ck[i1].color, f);
                c.a = 1f;
            }
            if (alphaKeys != null && alphaKeys.Length > 0)
            {
                GradientAlphaKey[] ak = (GradientAlphaKey[])alphaKeys.Clone();
                Array.Sort(ak, (p, q) => p.time.CompareTo(q.time));
                int i0, i1;
                float f = Locate(ak.Length, j => ak[j].time, time, out i0, out i1);
                c.a = Mathf.LerpUnclamped(ak[i0].alpha, ak[i1].alpha, f);
            }
            return c;
        }

        /// <summary>The two keys to mix at time (sorted keys) and the fraction of the second one.</summary>
        private float Locate(int count, Func<int, float> timeAt, float time, out int i0, out int i1)
        {
            int next = 0;
            while (next < count && timeAt(next) < time) next++;
            if (next == 0 || next == count || mode == GradientMode.Fixed)
            {
                i0 = i1 = Math.Min(next, count - 1);
                return 0f;
            }
            i0 = next - 1;
            i1 = next;
            float t0 = timeAt(i0), t1 = timeAt(i1);
            return t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
        }
    }
}
