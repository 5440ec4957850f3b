#region "Imports"
using AdvancedInspector;
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
#endregion


// A trigger that checks if a unit sees a target.
[Serializable]
public class UnitEventTriggerSees : UnitEventTriggerBase
{
    /// <summary>
    /// The type of unit that the unit must see in order for the event to trigger.
    /// </summary>
    [Inspect(2), SerializeField, Descriptor("Trigger Unit Type")]
    UnitTypeEnum canSeeType = default(UnitTypeEnum);

    /// <summary>
    /// The entity that must be seen by a thing in order to trigger the event
    /// </summary>
    [Inspect("SpecificSelected", 5), SerializeField, Descriptor("Trigger Unit(s)")]
    List<Entity> canSeeEnts;

    /// <summary>
    /// The label that the seen entity must have to trigger the event.
    /// </summary>
    [Inspect("LabelsSelected", 5), SerializeField, Descriptor("Trigger Label(s)")]
    List<string> canSeeLabels;

    /// <summary>
    /// Whether the seen entity must be alive for the event to trigger.
    /// </summary>
    [Inspect(10), SerializeField, Descriptor("Trigger(s) Must Be Alive", "The triggering unit(s) must be alive for this to trigger.")]
    bool aliveTriggerOnly = true;

    public UnitEventTriggerSees() { }

    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                // The closure pairs the watching unit with the entity that entered its vision.
                ent.Events.onEnterVision.AddListener((Entity x) =>
                {
                    SeesTriggerCheck(ent, x);
                }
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
        GlobalEventsManager.Instance.onEnterVision.AddListener(SeesTriggerCheck);
    }

    /// <summary>
    /// _ent is the viewer and is the unit passed on. _spottedEnt is only used for filtering.
    /// </summary>
    public void SeesTriggerCheck(Entity _ent, Entity _spottedEnt)
    {
        if (uet.AllowTrigger)
        {

            // This runs before the type filter, so a dead target is ignored in every mode while
            // aliveTriggerOnly is set.
            if (aliveTriggerOnly && !_spottedEnt.IsAlive)
            {
                return;
            }

            switch (canSeeType)
            {
                case UnitTypeEnum.Specific:
                    // canSeeEnts has to be non-null here. An empty list never matches.
                    if (canSeeEnts.Contains(_spottedEnt))
                    {
                        DefaultSetOffTrigger(_ent);
                    }
                    break;
                case UnitTypeEnum.Label:
                    // The label list is passed straight through to HasAnyLabel.
                    if (_spottedEnt.HasAnyLabel(canSeeLabels))
                    {
                        DefaultSetOffTrigger(_ent);
                    }
                    break;
                case UnitTypeEnum.AnyEnemy:
                    if (_ent.IsMyEnemy(_spottedEnt, true))
                    {
                        DefaultSetOffTrigger(_ent);
                    }
                    break;
                case UnitTypeEnum.AnyFriendly:
                    // Anything the viewer does not count as an enemy passes here.
                    if (!_ent.IsMyEnemy(_spottedEnt, true))
                    {
                        DefaultSetOffTrigger(_ent);
                    }
                    break;
                case UnitTypeEnum.Any:
                    DefaultSetOffTrigger(_ent);
                    break;
            }
        }
    }

    /// <summary>
    /// Inspector predicates: each list is shown only in its matching mode.
    /// </summary>
    bool LabelsSelected()
    {
        return canSeeType == UnitTypeEnum.Label;
    }
    bool SpecificSelected()
    {
        return canSeeType == UnitTypeEnum.Specific;
    }
}
