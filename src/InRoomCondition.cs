/*
 * Condition that passes when at least one target entity stands in any of the listed rooms. Targets
 * are either the hand-picked entities or every entity in LifeformManager that carries any of the
 * given labels. SpecificSelected and LabelSelected decide which of those fields the inspector
 * shows.
 */
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;

public class InRoomCondition : Condition
{
    [Inspect(-100), DescriptorAttribute("Target Unit Type"), SerializeField]
    private UnitTypeEnum unitType;

    [Inspect("SpecificSelected", -80), DescriptorAttribute("Unit(s)"), SerializeField]
    private List<Entity> testEnts;

    [Inspect("LabelSelected", -80), DescriptorAttribute("Label(s)"), SerializeField]
    private List<string> labels;

    [Inspect(-50), DescriptorAttribute("Is In Room(s)", "Check against ANY of these rooms."), SerializeField]
    private List<Room> rooms;

    protected override bool IsValidCondition
    {
        get 
        {
            switch(unitType)
            {
                case UnitTypeEnum.Specific:
                    foreach(var ent in testEnts)
                    {
                        if(rooms.Contains(ent.CurrentRoom))
                        {
                            return base.IsValidCondition;
                        }
                    }
                    break;
                case UnitTypeEnum.Label:
                    foreach(var ent in LifeformManager.Instance.allEntities)
                    {
                        // Room membership is tested before labels, and the first entity that
                        // satisfies both ends the search.
                        if(rooms.Contains(ent.CurrentRoom) && ent.HasAnyLabel(labels))
                        {
                            return base.IsValidCondition;
                        }
                    }
                    break;
            }
                       
            // Reached when nothing matched or when the unit type is neither Specific nor Label.
            return false;
        }
    }

    bool SpecificSelected()
    {
        return unitType == UnitTypeEnum.Specific;
    }

    bool LabelSelected()
    {
        return unitType == UnitTypeEnum.Label;
    }
}
