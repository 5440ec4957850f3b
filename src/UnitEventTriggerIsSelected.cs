/*
 * Fires the event when a unit is selected. This happens either through the global selection event,
 * which passes the entity, or through each listed entity's argument-less selected event, with
 * every call gated by AllowTrigger.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
#endregion

// A trigger that checks if a unit is selected.
public class UnitEventTriggerIsSelected : UnitEventTriggerBase
{
    public UnitEventTriggerIsSelected() { }

    public override void SetUpTrigger(List<Entity> _entities)
    {

        base.SetUpTrigger(_entities);

        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                // The captured loop entity stands in for the argument the per-entity event does
                // not provide.
                ent.Events.onSelected.AddListener(() =>
                    IsSelectedTriggerCheck(ent)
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

        GlobalEventsManager.Instance.onEntitySelected.AddListener(IsSelectedTriggerCheck);
    }

    public void IsSelectedTriggerCheck(Entity _ent)
    {
        if (uet.AllowTrigger)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
