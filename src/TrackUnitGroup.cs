/*
 * Tracks how many members of a unit group remain, where the group is either a fixed list of
 * entities or every entity matching a label set. Deaths and escapes of members, reported through
 * GlobalEventsManager, lower the count, and each change calls OnUpdate on the listed objectives.
 */
using System;
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector(true, true)]
public class TrackUnitGroup : GameBehaviour
{
    [Inspect(-10)]
    [SerializeField]
    private GroupType groupType;
    /// <summary>
    /// Each Inspect names the mode method that decides whether the field is shown, so the inspector
    /// lists only the fields of the chosen group type.
    /// </summary>
    [Inspect("IsSpecificUnitMode", -5)]
    [SerializeField]
    private List<Entity> targetEntities;
    [Inspect("IsUnitCountMode", 0)]
    [SerializeField]
    private int groupSize;
    [Inspect("IsUnitCountMode", -5)]
    [SerializeField]
    private List<string> labels = new List<string>();
    [Inspect("IsUnitCountMode", -5)]
    [SerializeField]
    private bool mustHaveAllLabels = true;
    [Inspect(5)]
    [SerializeField]
    private List<Objective> objectivesToUpdate = new List<Objective>();
    [GameSave]
    private int escapes;
    [GameSave]
    private int deaths;
    [GameSave]
    private int groupMembersRemaining;

    public int Remaining
    {
        get
        {
            return groupMembersRemaining;
        }
    }

    public void Awake()
    {
        if (IsSpecificUnitMode())
        {
            // Specific-unit mode takes its size from the list, replacing the inspector value.
            groupSize = targetEntities.Count;
        }
        GlobalEventsManager.Instance.onEntityDeath += OnDeath;
        GlobalEventsManager.Instance.onEntityEscaped += OnEscape;
        groupMembersRemaining = groupSize;
    }

    private void OnDeath(Entity _ent)
    {
        if (IsInGrouping(_ent))
        {
            deaths++;
            UpdateGroup();
        }
    }

    private void OnEscape(Entity _ent)
    {
        if (IsInGrouping(_ent))
        {
            escapes++;
            UpdateGroup();
        }
    }

    private bool IsInGrouping(Entity _entity)
    {
        if (IsSpecificUnitMode())
        {
            if (this.targetEntities.Contains(_entity))
            {
                return true;
            }
        }
        else
        {
            // Every label must be present, so an empty list matches any entity; HasAnyLabel
            // handles the other setting.
            if (this.mustHaveAllLabels)
            {
                var hasAllLabels = true;
                foreach (var label in this.labels)
                {
                    if (!_entity.HasLabel(label))
                    {
                        hasAllLabels = false;
                    }
                }
                return hasAllLabels;
            }
            if (_entity.HasAnyLabel(this.labels))
            {
                return true;
            }
        }
        return false;
    }

    private void UpdateGroup()
    {
        // Example: groupSize 4 after one death and one escape leaves 2; with no cap, further
        // matches in label mode push it below zero.
        groupMembersRemaining = groupSize - (deaths + escapes);
        foreach (var objective in objectivesToUpdate)
        {
            objective.OnUpdate();
        }
    }

    private bool IsUnitCountMode()
    {
        return groupType == GroupType.UnitType;
    }

    private bool IsSpecificUnitMode()
    {
        return groupType == GroupType.SpecificUnits;
    }

    public enum GroupType
    {
        SpecificUnits,
        UnitType
    }
}
