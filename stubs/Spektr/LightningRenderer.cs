// Stand-in for Keijiro's Spektr LightningRenderer: lightning bolts drawn between two points, drawn
// nothing here; keeps the throttle the game sets.
using UnityEngine;

namespace Spektr
{
    public class LightningRenderer : MonoBehaviour
    {
        /// <summary>How often bolts are emitted, 0 (never) to 1 (every frame).</summary>
        [Range(0f, 1f)]
        public float throttle = 0.1f;
    }
}
