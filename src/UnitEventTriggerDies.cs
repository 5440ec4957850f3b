#region "Imports"

using AdvancedInspector;
using Game;
using Game.Abilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
#endregion

// A trigger that checks if any particular entity dies.
[Serializable]
public class UnitEventTriggerDies : UnitEventTriggerBase
{
    /// <summary>
    /// The unit type of the unit responsible for the death.
    /// </summary>
    [Inspect(7), SerializeField, Descriptor("From Unit Type")]
    UnitTypeEnum unitType = default(UnitTypeEnum);

    /// <summary>
    /// The unit action that the killed unit's last damage was taken from in order
    /// for the event to trigger.
    /// </summary>
    [Inspect(5), SerializeField, Descriptor("From Action")]
    GameObject sourceAction = default(GameObject);

    /// <summary>
    /// The unit that the killed unit's last damage was taken from in order for the event to trigger. This list can contain no entities for the event to trigger off any unit dying.
    /// </summary>
    [Inspect("SpecificSelected", 10), SerializeField, Descriptor("From Unit(s)")]
    List<Entity> attackingEnts;

    /// <summary>
    /// The label of the unit causing the last damage that the killed unit should have to trigger the event.
    /// </summary>
    [Inspect("LabelSelected", 10), SerializeField, Descriptor("From Label(s)")]
    List<string> attackingLabels;

    /// <summary>
    /// Set just before the check is passed on in Specific and Label modes, so it holds the attacker
    /// of the latest matching death. Any mode leaves the previous value in place.
    /// </summary>
    Entity attackingEntity;
    public Entity AttackingEntity
    {
        get { return attackingEntity; }
    }

    public UnitEventTriggerDies() { }

    /// <summary>
    /// Each closure captures its own entity, because onDeath passes no argument and the check still
    /// needs to know which unit died.
    /// </summary>
    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);

        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                ent.Events.onDeath.AddListener(() =>
                    DiesTriggerCheck(ent)
                );
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    /// <summary>
    /// Global form: this listens to every entity death instead of only the chosen units.
    /// </summary>
    public override void SetUpTrigger()
    {
        base.SetUpTrigger();

        GlobalEventsManager.Instance.onEntityDeath += DiesTriggerCheck;
    }
    public void DiesTriggerCheck(Entity _ent)
    {
        // While triggering is not allowed, the death is dropped and is not queued for later.
        if (uet.AllowTrigger)
        {
            switch (unitType)
            {
                case UnitTypeEnum.Specific:
                    // A death with no recorded last damage never fires in this mode.
                    if (_ent.LastDamage != null)
                    {
                        // A null or empty list accepts any attacker.
                        if (attackingEnts != null && attackingEnts.Count > 0)
                        {
                            foreach (Entity ent in attackingEnts)
                            {
                                // LastDamage records the attacker as a GameObject, so the
                                // comparison is made against the entity's GameObject. An entity
                                // listed twice passes the check once per entry.
                                if (ent != null && _ent.LastDamage.Attacker == ent.gameObject)
                                {
                                    attackingEntity = ent;
                                    SourceActionCheck(_ent);
                                }
                            }
                        }
                        else
                        {
                            SourceActionCheck(_ent);
                        }
                    }
                    break;
                case UnitTypeEnum.Any:
                    // Any mode still needs recorded last damage, because SourceActionCheck reads
                    // LastDamage.Cause.
                    if (_ent.LastDamage != null)
                    {
                        SourceActionCheck(_ent);
                    }
                    break;
                case UnitTypeEnum.Label:
                    if (_ent.LastDamage != null && _ent.LastDamage.Attacker != null)
                    {
                        Entity attacker = _ent.LastDamage.Attacker.GetComponent<Entity>();

                        // An empty label list accepts any attacker, even one without an Entity
                        // component. The list itself is read here, so it has to be non-null.
                        if (attackingLabels.Count == 0 || (attacker != null && attacker.HasAnyLabel(attackingLabels)))
                        {
                            attackingEntity = attacker;
                            SourceActionCheck(_ent);
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Callers only reach this with LastDamage non-null. A null sourceAction accepts any cause.
    /// </summary>
    void SourceActionCheck(Entity _ent)
    {
        //It should not matter what action caused the kill since there is no selected action
        if (sourceAction == null || _ent.LastDamage.Cause == sourceAction)
        {
            DefaultSetOffTrigger(_ent);
        }
    }

    /// <summary>
    /// Inspector predicate: the attacker list is shown only in Specific mode.
    /// </summary>
    bool SpecificSelected()
    {
        return unitType == UnitTypeEnum.Specific;
    }

    /// <summary>
    /// Inspector predicate: the label list is shown only in Label mode.
    /// </summary>
    bool LabelSelected()
    {
        return unitType == UnitTypeEnum.Label;
    }
}
