/*
 * Fires the event when a unit spawns. This happens either through the global spawn delegate, which
 * supplies the entity, or through each listed entity's own argument-less spawn event.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
#endregion

// A trigger that checks if a unit is spawned.
public class UnitEventTriggerSpawns : UnitEventTriggerBase
{
    public UnitEventTriggerSpawns() { }

    public override void SetUpTrigger(List<Entity> _entities)
    {

        base.SetUpTrigger(_entities);

        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                // The loop entity is captured because the spawn event carries no argument for the
                // check.
                ent.Events.onSpawn.AddListener(() =>
                    SpawnsCheck(ent)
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

        GlobalEventsManager.Instance.onEntitySpawned += SpawnsCheck;
    }

    public void SpawnsCheck(Entity _ent)
    {
        if (uet.AllowTrigger)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
