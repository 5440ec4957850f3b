/*
 * Fires the trigger when a stat of the chosen entities, or the global biomass value, meets a
 * comparison against a target or falls inside a range. PrepareTriggerEvent subscribes TriggerCheck
 * to the matching change event, both from OnPostLoad and from OnEnable, and OnDisable removes
 * those subscriptions. Outside initialisation, OnEnable also checks each entity's current value at
 * once, so a condition that already holds fires without waiting for a change. Unit stats are
 * handled only for the Specific unit type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;
using Game;

[AddComponentMenu("Triggers/Stat Trigger")]
public class StatTrigger : Trigger
{

    [Inspect("NotBiomassSelected"), SerializeField,
        Descriptor("Unit Type"), Help(HelpType.Warning,"Only 'Specific' Unit Type is currently supported.")]
    UnitTypeEnum unitType;
    [Inspect("DisplayEntities"), SerializeField,
        Descriptor("Trigger Unit(s)")]
    List<Entity> entities;

    public enum ValueType
    {
        AP,
        Health,
        Armour,
        AttackAction,
        Biomass
    }
    [Inspect, SerializeField,
        Descriptor("Stat Type")]
    ValueType valueType;

    public enum Operator
    {
        GreaterThan,
        GreaterOrEqual,
        LessThan,
        LessOrEqual,
        Equal,
        Between
    }
    [Inspect, SerializeField,
        Descriptor("Check Type")]
    Operator operation;

    [Inspect("NotBetweenSelected"), SerializeField,
        Descriptor("Value")]
    int targetValue;
    /// <summary>
    /// Lower and upper form an inclusive range used only by Between. They are compared as given, so
    /// lower above upper never matches.
    /// </summary>
    [Inspect("BetweenSelected"), SerializeField,
        Descriptor("Lower")]
    int lower;
    [Inspect("BetweenSelected"), SerializeField,
        Descriptor("Upper")]
    int upper = 1;

    public override void OnPostLoad()
    {
        base.OnPostLoad();
        PrepareTriggerEvent();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // During initialisation neither the immediate check nor the subscription happens here;
        // OnPostLoad subscribes separately.
        if (InitialisationManager.Initialising)
        {
            return;
        }

        // The last branch of the chain below reads AP for every value type not named before it.
        if (unitType == UnitTypeEnum.Specific)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                var entity = entities[i];

                // The current value of the selected stat is checked here, with old
                // and new both set to it.
                var data = valueType == ValueType.Health ? entity.Health.Current.Value
                    : valueType == ValueType.Armour ? entity.Armour.Current.Value
                    : valueType == ValueType.AttackAction ? entity.AttackActions.Current.Value
                    : entity.AP.Current.Value;
                TriggerCheck(data, data);
            }
        }

        PrepareTriggerEvent();
    }

    void PrepareTriggerEvent()
    {
        // Biomass is subscribed whatever the unit type; unit stats only when the unit type is
        // Specific and the entity list is not null.
        if (valueType == ValueType.Biomass || (entities != null && unitType == UnitTypeEnum.Specific))
        {
            // Each case adds TriggerCheck to one stat's change event on every listed entity, and
            // OnDisable mirrors these cases one for one.
            switch (valueType)
            {
                case ValueType.AP:
                    for (int i = 0; i < entities.Count; i++)
                    {
                        var entity = entities[i];

                        entity.AP.Current.onValueChanged += TriggerCheck;
                    }
                    break;
                case ValueType.Armour:
                    for (int i = 0; i < entities.Count; i++)
                    {
                        var entity = entities[i];

                        entity.Armour.Current.onValueChanged += TriggerCheck;
                    }
                    break;
                case ValueType.AttackAction:
                    for (int i = 0; i < entities.Count; i++)
                    {
                        var entity = entities[i];

                        entity.AttackActions.Current.onValueChanged += TriggerCheck;
                    }
                    break;
                case ValueType.Health:
                    for (int i = 0; i < entities.Count; i++)
                    {
                        var entity = entities[i];

                        entity.Health.Current.onValueChanged += TriggerCheck;
                    }
                    break;
                case ValueType.Biomass:
                    // Biomass goes through the manager's onBiomassChange with AddListener, so
                    // OnDisable removes it with RemoveListener rather than with -=.
                    BiomassManager.Instance.onBiomassChange.AddListener(TriggerCheck);
                    break;
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Uses the same condition as PrepareTriggerEvent, so each path that subscribes has a
        // matching removal.
        if (valueType == ValueType.Biomass || (entities != null && unitType == UnitTypeEnum.Specific))
        {
            switch (valueType)
            {
                case ValueType.AP:
                    for (int i = 0; i < entities.Count; i++)
                    {
                        var entity = entities[i];

                        entity.AP.Current.onValueChanged -= TriggerCheck;
                    }
                    break;
                case ValueType.Armour:
                    for (int i = 0; i < entities.Count; i++)
                    {
                        var entity = entities[i];

                        entity.Armour.Current.onValueChanged -= TriggerCheck;
                    }
                    break;
                case ValueType.AttackAction:
                    for (int i = 0; i < entities.Count; i++)
                    {
                        var entity = entities[i];

                        entity.AttackActions.Current.onValueChanged -= TriggerCheck;
                    }
                    break;
                case ValueType.Health:
                    for (int i = 0; i < entities.Count; i++)
                    {
                        var entity = entities[i];

                        entity.Health.Current.onValueChanged -= TriggerCheck;
                    }
                    break;
                case ValueType.Biomass:
                    BiomassManager.Instance.onBiomassChange.RemoveListener(TriggerCheck);
                    break;
            }
        }
    }

    /// <summary>
    /// Only the new value is compared. Once triggered, it keeps firing on matching changes only
    /// when repeatingTrigger is set. For example, Between with lower 2 and upper 5 fires for 2 and
    /// 5 as well as 3 and 4, but not for 6.
    /// </summary>
    void TriggerCheck(int _old, int _new)
    {
        if (!Triggered || repeatingTrigger)
        {
            // A change that arrives while this object is inactive in the hierarchy is ignored, not
            // queued.
            if (gameObject.activeInHierarchy)
            {
                switch (operation)
                {
                    case Operator.Equal:
                        if (_new == targetValue)
                        {
                            SetOffTrigger();
                        }
                        break;
                    case Operator.GreaterOrEqual:
                        if (_new >= targetValue)
                        {
                            SetOffTrigger();
                        }
                        break;
                    case Operator.GreaterThan:
                        if (_new > targetValue)
                        {
                            SetOffTrigger();
                        }
                        break;
                    case Operator.LessOrEqual:
                        if (_new <= targetValue)
                        {
                            SetOffTrigger();
                        }
                        break;
                    case Operator.LessThan:
                        if (_new < targetValue)
                        {
                            SetOffTrigger();
                        }
                        break;
                    case Operator.Between:
                        if (_new <= upper && _new >= lower)
                        {
                            SetOffTrigger();
                        }
                        break;
                }

            }
        }
    }

    /// <summary>
    /// These predicates are named by the Inspect attributes above. DisplayEntities shows the entity
    /// list only for the Specific unit type on a non-biomass stat.
    /// </summary>
    bool BetweenSelected()
    {
        return operation == Operator.Between;
    }
    bool NotBetweenSelected()
    {
        return operation != Operator.Between;
    }

    bool DisplayEntities()
    {
        return NotBiomassSelected() &&  unitType == UnitTypeEnum.Specific;
    }
    bool NotBiomassSelected()
    {
        return valueType != ValueType.Biomass;
    }
}
