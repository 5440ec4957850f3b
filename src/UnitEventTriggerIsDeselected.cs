/*
 * Fires the event when a unit is deselected. This happens either through the global deselection
 * event, which supplies the entity, or through each listed entity's own argument-less deselected
 * event.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
#endregion


// A trigger that checks if a unit is deselected.
public class UnitEventTriggerIsDeselected : UnitEventTriggerBase
{

    public UnitEventTriggerIsDeselected() { }

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();

        GlobalEventsManager.Instance.onEntityDeselected.AddListener(DeselectionCheck);
    }
    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);

        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                // The lambda captures the loop entity because the per-entity event passes nothing,
                // and the check still needs the unit.
                ent.Events.onDeselected.AddListener(() =>
                    DeselectionCheck(ent)
                );
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }
    void DeselectionCheck(Entity _ent)
    {

        if (uet.AllowTrigger)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
