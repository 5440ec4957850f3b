// Stand-in for UnityEngine's AnimationCurve, Keyframe and WrapMode (plain engine stand-in: real math, no engine).
using System;

namespace UnityEngine
{
    /// <summary>How an animation or curve carries on past its end.</summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    /// <summary>A key of an AnimationCurve: a value at a time, with the slopes into and out of it.</summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>
    /// A curve through keys sorted by time, cubic Hermite between neighbours; held at the first and
    /// last values outside the keys.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() { keys = new Keyframe[0]; }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys != null ? (Keyframe[])keys.Clone() : new Keyframe[0];
            Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time));
        }

        /// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            Keyframe first = keys[0], last = keys[keys.Length - 1];
            if (keys.Length == 1 || time <= first.time) return first.value;
            if (time >= last.time) return last.value;

            int i = 1;
            while (i < keys.Length - 1 && keys[i].time <= time) i++;
            Keyframe k0 = keys[i - 1], k1 = keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            // An infinite tangent makes a step: hold the left value until the next key.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
