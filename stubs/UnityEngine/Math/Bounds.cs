// Stand-in for UnityEngine's Bounds (plain engine stand-in: real math, no engine).
using System;

namespace UnityEngine
{
    /// <summary>An axis-aligned box given by its center and extents (half its size).</summary>
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size
        {
            get { return extents * 2f; }
            set { extents = value * 0.5f; }
        }

        public Vector3 min
        {
            get { return center - extents; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max
        {
            get { return center + extents; }
            set { SetMinMax(min, value); }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            extents = (max - min) * 0.5f;
            center = min + extents;
        }

        /// <summary>Grows the box to take in the point.</summary>
        public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        /// <summary>Grows the size by amount on every axis.</summary>
        public void Expand(float amount)
        {
            amount *= 0.5f;
            extents += new Vector3(amount, amount, amount);
        }

        public void Expand(Vector3 amount) { extents += amount * 0.5f; }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        /// <summary>True when the boxes overlap or touch.</summary>
        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min, hi = max, olo = bounds.min, ohi = bounds.max;
            return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
        }

        public bool IntersectRay(Ray ray)
        {
            float distance;
            return IntersectRay(ray, out distance);
        }

        /// <summary>Slab test. distance is where the ray enters the box (negative when the origin is inside).</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 origin = ray.origin, dir = ray.direction, lo = min, hi = max;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-12f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i];
                float t2 = (hi[i] - origin[i]) / dir[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) tMin = t1;
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax)
                {
                    distance = 0f;
                    return false;
                }
            }
            if (tMax < 0f)
            {
                distance = 0f;
                return false;
            }
            distance = tMin;
            return true;
        }

        /// <summary>The point of the box nearest to point (point itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }

        public float SqrDistance(Vector3 point) { return (ClosestPoint(point) - point).sqrMagnitude; }

        public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.center == rhs.center && lhs.extents == rhs.extents; }
        public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }

        public bool Equals(Bounds other) { return center.Equals(other.center) && extents.Equals(other.extents); }
        public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
        public override int GetHashCode() { return center.GetHashCode() ^ (extents.GetHashCode() << 2); }

        public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
    }
}
