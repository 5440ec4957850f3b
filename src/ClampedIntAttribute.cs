/*
 * Inspector attribute for int fields, holding showMin and showMax flags that are both true unless
 * the constructor is passed false.
 */
using UnityEngine;

public class ClampedIntAttribute : PropertyAttribute {
    public bool showMin = true;
    public bool showMax = true;

    public ClampedIntAttribute(bool _showMin = true, bool _showMax = true) {
        showMin = _showMin;
        showMax = _showMax;
    }
}
