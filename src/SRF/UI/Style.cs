/*
 * Holds a button's sprite and its four state colours, all white by default, with copy helpers.
 */
using UnityEngine;

namespace SRF.UI
{
    /// <summary>
    /// Represents a style of a button
    /// </summary>
    [System.Serializable]
    public class Style
    {
        public Sprite Image;

        public Color ActiveColor = Color.white;

        public Color DisabledColor = Color.white;
        public Color HoverColor = Color.white;
        public Color NormalColor = Color.white;

        public Style Copy()
        {
            // The new Style is filled through CopyFrom, so it shares the sprite reference but
            // holds its own colour values, since Color is a struct.
            Style style = new Style();
            style.CopyFrom(this);

            return style;
        }

        public void CopyFrom(Style style)
        {
            Image = style.Image;
            NormalColor = style.NormalColor;
            HoverColor = style.HoverColor;
            ActiveColor = style.ActiveColor;
            DisabledColor = style.DisabledColor;
        }
    }
}
