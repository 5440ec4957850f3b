// Stand-in for the Highlighting System asset's Highlighter: an outline glow around an object's
// renderers, drawn nothing here; keeps whether the glow is on (constant or flashing), its colours and see-through mode.
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        /// <summary>Whether the glow shows through objects in front.</summary>
        public bool seeThrough = true;

        /// <summary>Whether the constant glow is on.</summary>
        public bool constantly;

        public Color constantColor = Color.yellow;

        /// <summary>Whether the constant glow last turned on fading in rather than at once.</summary>
        public bool fadeIn;

        /// <summary>Whether the glow flashes between flashingStartColor and flashingEndColor.</summary>
        public bool flashing;

        public Color flashingStartColor = Color.clear;
        public Color flashingEndColor = Color.white;

        /// <summary>Flashes a second.</summary>
        public float flashingFrequency = 2f;

        public void SeeThroughOn() { seeThrough = true; }
        public void SeeThroughOff() { seeThrough = false; }

        /// <summary>Gathers the object's renderers and their materials again after they changed; nothing is drawn here, so there is nothing to gather.</summary>
        public void ReinitMaterials() { }

        /// <summary>Turns the constant glow on in this colour, fading in (_fade) or at once.</summary>
        public void ConstantOn(Color _color, bool _fade)
        {
            constantColor = _color;
            fadeIn = _fade;
            constantly = true;
        }

        /// <summary>Flashes the glow between two colours _frequency times a second.</summary>
        public void FlashingOn(Color _startColor, Color _endColor, float _frequency)
        {
            flashingStartColor = _startColor;
            flashingEndColor = _endColor;
            flashingFrequency = _frequency;
            flashing = true;
        }

        /// <summary>Fades the constant glow out.</summary>
        public void ConstantOff()
        {
            constantly = false;
        }

        /// <summary>Turns all glow (constant and flashing) off at once.</summary>
        public void Off()
        {
            constantly = false;
            flashing = false;
        }
    }
}
