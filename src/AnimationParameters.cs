/*
 * Serializable bundle of animator inputs (a float, an int, a bool, an animation name and a trigger
 * name), with default names preset for editing in the inspector.
 */
using System;
using UnityEngine;
using AdvancedInspector;

[Serializable]
[AdvancedInspector]
public class AnimationParameters
{
    [SerializeField]
    public float floatParam;
    [SerializeField]
    public int intParam;
    [SerializeField]
    public bool boolParam;
    [SerializeField]
    public string animationName = "AnimName";
    [SerializeField]
    public string triggerName = "Trigger";
}
