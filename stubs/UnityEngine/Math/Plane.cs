// Stand-in for UnityEngine's Plane (plain engine stand-in: real math, no engine).
namespace UnityEngine
{
    /// <summary>The points p with Dot(normal, p) + distance == 0.</summary>
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = inNormal.normalized;
            m_Distance = d;
        }

        /// <summary>The plane through three points, with normal Cross(b - a, c - a) normalized.</summary>
        public Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            m_Normal = Vector3.Cross(b - a, c - a).normalized;
            m_Distance = -Vector3.Dot(m_Normal, a);
        }

        /// <summary>
        /// True when the ray meets the plane ahead of its origin; enter is the distance along the ray
        /// (negative when the plane is behind, 0 when the ray is parallel).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public override string ToString() { return "(normal:" + m_Normal + ", distance:" + MathFormat.F(m_Distance, "F1") + ")"; }
    }
}
