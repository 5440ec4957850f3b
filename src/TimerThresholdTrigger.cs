/*
 * Serializable data for one CountdownTimer threshold: its second mark, a fired-once flag marked
 * GameSave, and the event it raises.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
[GameSave]
public class TimerThresholdTrigger
{
    [GameSave]
    public int triggerSeconds;

    [GameSave]
    [HideInInspector]
    public bool hasTriggered = false;

    public UnityEvent onThresholdTrigger = new UnityEvent();
}
