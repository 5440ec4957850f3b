/*
 * Inspector attribute carrying a float min, max and a slider flag that defaults to true.
 */
using UnityEngine;

public class FloatRangeAttribute : PropertyAttribute
{

    public float min;
    public float max;
    public bool showAsSlider;

    public FloatRangeAttribute(float _min, float _max, bool _showAsSlider = true)
    {
        min = _min;
        max = _max;
        showAsSlider = _showAsSlider;
    }
}
