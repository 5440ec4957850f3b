using System;
using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
    /// <summary>
    /// Enhanced <see cref="Text"/> control that fires events on some functions
    /// </summary>
    [AddComponentMenu("SRF/UI/SRText")]
    public class SRText : Text
    {
        /// <summary>
        /// Event fired when <see cref="SetLayoutDirty"/> is invoked
        /// </summary>
        public event Action<SRText> LayoutDirty;

        public override void SetLayoutDirty()
        {
            // The base call runs first so listeners see the layout already marked dirty; the null
            // check skips the event when nothing is subscribed.
            base.SetLayoutDirty();
            if (LayoutDirty != null)
            {
                LayoutDirty(this);
            }
        }
    }
}
