/*
 * Polls named input axes every frame and fires when any axis value satisfies the chosen comparison
 * against logicValue. Update checks the trigger and pause state first. It then walks the axes list
 * and stops at the first match.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector(false, false)]
public class AxisTrigger : Trigger
{
    public enum Logic
    {
        Equals,
        NotEquals,
        LessThan,
        GreaterThan
    }

    [Inspect]
    [SerializeField]
    private List<string> axes = new List<string>(new string[] { "Mouse ScrollWheel" });
    [Inspect]
    [SerializeField]
    private Logic logic = Logic.NotEquals;
    [Inspect]
    [SerializeField]
    private float logicValue;
    [Inspect]
    [SerializeField]
    private bool allowTriggerDuringPause;

    /// <summary>
    /// Recheck logic logic from Update(). Allows for tweakable key bindings.
    /// </summary>
    protected void Update()
    {
        if(!Triggered || repeatingTrigger)
        if (allowTriggerDuringPause || !TimeManager.Instance || !TimeManager.Instance.paused)
        {
            foreach (string ax in axes)
            {
                if (IsValueValid(Input.GetAxis(ax)))
                {
                    SetOffTrigger();
                    // Stopping after one match means each frame fires at most once.
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Returns if valid based on logic logic
    /// </summary>
    /// <returns></returns>
    private bool IsValueValid(float _valid)
    {
        switch (logic)
        {
            // Equality uses Mathf.Approximately, so axis values within float tolerance of
            // logicValue count as equal.
            case Logic.Equals: if (Mathf.Approximately(_valid, logicValue)) return true; break;
            case Logic.NotEquals: if(!Mathf.Approximately(_valid, logicValue)) return true; break;
            case Logic.LessThan: if (_valid < logicValue) return true; break;
            case Logic.GreaterThan: if (_valid > logicValue) return true; break;
        }

        return false;
    }
}
