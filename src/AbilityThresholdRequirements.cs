/*
 * Inspector data for an ability requirement: a stat (HP, AP or attack actions), a set of
 * combinable conditions, and a threshold read as either a percentage or a raw value.
 */
using System;
using AdvancedInspector;
using Solnelix;
using UnityEngine;

[Serializable]
[AdvancedInspector(false, false)]
public class AbilityThresholdRequirements
{
    /// <summary>
    /// The values are powers of two, so the EnumFlags field below can hold several conditions at
    /// once.
    /// </summary>
    public enum Conditions
    {
        NotAtMax = 1,
        NotAtMin = 2,
        BelowThreshhold = 4,
        AboveThreshold = 8
    }

    public enum Stat
    {
        None,
        HP,
        AP,
        AttackActions
    };

    public enum ThresholdType
    {
        Percentage,
        Value
    };

    [SerializeField]
    public Stat stat;

    [SerializeField]
    [EnumFlags]
    public Conditions conditions;

    [SerializeField]
    public ThresholdType thresholdType;

    [SerializeField]
    public float thresholdValue;
}
