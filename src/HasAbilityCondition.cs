/*
 * Condition that passes when some unit has the chosen ability. It can first test the entity behind
 * a UnitEventTrigger. It then tests either a hand-picked list of entities or every entity in
 * LifeformManager that carries any of the given labels. The small bool methods are named in the
 * Inspect attributes, which use them to decide which fields the inspector shows for the chosen
 * mode.
 */
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;
using Game;
using Game.Abilities;

public class HasAbilityCondition : Condition
{    
    [Inspect(-110), SerializeField]
    private bool useUnitEventTrigger = false;

    [Inspect("UseTriggerEntity", -110), SerializeField]
    private UnitEventTrigger unitEventTrigger;

    [Inspect("NotTriggerEntity", -100), DescriptorAttribute("Target Unit Type"), SerializeField]
    private UnitTypeEnum unitType;
    
    [Inspect("SpecificSelected", -80), DescriptorAttribute("Unit(s)"), SerializeField]
    private List<Entity> testEnts;

    [Inspect("LabelSelected", -80), DescriptorAttribute("Label(s)"), SerializeField]
    private List<string> labels;

    [Inspect(-70), DescriptorAttribute("Ability"), SerializeField]
    private Ability ab;
    
    protected override bool IsValidCondition
    {
        get 
        {
            if(useUnitEventTrigger)
            {
                // With trigger mode on but no trigger assigned, the condition fails without
                // checking the unit-type lists.
                if(!unitEventTrigger)
                {
                    return false;
                }

                // If the trigger entity lacks the ability, evaluation carries on to the unit-type
                // check below instead of failing here.
                if (unitEventTrigger.UnitTriggerEvent.TriggeringEntity.Abilities.HasAbility(ab))
                {
                    return base.IsValidCondition;
                }
            }

            // A unit type other than Specific or Label matches neither case and ends in false, and
            // so does an empty list.
            switch (unitType)
            {
                case UnitTypeEnum.Specific:
                    foreach (var ent in testEnts)
                    {
                        if (ent.Abilities.HasAbility(ab))
                        {
                            return base.IsValidCondition;
                        }
                    }
                    break;
                case UnitTypeEnum.Label:
                    foreach (var ent in LifeformManager.Instance.allEntities)
                    {
                        if (ent.HasAnyLabel(labels) && ent.Abilities.HasAbility(ab))
                        {
                            return base.IsValidCondition;
                        }
                    }
                    break;
            }

            return false;
        }
    }

    bool SpecificSelected()
    {
        return unitType == UnitTypeEnum.Specific && !UseTriggerEntity();
    }

    bool LabelSelected()
    {
        return unitType == UnitTypeEnum.Label && !UseTriggerEntity();
    }

    bool UseTriggerEntity()
    {
        return useUnitEventTrigger;
    }

    bool NotTriggerEntity()
    {
        return !useUnitEventTrigger;
    }
}
