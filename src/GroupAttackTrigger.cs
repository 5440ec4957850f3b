/*
 * Fires after a group attack whose results meet every enabled condition. The conditions are
 * attacker count, number of damaged targets, kill count, and the damage dealt to a single target.
 * OnPostLoad attaches CheckTrigger to the group attack event. That event passes attacker and kill
 * counts plus a map from each target to the damage it took. Each enabled check compares its value
 * with a threshold through the chosen operator. The first failing check returns early, and
 * disabled checks are skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;

public class GroupAttackTrigger : Trigger
{
    [Inspect]
    [SerializeField]
    private bool checkAttackerCount;
    [Inspect("ShouldCheckAttackerCount")]
    [SerializeField]
    private HealthValueTrigger.Operator attackerOperator;
    [Inspect("ShouldCheckAttackerCount")]
    [SerializeField]
    [IntRange(0, 50, true)]
    private int requiredAttackerCount;

    [Inspect]
    [SerializeField]
    private bool checkTargetCount;
    [Inspect("ShouldCheckTargetCount")]
    [SerializeField]
    private HealthValueTrigger.Operator targetOperator;
    [Inspect("ShouldCheckTargetCount")]
    [SerializeField]
    [IntRange(0, 50, true)]
    private int requiredTargetCount;

    [Inspect]
    [SerializeField]
    private bool checkKilledCount;
    [Inspect("ShouldCheckKilledCount")]
    [SerializeField]
    private HealthValueTrigger.Operator killedOperator;
    [Inspect("ShouldCheckKilledCount")]
    [SerializeField]
    [IntRange(0, 50, true)]
    private int requiredKilledCount;

    [Inspect]
    [SerializeField]
    private bool checkDamageTotal;
    [Inspect("ShouldCheckDamageTotal")]
    [SerializeField]
    private HealthValueTrigger.Operator damageOperator;
    [Inspect("ShouldCheckDamageTotal")]
    [SerializeField]
    [Descriptor("Damage Against Single Unit", "How much damage a single unit should receive to trigger this.")]
    private int damageTotal;

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        GroupAttack.Instance.onGroupAttack.AddListener(CheckTrigger);
    }

    private void CheckTrigger(int _atkCount, int _killCount, Dictionary<Entity, int> _targetsDamage)
    {
        if (checkAttackerCount)
            if (!ValueComparison(attackerOperator, _atkCount, requiredAttackerCount))
                return;

        // Target count is the number of entries in the damage map, so each damaged entity counts
        // once.
        if (checkTargetCount)
            if (!ValueComparison(targetOperator, _targetsDamage.Keys.Count, requiredTargetCount))
                return;

        if (checkKilledCount)
            if (!ValueComparison(killedOperator, _killCount, requiredKilledCount))
                return;

        if (checkDamageTotal)
        {
            // Here valid means no target has qualified yet. It flips to false on the first target
            // whose damage satisfies damageOperator.
            bool valid = true;
            foreach (Entity e in _targetsDamage.Keys)
                if (ValueComparison(damageOperator, _targetsDamage[e], damageTotal))
                {
                    valid = false;
                    break;
                }

            // Returns unless at least one target qualified. Example: GreaterOrEqual with
            // damageTotal 10 and damages of 5 and 12 fires because of the 12.
            if (valid)
                return;
        }

        SetOffTrigger();
    }

    private bool ValueComparison(HealthValueTrigger.Operator _operator, int _lhs, int _rhs)
    {
        switch (_operator)
        {
            case HealthValueTrigger.Operator.Equal: return _lhs == _rhs;
            case HealthValueTrigger.Operator.GreaterOrEqual: return _lhs >= _rhs;
            case HealthValueTrigger.Operator.GreaterThan: return _lhs > _rhs;
            case HealthValueTrigger.Operator.LessOrEqual: return _lhs <= _rhs;
            case HealthValueTrigger.Operator.LessThan: return _lhs < _rhs;
            // Unlisted operator values fail the comparison, so an enabled check using such an
            // operator blocks the trigger.
            default: return false;
        }
    }

    /// <summary>
    /// These are inspector predicates. Each operator and threshold pair is shown only while its
    /// check is enabled.
    /// </summary>
    private bool ShouldCheckTargetCount()
    {
        return checkTargetCount;
    }

    private bool ShouldCheckAttackerCount()
    {
        return checkAttackerCount;
    }

    private bool ShouldCheckKilledCount()
    {
        return checkKilledCount;
    }

    private bool ShouldCheckDamageTotal()
    {
        return checkDamageTotal;
    }
}
