/*
 * Fires the event when a unit's health drops. The global path uses the health-changed event. The
 * list path subscribes to each entity's current-health change and passes that entity along, so
 * both reach the same old-versus-new comparison.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using UnityEngine;

using System.Collections.Generic;
#endregion

// A trigger that checks if a unit loses health.
public class UnitEventTriggerLosesHealth : UnitEventTriggerBase
{

    public UnitEventTriggerLosesHealth() { }

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();

        GlobalEventsManager.Instance.onHealthChanged.AddListener(OnHealthLossCheck);
    }
    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                ent.Health.Current.onValueChanged += (int x, int y) =>
                {
                    OnHealthLossCheck(x, y, ent);
                };
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    void OnHealthLossCheck(int _old, int _new, Entity _ent)
    {
        if (uet.AllowTrigger)
        {
            // Only a strict drop counts: 8 to 5 fires, while 5 to 5 or 5 to 8 does not.
            if (_old > _new)
            {
                DefaultSetOffTrigger(_ent);
            }
        }
    }
}
