/*
 * Pairs a serialized event name with an inspector-configured UnityEvent, and FireEvent runs
 * whatever listeners were set up for it.
 */
using UnityEngine;
using Solnelix;
using Game;
using System;
using UnityEngine.Events;
using Game.Abilities;

[Serializable]
public class EntityAnimationEvent
{
    public string EventName { get { return eventName; } }

    [SerializeField]
    private string eventName = default(string);

    [SerializeField]
    private UnityEvent onAnimationEvent = new UnityEvent();

    public void FireEvent()
    {
        onAnimationEvent.Invoke();
    }
}
