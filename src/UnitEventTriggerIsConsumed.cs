/*
 * Fires the event when a unit is consumed. This happens either through the global consumed
 * delegate, which supplies the entity, or through each listed entity's argument-less consumed
 * event.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
#endregion


// A trigger that checks if a unit is Consumed.
public class UnitEventTriggerIsConsumed : UnitEventTriggerBase
{
    public UnitEventTriggerIsConsumed() { }

    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);

        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                // The event carries no argument, so the lambda captures the loop entity to tell
                // the check which unit was consumed.
                ent.Events.onConsumed.AddListener(() =>
                    IsConsumedCheck(ent)
                );
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();

        // Subscribed with += because the global hook is a delegate rather than a listener event.
        GlobalEventsManager.Instance.onEntityConsumed += IsConsumedCheck;
    }
    void IsConsumedCheck(Entity _ent)
    {

        if (uet.AllowTrigger)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
