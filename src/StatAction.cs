/*
 * Changes a stat by a fixed amount when triggered. OnAction first gathers the targets, either a
 * fixed list or the entities matching the chosen labels. It then adds, subtracts or sets that
 * amount on the chosen stat's current value for each target. The Biomass stat is applied once to
 * the global biomass store rather than to entities. The three private bool methods decide which
 * target fields the inspector shows.
 */
using AdvancedInspector;
using Solnelix;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[AdvancedInspector(true, false)]
public class StatAction : GameAction
{
    private enum StatOperationEnum
    {
        Add,
        Remove,
        SetTo
    }

    [SerializeField]
    [Inspect]
    [Descriptor("Action")]
    StatOperationEnum statOperation;
    [SerializeField]
    [Inspect]
    [Descriptor("Value")]
    int amount;
    [SerializeField]
    [Inspect]
    [Descriptor("Stat Type")]
    StatTrigger.ValueType valueType;
    [SerializeField]
    [Inspect("NotBiomassSelected")]
    [Descriptor("Unit Type")]
    UnitTypeEnum unitType;
    [SerializeField]
    [Inspect("DisplayEntities")]
    [Descriptor("Target Unit(s)")]
    List<Entity> entities;
    [SerializeField]
    [Inspect("DisplayLabels")]
    [Descriptor("Target Label(s)")]
    List<string> labels;

    /// <summary>
    /// Targets from the last run, kept between calls: any unit type other than Specific or Label,
    /// or a null entities list, reuses the previous targets.
    /// </summary>
    private List<Entity> workingEnts = new List<Entity>();

    protected override void OnAction()
    {
        base.OnAction();
        switch (unitType)
        {
            case (UnitTypeEnum.Specific):
                {
                    if (entities != null)
                        workingEnts = entities;
                    break;
                }
            case (UnitTypeEnum.Label):
                {
                    // Filtered afresh from every entity in the manager on each call.
                    workingEnts = LifeformManager.Instance.allEntities.Where(x => x.HasAnyLabel(labels)).ToList();
                    break;
                }
            default:
                {
                    break;
                }
        }

        switch (valueType)
        {
            case StatTrigger.ValueType.AP:
                {
                    foreach (var ent in workingEnts) UpdateValue(ent.AP.Current);
                    break;
                }
            case StatTrigger.ValueType.Armour:
                {
                    foreach (var ent in workingEnts) UpdateValue(ent.Armour.Current);
                    break;
                }
            case StatTrigger.ValueType.AttackAction:
                {
                    foreach (var ent in workingEnts) UpdateValue(ent.AttackActions.Current);
                    break;
                }
            case StatTrigger.ValueType.Health:
                {
                    foreach (var ent in workingEnts) UpdateValue(ent.Health.Current);
                    break;
                }
            // Biomass ignores workingEnts and is changed exactly once per call.
            case StatTrigger.ValueType.Biomass:
                {
                    UpdateValue(BiomassManager.Instance.Biomass);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    private void UpdateValue(IntWrapper _current)
    {
        switch (statOperation)
        {
            case StatOperationEnum.Add:
                _current.Add(amount);
                break;
            case StatOperationEnum.Remove:
                // Remove subtracts the amount; for example, with amount 2, AP of 5 becomes 3.
                _current.Subtract(amount);
                break;
            case StatOperationEnum.SetTo:
                // SetTo writes the amount directly; for example, amount 3 sets health to 3
                // whatever it was before.
                _current.Value = amount;
                break;
            default:
                break;
        }
    }

    private bool DisplayLabels()
    {
        // The label and entity fields are hidden when Biomass is chosen, because biomass is not
        // changed per unit.
        return (NotBiomassSelected() && unitType == UnitTypeEnum.Label);
    }

    private bool DisplayEntities()
    {
        return (NotBiomassSelected() && unitType == UnitTypeEnum.Specific);
    }

    private bool NotBiomassSelected()
    {
        return !(valueType == StatTrigger.ValueType.Biomass);
    }
}
