/*
 * Condition that passes as soon as any one of the listed objectives currently has the chosen
 * status; the remaining objectives are not checked.
 */
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;

public class ObjectiveStateCondition : Condition
{
    [Inspect(-100), DescriptorAttribute("Objectives To Check"), SerializeField]
    private List<Objective> objectives;

    [Inspect(-100), DescriptorAttribute("Desired State", "If any objective matches this state."), SerializeField]
    private ObjectiveStatus checkStatus;

    protected override bool IsValidCondition
    {
        get 
        {
            foreach(var obj in objectives)
            {
                if(obj.CurrentStatus == checkStatus)
                {
                    return base.IsValidCondition;
                }
            }

            // An empty objectives list, or one in which no status matches, ends here and fails.
            return false;
        }
    }
}
