#region "Imports"
using AdvancedInspector;
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

// A trigger that checks if a unit enters a certain hiding spot
[Serializable]
public class UnitEventTriggerEnterHiding : UnitEventTriggerBase
{
    /// <summary>
    /// The hiding spot that the unit would have to enter. This can be left blank for the event to trigger off any hiding spot.
    /// </summary>
    [Inspect(10), SerializeField, Descriptor("Hiding Spot")]
    HidingSpot hs = default(HidingSpot);

    public UnitEventTriggerEnterHiding() { }

    public override void SetUpTrigger(List<Entity> _entities)
    {

        base.SetUpTrigger(_entities);
        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                ent.Events.onEnterHidingSpot.AddListener(OnEnterHidingCheck);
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

        GlobalEventsManager.Instance.onHidingSpotEnter.AddListener(OnEnterHidingCheck);
    }

    /// <summary>
    /// The unit passed on is the spot's occupier as read when the event arrives.
    /// </summary>
    public void OnEnterHidingCheck(HidingSpot _hs)
    {
        if (uet.AllowTrigger)
        {

            // A blank spot matches any hiding spot. Otherwise the match is by reference.
            if (hs == null || hs == _hs)
            {
                DefaultSetOffTrigger(_hs.Occupier);
            }
        }
    }
}
