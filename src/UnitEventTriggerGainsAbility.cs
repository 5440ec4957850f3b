/*
 * Fires the configured event when a unit gains one chosen ability. The parameterless setup listens
 * to a global ability-gained event. The list setup listens on each listed entity's own event and
 * logs an error for a blank entry when uet is set. Both routes lead to one check that compares the
 * gained ability with the chosen one and passes the entity on.
 */
#region "Imports"
using AdvancedInspector;
using Game.Abilities;
using System;
using System.Collections.Generic;

using UnityEngine;
#endregion

// A trigger that checks if a unit gains an Ability
[Serializable]
public class UnitEventTriggerGainsAbility : UnitEventTriggerBase
{
    /// <summary>
    /// The ability that the unit would gain in order for the event to trigger.
    /// </summary>
    [Inspect(-100), SerializeField, Descriptor("Ability Gained")]
    Ability ab = default(Ability);

    public UnitEventTriggerGainsAbility() { }

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();

        // The listener keeps only the first ability and the entity; the middle ability argument is
        // ignored.
        GlobalEventsManager.Instance.onAbilityGained.AddListener(
                (Ability x, Ability y, Entity z) => { GainedAbilityCheck(x, z); }
            );
    }

    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);

        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                ent.Events.onAbilityGained.AddListener(
                        (Ability x, Ability y, Entity z) => { GainedAbilityCheck(x, z); }
                    );
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    void GainedAbilityCheck(Ability _newAbPrefab, Entity _ent)
    {
        if (uet.AllowTrigger && _newAbPrefab == ab)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
