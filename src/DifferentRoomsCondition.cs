/*
 * Condition that passes when two entities are in different rooms: the entity that fired the first
 * trigger's unit event, and the attacker recorded by the second trigger's dies event.
 */
using UnityEngine;
using AdvancedInspector;

public class DifferentRoomsCondition : Condition
{
    [Inspect(-140), SerializeField]
    private UnitEventTrigger firstEntityEventTrigger;

    [Inspect(-110), SerializeField]
    private UnitEventTrigger secondEntityEventTrigger;

    protected override bool IsValidCondition
    {
        get 
        {
            return firstEntityEventTrigger.UnitTriggerEvent.TriggeringEntity.CurrentRoom != secondEntityEventTrigger.DiesTrigger.AttackingEntity.CurrentRoom
            && base.IsValidCondition;
        }
    }
}
