// Stand-in for UnityEngine's physics (Collider and its kinds, Rigidbody, RaycastHit, Physics): ray casts and overlaps against the world-space axis-aligned bounds of the enabled colliders on active objects; no bodies are simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112,
        FreezeAll = 126
    }

    /// <summary>Base of the colliders: a shape in its object's space, seen by Physics as its world-space box.</summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world-space axis-aligned box around the shape.</summary>
        public Bounds bounds { get { return BoundsMath.ToWorld(transform, LocalBounds()); } }

        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

        /// <summary>Enabled, alive, and on an active object: the colliders that queries see.</summary>
        internal bool IsLive { get { return IsAlive(this) && enabled && gameObject.activeInHierarchy; } }

        internal Rigidbody AttachedBody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds LocalBounds() { return new Bounds(center, size); }
    }

    /// <summary>A capsule along the local Y axis.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Bounds LocalBounds()
        {
            float r = Mathf.Abs(radius);
            return new Bounds(center, new Vector3(2f * r, Mathf.Max(Mathf.Abs(height), 2f * r), 2f * r));
        }
    }

    /// <summary>The shape of the mesh of the MeshFilter beside it (its bounds).</summary>
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }

        internal override Bounds LocalBounds()
        {
            Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
            return mesh != null ? mesh.bounds : base.LocalBounds();
        }
    }

    /// <summary>
    /// A body of unit mass: forces change its velocity as Unity's force modes do (one physics step
    /// for Force and Acceleration); nothing moves it, as the stand-in simulates no bodies.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 velocity { get; set; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        /// <summary>A force away from the explosion, fading linearly to nothing at its radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = distance > 0f ? away / distance : Vector3.up;
            AddForce(direction * (explosionForce * falloff), ForceMode.Force);
        }
    }

    public struct RaycastHit
    {
        Collider hitCollider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            hitCollider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Collider collider { get { return hitCollider; } }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast" (2).</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        #region Queries
        /// <summary>The nearest collider the ray enters within maxDistance (colliders it starts inside are not hit).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = Cast(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The colliders whose world box is within radius of position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return LiveColliders(layerMask).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();
        }

        static IEnumerable<Collider> LiveColliders(int layerMask)
        {
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (!Object.IsAlive(go) || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is Collider col && col.IsLive) yield return col;
            }
        }

        /// <summary>All hits along the ray within maxDistance, nearest first.</summary>
        static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            if (direction.sqrMagnitude == 0f) return new RaycastHit[0];
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider col in LiveColliders(layerMask))
            {
                if (EnterBox(col.bounds, origin, dir, out float distance, out Vector3 normal) && distance <= maxDistance)
                    hits.Add(new RaycastHit(col, origin + dir * distance, normal, distance));
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>Slab test: where a ray from outside the box enters it, and the normal of the face it enters through.</summary>
        static bool EnterBox(Bounds box, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Vector3 lo = box.min, hi = box.max;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / dir[i];
                float t2 = (hi[i] - origin[i]) / dir[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) { tMin = t1; axis = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f) return false;
            distance = tMin;
            Vector3 n = Vector3.zero;
            n[axis] = dir[axis] > 0f ? -1f : 1f;
            normal = n;
            return true;
        }
        #endregion

        #region Triggers
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// One trigger pass for the frame loop: a trigger collider and another collider, one of
        /// them with a Rigidbody, whose world boxes start or stop overlapping get OnTriggerEnter /
        /// OnTriggerExit(Collider other) on their objects (and on the body's object).
        /// </summary>
        internal static void UpdateTriggers()
        {
            Collider[] live = LiveColliders(-1).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.AttachedBody, rb = b.AttachedBody;
                    if (ra == null && rb == null) continue;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    if (a.bounds.Intersects(b.bounds)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToArray()) Notify("OnTriggerEnter", pair);
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToArray())
                if (pair.Item1.IsLive && pair.Item2.IsLive) Notify("OnTriggerExit", pair);
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Notify(string message, (Collider, Collider) pair)
        {
            Tell(pair.Item1, message, pair.Item2);
            Tell(pair.Item2, message, pair.Item1);
        }

        static void Tell(Collider self, string message, Collider other)
        {
            if (!Object.IsAlive(self) || !Object.IsAlive(other)) return;
            self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.AttachedBody;
            if (body != null && body.gameObject != self.gameObject)
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
        #endregion
    }
}
