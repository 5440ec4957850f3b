/*
 * Marks a float field with a range, and the constructor orders the bounds: (2, 0) stores min 0 and
 * max 2.
 */
using UnityEngine;

namespace UnityEngine.VFXToolbox
{
    public class FloatSliderAttribute : PropertyAttribute
    {
        public float m_ValueMin;
        public float m_ValueMax;

        public FloatSliderAttribute(float min, float max)
        {
            if(min < max)
            {
                m_ValueMin = min;
                m_ValueMax = max;
            }
            else
            {
                m_ValueMin = max;
                m_ValueMax = min;
            }
        }
    }
}
