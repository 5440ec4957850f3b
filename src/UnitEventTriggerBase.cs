/*
 * Shared base for the unit event handlers. Init stores the owning UnitEventTrigger. Subclasses
 * override the empty SetUpTrigger overloads to subscribe to game events. DefaultSetOffTrigger
 * applies the alive check and the owner's target-type filter before firing the owner.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UnitEventTriggerBase
{
    protected UnitEventTrigger uet;
    /// <summary>
    /// The last entity to pass the alive check. It is recorded even when the target filter then
    /// rejects it.
    /// </summary>
    private Entity triggeringEntity;

    public virtual void Init(UnitEventTrigger _uet)
    {
        uet = _uet;
    }

    // These are for use by the other unit events, calling the specific functions for linking the game events
    public virtual void SetUpTrigger(List<Entity> _entities)
    {

    }
    public virtual void SetUpTrigger()
    {

    }

    // Default. This is called by some classes if no other parameters are checked.
    protected void DefaultSetOffTrigger(Entity _ent)
    {
        // Does nothing for an entity that tests false, such as null.
        if (_ent)
        {
            // Can't trigger it dead...
            if (uet.AliveOnly && !_ent.IsAlive)
            {
                return;
            }

            triggeringEntity = _ent;

            switch (uet.UnitType)
            {
                case UnitTypeEnum.Label:
                    if (uet.TargetLabels.Count == 0 || _ent.HasAnyLabel(uet.TargetLabels))
                    {
                        uet.SetOffTrigger();
                    }
                    break;
                // Fires without checking the entities list, because Specific handlers subscribe
                // only to the listed entities' own events.
                case UnitTypeEnum.Specific:

                    uet.SetOffTrigger();
                    break;
                // AnyEnemy accepts any faction other than Alien; AnyFriendly below accepts only
                // Alien.
                case UnitTypeEnum.AnyEnemy:
                    if (_ent.Faction != Faction.Alien)
                    {
                        uet.SetOffTrigger();
                    }
                    break;
                case UnitTypeEnum.AnyFriendly:
                    if (_ent.Faction == Faction.Alien)
                    {
                        uet.SetOffTrigger();
                    }
                    break;
                case UnitTypeEnum.Any:
                    uet.SetOffTrigger();
                    break;
                // Any other unit type never fires.
                default:
                    break;
            }
        }
    }

    public Entity TriggeringEntity { get { return triggeringEntity; } }
}
