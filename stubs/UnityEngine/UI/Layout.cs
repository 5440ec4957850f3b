// Stand-in for the UnityEngine.UI layout components (LayoutGroup, VerticalLayoutGroup,
// GridLayoutGroup, LayoutElement, AspectRatioFitter, CanvasScaler, LayoutRebuilder) (plain engine
// stand-in): they keep the settings the code sets and reads; no layout pass runs, so rects keep
// the sizes they were given.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup { }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        float m_PreferredHeight = -1f;

        /// <summary>The height a layout group would give this element; -1 when not set.</summary>
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class AspectRatioFitter : UIBehaviour
    {
        float m_AspectRatio = 1f;

        /// <summary>Width divided by height.</summary>
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        float m_ScaleFactor = 1f;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
    }

    public static class LayoutRebuilder
    {
        /// <summary>There is no layout pass: the rect keeps its size.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
