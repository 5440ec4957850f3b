/*
 * Handles the ChangesAlertState event. It fires only on the exact transition from fromState to
 * toState, whether the change comes from the global event or from a Specific entity's own event.
 */
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;
using static Game.Unit;
using UnityEngine.Events;

[System.Serializable]
public class UnitEventTriggerChangesAlertState : UnitEventTriggerBase
{
    [Inspect(10)] [DescriptorAttribute("From State", "")] [SerializeField] private AlertState fromState;
    [Inspect(10)] [DescriptorAttribute("To State", "")] [SerializeField] private AlertState toState;

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();
        GlobalEventsManager.Instance.onAlertStateChange.AddListener(ChangeAlertCheck);
    }
    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
        foreach (Entity entity in _entities)
        {
            if (entity != null)
            {
                // The entity's own event does not supply the entity, so the lambda adds it. Each
                // loop pass captures its own entity.
                entity.Events.onAlertStateChange.AddListener((x, y) => ChangeAlertCheck(entity, x, y));
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }
    private void ChangeAlertCheck(Entity _ent, AlertState oldState, AlertState newState)
    {
        // Both states must match. A change out of fromState into any other state, or into toState
        // from any other state, does nothing.
        if (uet.AllowTrigger && oldState == fromState && newState == toState)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
