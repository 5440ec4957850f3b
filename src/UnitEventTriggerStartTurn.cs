/*
 * Fires the event at the start of a listed unit's turn. Only the list setup subscribes anything,
 * so the parameterless setup leaves the trigger inactive.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using System.Collections.Generic;
using UnityEngine;
#endregion

// A trigger that checks at the start of a unit's turn
public class UnitEventTriggerStartTurn : UnitEventTriggerBase
{
    public UnitEventTriggerStartTurn() { }

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();
        // Nothing is subscribed on this path, only the message is logged.
        Debug.Log("START TURN TRIGGER DOES NOT SUPPORT LABELS AT THIS POINT.");
    }

    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                ent.Events.onTurnStart.AddListener(() => StartTurnCheck(ent));

            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    void StartTurnCheck(Entity _ent)
    {
        if (uet.AllowTrigger)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
