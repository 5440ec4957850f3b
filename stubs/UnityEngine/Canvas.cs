// Stand-in for UnityEngine.Canvas, CanvasGroup, RenderMode, RectOffset and GUI (plain engine
// stand-in): the canvas and group settings the code sets and reads; nothing is drawn, and the
// immediate-mode GUI draws nothing and reports no clicks.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        RenderMode renderModeValue = RenderMode.ScreenSpaceOverlay;
        int sortingOrderValue;
        Camera worldCameraValue;

        public RenderMode renderMode { get { return renderModeValue; } set { renderModeValue = value; } }
        public int sortingOrder { get { return sortingOrderValue; } set { sortingOrderValue = value; } }
        public Camera worldCamera { get { return worldCameraValue; } set { worldCameraValue = value; } }

        /// <summary>Nothing is drawn, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Alpha and interactivity for a UI object and its children.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;
        bool interactableValue = true;
        bool blocksRaycastsValue = true;
        bool ignoreParentGroupsValue;

        /// <summary>Clamped to 0..1.</summary>
        public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }
        public bool interactable { get { return interactableValue; } set { interactableValue = value; } }
        public bool blocksRaycasts { get { return blocksRaycastsValue; } set { blocksRaycastsValue = value; } }
        /// <summary>When set, groups above this one do not affect its children.</summary>
        public bool ignoreParentGroups { get { return ignoreParentGroupsValue; } set { ignoreParentGroupsValue = value; } }
    }

    /// <summary>Space around the inside of a rect (layout padding).</summary>
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }

        public override string ToString() { return "RectOffset (l:" + left + " r:" + right + " t:" + top + " b:" + bottom + ")"; }
    }

    /// <summary>The immediate-mode GUI. Nothing is drawn and no one clicks its buttons.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
    }
}
