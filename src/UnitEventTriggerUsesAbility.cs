/*
 * Sets off a unit event trigger when an entity uses one of the listed abilities, listening either
 * to the global ability-activation event or to the events of the given entities.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UnitEventTriggerUsesAbility : UnitEventTriggerBase
{
    [AdvancedInspector.Inspect(-100)]
    [AdvancedInspector.Descriptor("Triggering Abilities", "If the target unit(s) use any of these abilities.")]
    [SerializeField]
    private List<Game.Abilities.Ability> abilities = null;

    public UnitEventTriggerUsesAbility()
    {
    }

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();
        GlobalEventsManager.Instance.onAbilityActivate.AddListener((p, i, user) => { AbilityUseCheck(p, i, user); });
    }

    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
        foreach (var e in _entities)
        {
            if (e != null)
            {
                e.Events.onAbilityActivate.AddListener((p, i, user) => { AbilityUseCheck(p, i, user); });
            }
            else
            {
                // Null entries are logged with the owning object's name and skipped.
                if (uet != null)
                    Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    private void AbilityUseCheck(Game.Abilities.Ability _prefab, Game.Abilities.Ability _instance, Entity _user)
    {
        // Matches the event's first argument, the _prefab ability, against the list rather than
        // the instance, and only while uet allows triggering.
        if (uet.AllowTrigger)
        {
            if (abilities.Contains(_prefab))
                DefaultSetOffTrigger(_user);
        }
    }


}
