// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI and TMP_FontAsset (plain stand-in): the
// text, font, size, margin, colour and font material the code sets and reads; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A font asset; its material is the one text using the font starts from.</summary>
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected Vector4 m_margin;
        Material m_fontMaterialInstance;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

        /// <summary>Left, top, right and bottom margins.</summary>
        public Vector4 margin { get { return m_margin; } set { m_margin = value; } }

        /// <summary>A new font drops the material instance made for the old one.</summary>
        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset == value) return;
                m_fontAsset = value;
                m_fontMaterialInstance = null;
            }
        }

        /// <summary>
        /// This text's own copy of the font's material (made on first use, as TextMesh Pro does),
        /// so property changes affect this text only. Without a font it starts from a distance
        /// field material whose "_FaceColor" is white.
        /// </summary>
        public Material fontMaterial
        {
            get
            {
                if (m_fontMaterialInstance == null)
                {
                    if (m_fontAsset != null && m_fontAsset.material != null)
                    {
                        m_fontMaterialInstance = new Material(m_fontAsset.material);
                    }
                    else
                    {
                        m_fontMaterialInstance = new Material(Shader.Find("TextMeshPro/Distance Field"));
                        m_fontMaterialInstance.SetColor("_FaceColor", Color.white);
                    }
                    m_fontMaterialInstance.name += " (Instance)";
                }
                return m_fontMaterialInstance;
            }
            set { m_fontMaterialInstance = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text, ILayoutElement { }
}
