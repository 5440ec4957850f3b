#region "Imports"
using AdvancedInspector;
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.AI;
#endregion

// A trigger that checks if a unit exits a hiding spot
[Serializable]
public class UnitEventTriggerExitHiding : UnitEventTriggerBase
{
    /// <summary>
    /// The hiding spot that the unit would have to exit. This can be left blank for the event to trigger off any hiding spot.
    /// </summary>
    [Inspect(10), SerializeField, Descriptor("Hiding Spot")]
    HidingSpot hs = default(HidingSpot);

    public UnitEventTriggerExitHiding() { }
    public override void SetUpTrigger()
    {
        base.SetUpTrigger();
        GlobalEventsManager.Instance.onHidingSpotExit.AddListener(ExitHidingSpotCheck);
    }
    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                ent.Events.onExitHidingSpot.AddListener(ExitHidingSpotCheck);
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    /// <summary>
    /// The unit passed on is the spot's occupier as read when the exit event arrives.
    /// </summary>
    void ExitHidingSpotCheck(HidingSpot _hs)
    {
        if (uet.AllowTrigger)
        {

            // A blank spot matches any hiding spot. Otherwise only that same spot passes.
            if (hs == null || hs == _hs)
            {
                DefaultSetOffTrigger(_hs.Occupier);
            }
        }
    }
}
