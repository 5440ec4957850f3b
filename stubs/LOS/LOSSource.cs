// Stand-in for the Line of Sight asset's LOSSource: a vision cone rendered from its own camera,
// drawn nothing here; keeps the camera and the mask settings the game sets.
using UnityEngine;

namespace LOS
{
    [RequireComponent(typeof(Camera))]
    public class LOSSource : MonoBehaviour
    {
        /// <summary>The colour the visible area is tinted with.</summary>
        public Color MaskColor = Color.white;

        /// <summary>How strongly the tint is applied, 0 to 1.</summary>
        public float MaskIntensity = 1f;

        /// <summary>Whether this cone is a high vision cone (one that sees over low cover).</summary>
        public bool IsHighVisionSource;

        /// <summary>The camera on this object that the cone is rendered from.</summary>
        public Camera SourceCamera { get { return GetComponent<Camera>(); } }
    }
}
