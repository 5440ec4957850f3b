// Stand-in for UnityEngine's Random (plain engine stand-in: real math, no engine).
// A xorshift128 generator like Unity's, seeded from the clock at start-up and reseedable with InitState.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>The whole generator state; save and restore it to replay a sequence.</summary>
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        private static State current = Seeded(Environment.TickCount);

        private static State Seeded(int seed)
        {
            State s;
            s.s0 = (uint)seed;
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            return s;
        }

        public static State state
        {
            get { return current; }
            set { current = value; }
        }

        public static void InitState(int seed) { current = Seeded(seed); }

        private static uint NextUInt()
        {
            uint t = current.s0;
            t ^= t << 11;
            t ^= t >> 8;
            current.s0 = current.s1;
            current.s1 = current.s2;
            current.s2 = current.s3;
            current.s3 = current.s3 ^ (current.s3 >> 19) ^ t;
            return current.s3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value { get { return (NextUInt() & 0x7FFFFF) / 8388607f; } }

        /// <summary>A float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return Mathf.LerpUnclamped(minInclusive, maxInclusive, value);
        }

        /// <summary>An int in [minInclusive, maxExclusive); minInclusive when the two are equal.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(NextUInt() % (uint)((long)maxExclusive - minInclusive)));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - (long)(NextUInt() % (uint)((long)minInclusive - maxExclusive)));
            return minInclusive;
        }

        /// <summary>A point inside or on the sphere of radius 1, spread evenly through its volume.</summary>
        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
        }

        /// <summary>A point on the sphere of radius 1, spread evenly over its surface.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(Mathf.Max(0f, 1f - z * z));
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        /// <summary>A point inside or on the circle of radius 1, spread evenly over its area.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(value);
                return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
            }
        }
    }
}
