// Stand-in for UnityEngine's rendering components and settings (Renderer and its kinds, MeshFilter, Light, lightmaps, QualitySettings, Graphics, Gizmos, SystemInfo): keep what the code sets and reads, compute bounds, tell scripts when a renderer comes into or leaves the cameras' view; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }

    /// <summary>Turns local bounds into the axis-aligned world box around the transformed corners.</summary>
    internal static class BoundsMath
    {
        internal static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 lo = local.min, hi = local.max;
            Vector3 first = t.TransformPoint(lo);
            var world = new Bounds(first, Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z);
                world.Encapsulate(t.TransformPoint(corner));
            }
            return world;
        }
    }

    /// <summary>
    /// Base of the renderers. `material` / `materials` give this renderer's own copy of each
    /// shared material, made on first access (named "... (Instance)") as Unity does; the shared
    /// ones stay untouched. Material arrays are copied in and out, never changed in place.
    /// </summary>
    public class Renderer : Component
    {
        Material[] sharedMaterialsValue = new Material[0];
        ImmutableDictionary<string, object> propertyBlock = ImmutableDictionary<string, object>.Empty;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get { return sharedMaterialsValue.Length > 0 ? sharedMaterialsValue[0] : null; }
            set { SetSlot(0, value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])sharedMaterialsValue.Clone(); }
            set { sharedMaterialsValue = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get { return sharedMaterialsValue.Length > 0 ? Instance(0) : null; }
            set { SetSlot(0, value); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < sharedMaterialsValue.Length; i++) Instance(i);
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }

        /// <summary>World-space box around what this renderer shows (zero size at its position when it has no extent).</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.values = propertyBlock; }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock = properties == null ? ImmutableDictionary<string, object>.Empty : properties.values; }

        Material Instance(int index)
        {
            Material shared = sharedMaterialsValue[index];
            if (shared == null || ReferenceEquals(shared.instanceOwner, this)) return shared;
            var copy = new Material(shared) { instanceOwner = this };
            copy.name = shared.name + " (Instance)";
            SetSlot(index, copy);
            return copy;
        }

        void SetSlot(int index, Material value)
        {
            var slots = new Material[Math.Max(sharedMaterialsValue.Length, index + 1)];
            Array.Copy(sharedMaterialsValue, slots, sharedMaterialsValue.Length);
            slots[index] = value;
            sharedMaterialsValue = slots;
        }

        /// <summary>The renderer's extent in its own space, or null when it has none.</summary>
        internal virtual Bounds? LocalBounds() { return null; }

        internal virtual Bounds WorldBounds()
        {
            Bounds? local = LocalBounds();
            return local.HasValue ? BoundsMath.ToWorld(transform, local.Value) : new Bounds(transform.position, Vector3.zero);
        }

        static readonly HashSet<Renderer> seen = new HashSet<Renderer>();

        /// <summary>
        /// The frame loop's visibility pass: a renderer whose objects' scripts take OnBecameVisible / OnBecameInvisible
        /// gets them when its box's centre or a corner comes into, or all of it leaves, the view of every enabled camera whose culling mask takes its layer.
        /// </summary>
        internal static void UpdateVisibility()
        {
            Camera[] cameras = GameObject.all.Where(g => IsAlive(g) && g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()).Where(c => IsAlive(c) && c.enabled).ToArray();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (!IsAlive(go) || !go.components.Any(c => c is MonoBehaviour m && (MonoBehaviour.FindMethod(m.GetType(), "OnBecameVisible") != null || MonoBehaviour.FindMethod(m.GetType(), "OnBecameInvisible") != null))) continue;
                foreach (Renderer r in go.components.OfType<Renderer>().ToArray())
                {
                    bool visible = IsAlive(r) && r.enabled && go.activeInHierarchy && cameras.Any(c => (c.cullingMask & (1 << go.layer)) != 0 && r.InView(c));
                    if (visible == seen.Contains(r)) continue;
                    if (visible) seen.Add(r); else seen.Remove(r);
                    go.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
                }
            }
            seen.RemoveWhere(r => !IsAlive(r));
        }

        bool InView(Camera _camera)
        {
            Bounds b = WorldBounds();
            for (int i = 0; i < 9; i++)
            {
                Vector3 p = i == 8 ? b.center : b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                Vector3 s = _camera.WorldToScreenPoint(p);
                if (s.z > Camera.NearPlane && s.z < _camera.farClipPlane && s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height) return true;
            }
            return false;
        }
    }

    /// <summary>Shows the mesh of the MeshFilter beside it.</summary>
    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds()
        {
            Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
            return mesh != null ? mesh.bounds : (Bounds?)null;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];

        internal override Bounds? LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : (Bounds?)null; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override Bounds? LocalBounds() { return sprite != null ? sprite.LocalBounds() : (Bounds?)null; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>A line through its positions (two by default, (0,0,0) and (0,0,1)), in world or local space.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, Vector3.forward };

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count)
        {
            var resized = new Vector3[Math.Max(0, count)];
            Array.Copy(positions, resized, Math.Min(positions.Length, resized.Length));
            positions = resized;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index " + index + " out of bounds (" + positions.Length + " positions)");
                return;
            }
            var changed = (Vector3[])positions.Clone();
            changed[index] = position;
            positions = changed;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index " + index + " out of bounds (" + positions.Length + " positions)");
                return Vector3.zero;
            }
            return positions[index];
        }

        internal override Bounds WorldBounds()
        {
            if (positions.Length == 0) return new Bounds(transform.position, Vector3.zero);
            Func<Vector3, Vector3> toWorld = p => useWorldSpace ? p : transform.TransformPoint(p);
            var world = new Bounds(toWorld(positions[0]), Vector3.zero);
            foreach (Vector3 p in positions) world.Encapsulate(toWorld(p));
            return world;
        }
    }

    /// <summary>A trail behind a moving object; the stand-in keeps no trail points.</summary>
    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Baked light probe data (nothing inside: nothing is lit).</summary>
    public sealed class LightProbes : Object
    {
        internal LightProbes() { }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapDir { get; set; }
        public Texture2D lightmapLight { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightProbes lightProbes { get; set; }
    }

    /// <summary>The quality values the options set and read (defaults of a middle quality level).</summary>
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static float shadowDistance { get; set; } = 40f;
        public static int pixelLightCount { get; set; } = 2;
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static bool softParticles { get; set; }
    }

    /// <summary>Draws nothing; a Blit makes its destination the active render texture.</summary>
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { RenderTexture.active = dest; }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { RenderTexture.active = dest; }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex) { }
    }

    /// <summary>Editor drawing aids: the colour and matrix are kept, nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawMesh(Mesh mesh) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
        public static void DrawWireMesh(Mesh mesh) { }
        public static void DrawWireMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
    }

    /// <summary>Facts about this machine; there is no graphics device ("Null Device", as a player run without graphics reports).</summary>
    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; } }
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = System.Security.Cryptography.SHA1.Create())
                {
                    byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        /// <summary>In megabytes.</summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsShadows { get { return true; } }
    }
}
