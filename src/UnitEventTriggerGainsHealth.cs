/*
 * Fires the event when a unit's health rises. Globally it listens to the health-changed event. For
 * a list, it subscribes to each entity's current-health change and tags the call with that entity,
 * so both paths reach one check comparing old and new values.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using UnityEngine;

using System.Collections.Generic;
#endregion

public class UnitEventTriggerGainsHealth : UnitEventTriggerBase
{
    public UnitEventTriggerGainsHealth() { }

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();
        GlobalEventsManager.Instance.onHealthChanged.AddListener(OnHealthGainCheck);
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
                    OnHealthGainCheck(x, y, ent);
                };
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    void OnHealthGainCheck(int _old, int _new, Entity _ent)
    {
        if (uet.AllowTrigger)
        {
            // Only a strict rise counts: 5 to 8 fires, while 8 to 8 or 8 to 5 does not.
            if (_old < _new)
            {
                DefaultSetOffTrigger(_ent);
            }
        }
    }
}
