/*
 * Holds one inspector-editable set of bit-flag conditions that an AI event trigger checks before
 * firing an ability; each flag value is a distinct power of two, so they combine.
 */
using AdvancedInspector;
using Solnelix;
using System;
using UnityEngine;
[Serializable]
[AdvancedInspector(false, false)]
public class AbilityTriggerRestrictions
{
    public enum TriggerRestrictions
    {
        NoEnemiesInVision = 1,
        EnemiesInVision = 2,
        NoAttackActions = 4
    }

    [SerializeField]
    [EnumFlags]
    [Tooltip("The ability will only trigger if the following restrictions are true.")]
    public TriggerRestrictions abilityRestriction;
}
