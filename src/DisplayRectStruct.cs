using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity saves these fields on components. Being a struct, each copy is
/// independent.
/// </summary>
[Serializable]
/// <summary>
/// Simple class that stores a RectTransform and the amount of time and the speed in which it should be displayed for.
/// Used to show UI elements like the health bar or detection meter
/// </summary>
public struct DisplayRectStruct
{
    public RectTransform rect;
    public int displaySpeed;
    public int displayTime;
}
