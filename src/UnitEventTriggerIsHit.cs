#region "Imports"
using AdvancedInspector;
using Game;
using Game.Abilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;

#endregion

// A trigger that checks if a unit is hit.
[Serializable]
public class UnitEventTriggerIsHit : UnitEventTriggerBase
{
    /// <summary>
    /// The type of unit that must be responsible for the hit in order for the event to trigger.
    /// </summary>
    [Inspect(7), SerializeField, Descriptor("From Unit Type")]
    UnitTypeEnum fromUnitType = default(UnitTypeEnum);

    /// <summary>
    /// The action that the hit must have been from in order for the event to trigger.
    /// </summary>
    [Inspect(5), SerializeField, Descriptor("From Action")]
    GameObject sourceAction = default(GameObject);

    /// <summary>
    /// The entities that must have been responsible for the hit in order for the event to trigger. This can be an empty list in which case the event will trigger off any unit hitting.
    /// </summary>
    [Inspect("SpecificSelected", 10), SerializeField, Descriptor("From Unit(s)")]
    List<Entity> attackingEnts;

    /// <summary>
    /// The label that an entity responsible for a hit must have in order for the event to trigger. This can be empty in which case the event will trigger off any unit hitting.
    /// </summary>
    [Inspect("LabelSelected", 10), SerializeField, Descriptor("From Label(s)")]
    List<string> attackingLabels;

    public UnitEventTriggerIsHit() { }

    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                // The attacker is passed as null. The check reads the attacker from LastDamage and
                // never uses this parameter.
                ent.Events.onBeenHit.AddListener(() =>
                    IsHitCheck(null, ent)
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

        GlobalEventsManager.Instance.onEntityAttacked.AddListener(IsHitCheck);
    }

    /// <summary>
    /// The filters below go by the defender's LastDamage, not the _attacker argument. A hit with no
    /// recorded last damage never fires.
    /// </summary>
    void IsHitCheck(Entity _attacker, Entity _defender)
    {
        if (uet.AllowTrigger)
        {
            switch (fromUnitType)
            {
                case UnitTypeEnum.Any:
                    if (_defender.LastDamage != null)
                    {
                        SourceActionCheck(_defender);
                    }
                    break;
                case UnitTypeEnum.Label:
                    if (_defender.LastDamage != null && _defender.LastDamage.Attacker != null)
                    {
                        Entity attacker = _defender.LastDamage.Attacker.GetComponent<Entity>();

                        // An empty label list accepts any attacker. The list itself has to be
                        // non-null.
                        if (attackingLabels.Count == 0 || (attacker != null && attacker.HasAnyLabel(attackingLabels)))
                        {
                            SourceActionCheck(_defender);
                        }
                    }
                    break;
                case UnitTypeEnum.Specific:
                    if (_defender.LastDamage != null)
                    {
                        // A null or empty list accepts any attacker. An entity listed twice passes
                        // once per entry.
                        if (attackingEnts != null && attackingEnts.Count > 0)
                        {
                            foreach (Entity ent in attackingEnts)
                            {
                                if (ent != null && _defender.LastDamage.Attacker == ent.gameObject)
                                {
                                    SourceActionCheck(_defender);
                                }
                            }
                        }
                        else
                        {
                            SourceActionCheck(_defender);
                        }
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// Callers reach this only with LastDamage non-null. A null sourceAction accepts any cause.
    /// </summary>
    void SourceActionCheck(Entity _ent)
    {
        //It should not matter what action caused the hit since there is no selected action
        if (sourceAction == null || _ent.LastDamage.Cause == sourceAction)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
    /// <summary>
    /// Inspector predicates: each list is shown only in its matching mode.
    /// </summary>
    bool SpecificSelected()
    {
        return fromUnitType == UnitTypeEnum.Specific;
    }

    bool LabelSelected()
    {
        return fromUnitType == UnitTypeEnum.Label;
    }
}
