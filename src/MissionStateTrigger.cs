/*
 * Fires the trigger in the first post-load pass when the mission's completion state equals
 * completed; for example, completed false fires for a mission not yet completed.
 */
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;

[AddComponentMenu("Triggers/Mission State Trigger")]
public class MissionStateTrigger : Trigger
{
    [Inspect, SerializeField,Tooltip("The mission to be checked.")]
    Mission mission;
    [Inspect, SerializeField,Tooltip("The required state of the mission to trigger.")]
    bool completed;

    public override void OnPostLoadFirst()
    {
        base.OnPostLoad();
        if (mission.Completed == completed)
        {
            SetOffTrigger();
        }
    }
}
