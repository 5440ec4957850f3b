/*
 * Inspector attribute carrying separate integer x and y bounds, stored exactly as passed.
 */
using UnityEngine;


public class IV2RangeAttribute : PropertyAttribute
{
    public int xmin, xmax, ymin, ymax;

    public IV2RangeAttribute(int _xmin, int _xmax, int _ymin, int _ymax)
    {
        xmin = _xmin;
        xmax = _xmax;
        ymin = _ymin;
        ymax = _ymax;
    }
}
