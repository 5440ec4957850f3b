// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Image, Text and ILayoutElement (plain engine
// stand-in): keep the colour, material, sprite and text the code sets and reads; draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>An element that UI layout can size (here only a common type for the UI graphics).</summary>
    public interface ILayoutElement { }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultGraphicMaterial;

        Color m_Color = Color.white;
        Material m_Material;
        bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>Whether the host's pointer can hit this graphic (kept; the host picks UI objects itself).</summary>
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The material set on this graphic, or the shared default UI material.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (defaultGraphicMaterial == null) defaultGraphicMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return defaultGraphicMaterial;
            }
            set { m_Material = value; }
        }

        /// <summary>Marks the layout as changed; no layout runs here, subclasses may listen.</summary>
        public virtual void SetLayoutDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic, ILayoutElement
    {
        Sprite m_Sprite;
        bool m_PreserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                SetLayoutDirty();
            }
        }
    }
}
