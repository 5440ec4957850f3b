/*
 * Fires the event when a unit is exiled. This happens either through the global exile delegate or
 * through each listed entity's own exile event, and both paths end in the same gated check.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
#endregion

// A trigger that checks if a unit is exiled.
public class UnitEventTriggerIsExiled : UnitEventTriggerBase
{
    public UnitEventTriggerIsExiled() { }

    public override void SetUpTrigger(List<Entity> _entities)
    {

        base.SetUpTrigger(_entities);
        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {

                // The exile event passes no argument, so the captured loop entity is what reaches
                // the check.
                ent.Events.onExile.AddListener(() =>
                    ExileTriggerCheck(ent)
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

        // The global hook is a delegate that already supplies the exiled entity.
        GlobalEventsManager.Instance.onEntityExiled += ExileTriggerCheck;
    }

    public void ExileTriggerCheck(Entity _ent)
    {
        if (uet.AllowTrigger)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
