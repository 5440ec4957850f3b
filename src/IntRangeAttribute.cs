/*
 * Inspector attribute carrying an integer min, max and a slider flag defaulting to true.
 */
using UnityEngine;

public class IntRangeAttribute : PropertyAttribute
{

    public int min;
    public int max;
    public bool showAsSlider;

    public IntRangeAttribute(int _min, int _max, bool _showAsSlider = true)
    {
        min = _min;
        max = _max;
        showAsSlider = _showAsSlider;
    }
}
