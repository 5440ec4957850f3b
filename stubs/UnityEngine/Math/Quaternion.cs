// Stand-in for UnityEngine's Quaternion (plain engine stand-in: real math, no engine).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 0.000001f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        private static bool IsEqualUsingDot(float dot) { return dot > 1f - kEpsilon; }

        /// <summary>Rotation by z degrees around z, then x around x, then y around y (Unity's order).</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
            float cx = (float)Math.Cos(hx), sx = (float)Math.Sin(hx);
            float cy = (float)Math.Cos(hy), sy = (float)Math.Sin(hy);
            float cz = (float)Math.Cos(hz), sz = (float)Math.Sin(hz);
            return new Quaternion(
                cy * sx * cz + sy * cx * sz,
                sy * cx * cz - cy * sx * sz,
                cy * cx * sz - sy * sx * cz,
                cy * cx * cz + sy * sx * sz);
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        /// <summary>Angles in degrees, each in [0, 360), such that Euler(eulerAngles) gives this rotation back.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                // With R = Ry * Rx * Rz: m12 = -sin(ex) and (m10, m11) = cos(ex) * (sin, cos)(ez).
                float sinX = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
                float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z);
                float cosX = (float)Math.Sqrt(m10 * m10 + m11 * m11);
                float ex = (float)Math.Atan2(sinX, cosX);
                // Gimbal lock (x at +-90 degrees): z is put at 0 and y takes the whole turn.
                float ez = cosX > 1e-6f ? (float)Math.Atan2(m10, m11) : 0f;
                // The first column of R * Rz(-ez) = Ry * Rx is (cos ey, 0, -sin ey), well defined even near gimbal lock.
                float cz = (float)Math.Cos(ez), sz = (float)Math.Sin(ez);
                float m00 = 1f - 2f * (y * y + z * z), m01 = 2f * (x * y - w * z);
                float m20 = 2f * (x * z - w * y), m21 = 2f * (y * z + w * x);
                float ey = (float)Math.Atan2(-(cz * m20 - sz * m21), cz * m00 - sz * m01);
                return new Vector3(NormalizeAngle(ex * Mathf.Rad2Deg), NormalizeAngle(ey * Mathf.Rad2Deg), NormalizeAngle(ez * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        private static float NormalizeAngle(float degrees)
        {
            degrees %= 360f;
            if (degrees < 0f) degrees += 360f;
            if (degrees >= 360f) degrees -= 360f;
            return degrees;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < Vector3.kEpsilon) return identity;
            axis /= mag;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        /// <summary>The rotation whose columns are the given orthonormal right, up and forward axes.</summary>
        internal static Quaternion FromBasis(Vector3 right, Vector3 up, Vector3 forward)
        {
            float m00 = right.x, m10 = right.y, m20 = right.z;
            float m01 = up.x, m11 = up.y, m21 = up.z;
            float m02 = forward.x, m12 = forward.y, m22 = forward.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return Normalize(q);
        }

        public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

        /// <summary>Rotation whose forward is along <paramref name="forward"/> and whose up is as near <paramref name="upwards"/> as it can be.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // This stub returns identity silently for a zero forward vector; Unity also returns
            // identity but logs "Look rotation viewing vector is zero".
            if (forward.sqrMagnitude < Vector3.kEpsilon * Vector3.kEpsilon) return identity;
            Vector3 f = forward.normalized;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-10f) return FromToRotation(Vector3.forward, f);
            r.Normalize();
            Vector3 u = Vector3.Cross(f, r);
            return FromBasis(r, u, f);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float lf = fromDirection.magnitude, lt = toDirection.magnitude;
            if (lf < Vector3.kEpsilon || lt < Vector3.kEpsilon) return identity;
            Vector3 a = fromDirection / lf, b = toDirection / lt;
            float dot = Mathf.Clamp(Vector3.Dot(a, b), -1f, 1f);
            if (dot > 1f - 1e-6f) return identity;
            if (dot < -1f + 1e-6f) return AngleAxis(180f, Vector3.AnyPerpendicular(a));
            return AngleAxis((float)Math.Acos(dot) * Mathf.Rad2Deg, Vector3.Cross(a, b));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float n = Dot(rotation, rotation);
            if (n < Mathf.Epsilon) return identity;
            return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float dot = Dot(a, b);
            if (dot < 0f)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            float wa, wb;
            if (dot > 0.9995f)
            {
                wa = 1f - t;
                wb = t;
            }
            else
            {
                float theta = (float)Math.Acos(dot);
                float sinTheta = (float)Math.Sin(theta);
                wa = (float)Math.Sin((1f - t) * theta) / sinTheta;
                wb = (float)Math.Sin(t * theta) / sinTheta;
            }
            return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0f) return to;
            return SlerpUnclamped(from, to, Mathf.Min(1f, maxDegreesDelta / angle));
        }

        /// <summary>The angle in degrees between two rotations.</summary>
        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Mathf.Min(Math.Abs(Dot(a, b)), 1f);
            return IsEqualUsingDot(dot) ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
            float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
            float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
            float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
        }

        /// <summary>True when the two rotations are (nearly) the same quaternion, like Unity.</summary>
        public static bool operator ==(Quaternion lhs, Quaternion rhs) { return IsEqualUsingDot(Dot(lhs, rhs)); }
        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        /// <summary>
        /// This stub compares components with ==, so a quaternion with a NaN component is never
        /// equal to itself; Unity uses float.Equals per component, which treats NaN as equal to
        /// NaN.
        /// </summary>
        public bool Equals(Quaternion other) { return x == other.x && y == other.y && z == other.z && w == other.w; }
        public override bool Equals(object other) { return other is Quaternion && Equals((Quaternion)other); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

        public override string ToString() { return ToString("F1"); }

        public string ToString(string format)
        {
            return "(" + MathFormat.F(x, format) + ", " + MathFormat.F(y, format) + ", " + MathFormat.F(z, format) + ", " + MathFormat.F(w, format) + ")";
        }
    }
}
