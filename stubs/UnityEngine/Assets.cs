// Stand-in for UnityEngine's asset objects (Texture, Texture2D, RenderTexture, MovieTexture, Sprite, Shader, Material, MaterialPropertyBlock, Mesh, TextAsset): plain data that keeps what the code sets and reads; nothing is drawn.
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }

    /// <summary>Base of all textures: a size in pixels.</summary>
    public class Texture : Object
    {
        internal Texture() { }

        internal int widthValue;
        internal int heightValue;

        public int width { get { return widthValue; } }
        public int height { get { return heightValue; } }
    }

    /// <summary>A texture of a given size; the pixels are not kept.</summary>
    public class Texture2D : Texture
    {
        Texture2D() { }

        public Texture2D(int width, int height)
        {
            widthValue = width;
            heightValue = height;
        }
    }

    /// <summary>A render target; `active` is the one the last Blit wrote to.</summary>
    public class RenderTexture : Texture
    {
        internal RenderTexture() { }

        public RenderTextureFormat format { get; set; } = RenderTextureFormat.ARGB32;

        public static RenderTexture active { get; set; }
    }

    /// <summary>A movie: plays for `duration` seconds of real time (0 by default, so a movie with no
    /// length ends at once); nothing is shown.</summary>
    public class MovieTexture : Texture
    {
        internal MovieTexture() { }

        float playedBefore;
        float playStart = -1f;

        public float duration { get; set; }

        public bool isPlaying { get { return playStart >= 0f && Played() < duration; } }

        float Played() { return playedBefore + (playStart >= 0f ? Time.realtimeSinceStartup - playStart : 0f); }

        public void Play()
        {
            if (playStart >= 0f) return;
            if (playedBefore >= duration) playedBefore = 0f;
            playStart = Time.realtimeSinceStartup;
        }

        public void Pause()
        {
            if (playStart < 0f) return;
            playedBefore = Played();
            playStart = -1f;
        }

        public void Stop()
        {
            playedBefore = 0f;
            playStart = -1f;
        }
    }

    /// <summary>A rectangle of a texture.</summary>
    public class Sprite : Object
    {
        Rect rectValue;
        Vector2 pivotValue;

        Sprite() { }

        public Rect rect { get { return rectValue; } }

        /// <summary>Pivot in normalized coordinates of the rect (0.5, 0.5 is the centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rectValue = rect, pivotValue = pivot, name = texture != null ? texture.name : "" };
        }

        /// <summary>Local bounds at 100 pixels per unit, around the pivot.</summary>
        internal Bounds LocalBounds()
        {
            Vector3 size = new Vector3(rectValue.width / 100f, rectValue.height / 100f, 0f);
            Vector3 center = new Vector3((0.5f - pivotValue.x) * size.x, (0.5f - pivotValue.y) * size.y, 0f);
            return new Bounds(center, size);
        }
    }

    /// <summary>A shader known by name; Find gives the same object for the same name.</summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!byName.TryGetValue(name, out Shader shader) || !IsAlive(shader))
            {
                shader = new Shader { name = name };
                byName[name] = shader;
            }
            return shader;
        }
    }

    /// <summary>
    /// A material: a shader, named properties (floats, colours, vectors, textures) and keywords.
    /// A material made from a shader starts with "_Color" white and "_MainTex" empty. The
    /// property and keyword sets are immutable values, so copies never share changes.
    /// </summary>
    public class Material : Object
    {
        internal ImmutableDictionary<string, object> properties = ImmutableDictionary<string, object>.Empty;
        internal ImmutableHashSet<string> keywords = ImmutableHashSet<string>.Empty;
        /// <summary>The renderer whose `material` made this copy (see Renderer.material).</summary>
        internal Renderer instanceOwner;

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public int passCount { get { return 1; } }

        Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            properties = properties.SetItem("_Color", Color.white).SetItem("_MainTex", null);
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            properties = source.properties;
            keywords = source.keywords;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Vector2 mainTextureOffset
        {
            get { Vector4 st = MainST(); return new Vector2(st.z, st.w); }
            set { Vector4 st = MainST(); properties = properties.SetItem("_MainTex_ST", new Vector4(st.x, st.y, value.x, value.y)); }
        }

        Vector4 MainST() { return properties.TryGetValue("_MainTex_ST", out object v) && v is Vector4 st ? st : new Vector4(1f, 1f, 0f, 0f); }

        public bool HasProperty(string name) { return properties.ContainsKey(name); }

        public void SetFloat(string name, float value) { properties = properties.SetItem(name, value); }
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public float GetFloat(string name) { return properties.TryGetValue(name, out object v) && v is float f ? f : 0f; }

        public void SetColor(string name, Color value) { properties = properties.SetItem(name, value); }
        public Color GetColor(string name)
        {
            if (properties.TryGetValue(name, out object v))
            {
                if (v is Color c) return c;
                if (v is Vector4 vec) return vec;
            }
            return new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string name, Vector4 value) { properties = properties.SetItem(name, value); }
        public Vector4 GetVector(string name)
        {
            if (properties.TryGetValue(name, out object v))
            {
                if (v is Vector4 vec) return vec;
                if (v is Color c) return c;
            }
            return Vector4.zero;
        }

        public void SetTexture(string name, Texture value) { properties = properties.SetItem(name, value); }
        public Texture GetTexture(string name) { return properties.TryGetValue(name, out object v) ? v as Texture : null; }

        public void EnableKeyword(string keyword) { keywords = keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords = keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            properties = mat.properties;
            keywords = mat.keywords;
        }

        /// <summary>Nothing is drawn; a pass that the material has counts as set.</summary>
        public bool SetPass(int pass) { return pass >= 0 && pass < passCount; }
    }

    /// <summary>Per-renderer property overrides (Renderer.SetPropertyBlock keeps a copy).</summary>
    public sealed class MaterialPropertyBlock
    {
        internal ImmutableDictionary<string, object> values = ImmutableDictionary<string, object>.Empty;

        public void SetFloat(string name, float value) { values = values.SetItem(name, value); }
        public void SetColor(string name, Color value) { values = values.SetItem(name, value); }
    }

    /// <summary>A mesh; only its local bounds are kept.</summary>
    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        readonly string textValue;

        public TextAsset() : this("") { }
        public TextAsset(string text) { textValue = text ?? ""; }

        public string text { get { return textValue; } }
        public override string ToString() { return textValue; }
    }
}
