/*
 * Fires the trigger when enough entities die. In SpecificTargets mode it fires once every listed
 * target is dead; in UnitType mode, once the count of dead entities carrying any listed label
 * reaches RequiredKills. While not yet triggered, OnPostLoad subscribes to the global death,
 * optional exile and escape events and records the starting requirement. OnEnable re-subscribes
 * after load, and OnDisable unsubscribes all three. Each death runs TestConditions, which also
 * counts label kills, and escapes can lower the requirement through AlterRequirement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;

[AddComponentMenu("Triggers/Kill Trigger")]
public class KillTrigger : Trigger
{
    [Inspect(-10), SerializeField]
    Mode mode;

    public enum Mode
    {
        SpecificTargets,
        UnitType,
    }
    [Inspect("IsSpecificUnitMode", -5), SerializeField]
    List<Entity> targetEntities;
    [Inspect("IsUnitCountMode",-5), SerializeField]
    int minimum;
    /// <summary>
    /// Label kills counted in UnitType mode; marked GameSave and excluded from Unity serialization.
    /// </summary>
    [GameSave, NonSerialized]
    int kills;
    /// <summary>
    /// Replaced by requiredKills in OnPostLoad, then used as the ceiling for RequiredKills, so
    /// escapes can only lower the requirement from there.
    /// </summary>
    int startingKills = 3;
    [Inspect(-2), SerializeField]
    bool escapeAltersRequirement;
    [Inspect(-2), SerializeField]
    bool exileCountsAsDeath;
    [Inspect("IsUnitCountMode",-7), SerializeField]
    List<string> labels = new List<string>();
    [GameSave, Inspect("IsUnitCountMode", -5), SerializeField]
    int requiredKills = 3;

    /// <summary>
    /// In UnitType mode this is requiredKills clamped between minimum and startingKills. With 3,
    /// minimum 1 and ceiling 3, two decrements give 1 and a third stays at 1. In SpecificTargets
    /// mode it is just the number of listed targets, and the setter writes a value that the getter
    /// ignores.
    /// </summary>
    public int RequiredKills
    {
        get
        {
            if (mode == Mode.UnitType)
            {
                return Mathf.Clamp(requiredKills, minimum, startingKills);
            }
            else
            {
                return targetEntities.Count;
            }
        }

        set
        {
            requiredKills = Mathf.Clamp(value, minimum, startingKills);
        }
    }

    [Inspect("IsPlaying",-50), ReadOnly]
    public int TotalKills
    {
        get
        {
            if (mode == Mode.UnitType)
            {
                return kills;
            }
            var k = 0;
            if (targetEntities.Count > 0)
            {
                for (int i = 0; i < targetEntities.Count; i++)
                {
                    if (targetEntities[i] != null && !targetEntities[i].IsAlive)
                    {
                        k++;
                    }
                }
            }
            return k;
        }
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();
        if (!Triggered)
        {
            GlobalEventsManager.Instance.onEntityDeath += OnDeath;
        }
        if (!Triggered && exileCountsAsDeath)
        {
            GlobalEventsManager.Instance.onEntityExiled += OnDeath;
        }
        if (!Triggered)
        {
            GlobalEventsManager.Instance.onEntityEscaped += AlterRequirement;
        }
        startingKills = requiredKills;
        loaded = true;
    }

    private bool loaded;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Before the first OnPostLoad, or once triggered, no events are attached here.
        if (!loaded || Triggered)
            return;

        // Remove-then-add keeps one subscription per event across repeated enables.
        GlobalEventsManager.Instance.onEntityDeath -= OnDeath;
        GlobalEventsManager.Instance.onEntityDeath += OnDeath;
        if (exileCountsAsDeath)
        {
            GlobalEventsManager.Instance.onEntityExiled -= OnDeath;
            GlobalEventsManager.Instance.onEntityExiled += OnDeath;
        }
        GlobalEventsManager.Instance.onEntityEscaped -= AlterRequirement;
        GlobalEventsManager.Instance.onEntityEscaped += AlterRequirement;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GlobalEventsManager.Instance.onEntityDeath -= OnDeath;
        // Removing the exile handler does nothing when it was never added, so exileCountsAsDeath
        // need not be checked.
        GlobalEventsManager.Instance.onEntityExiled -= OnDeath;
        GlobalEventsManager.Instance.onEntityEscaped -= AlterRequirement;
    }

    void OnDeath(Entity _ent)
    {

        // A death that completes the requirement fires the trigger. Otherwise, a death that counts
        // toward progress in the current mode raises onUpdate.
        if (TestConditions(_ent))
        {
            PerformTrigger();
        }
        else
        {
            if (SpecificTargetConditions(_ent))
            {
                onUpdate.Invoke();
            }
            if (LabelConditions(_ent))
            {
                onUpdate.Invoke();
            }
        }
    }

    void PerformTrigger()
    {
        // triggered is cleared before SetOffTrigger, and onUpdate is raised both before and after
        // it.
        triggered = false;
        if (onUpdate != null)
        {
            onUpdate.Invoke();
        }
        SetOffTrigger();
        if (onUpdate != null)
        {
            onUpdate.Invoke();
        }
    }

    /// <summary>
    /// In SpecificTargets mode this is true when the entity is listed, is null, or the list is
    /// empty. It is always false in UnitType mode.
    /// </summary>
    bool SpecificTargetConditions(Entity _ent)
    {
        if (mode != Mode.SpecificTargets)
        {
            return false;
        }
        if (targetEntities.Count > 0 && _ent != null
            && !targetEntities.Contains(_ent))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True only in UnitType mode, for a non-null entity carrying at least one listed label.
    /// </summary>
    bool LabelConditions(Entity _ent)
    {
        if (mode != Mode.UnitType)
        {
            return false;
        }
        if (_ent && _ent.HasAnyLabel(labels) == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false once triggered. For specific targets it is true only when no listed target is
    /// alive, with null entries counting as dead, so an empty list passes at once. For labels it
    /// adds a kill, then compares with RequiredKills; with RequiredKills 3, the third counted death
    /// returns true.
    /// </summary>
    bool TestConditions(Entity _ent = null)
    {
        if (triggered)
        {
            return false;
        }
        if (SpecificTargetConditions(_ent))
        {
            for (int i = 0; i < targetEntities.Count; i++)
            {
                if (targetEntities[i] && targetEntities[i].IsAlive)
                {
                    return false;
                }
            }
            return true;
        }

        if (LabelConditions(_ent))
        {
            // A kill is counted only at zero health or below. An exiled or escaped entity with
            // health left passes the label test but adds nothing.
            if (_ent.Health != null && _ent.Health.Current.Value <= 0)
            {
                kills += 1;
            }


            if (kills >= RequiredKills)
            {
                return true;
            }
        }
        return false;
    }

    void AlterRequirement(Entity _ent)
    {

        // An escape of a labelled or listed entity lowers RequiredKills by one and raises
        // onUpdate. It then rechecks, so the lower requirement can complete the trigger at once.
        // In SpecificTargets mode the recheck ignores RequiredKills and only looks at whether each
        // target is alive.
        if (escapeAltersRequirement)
        {
            if (LabelConditions(_ent))
            {
                RequiredKills--;
                onUpdate.Invoke();
            }
            if (SpecificTargetConditions(_ent))
            {
                RequiredKills--;
                onUpdate.Invoke();
            }
            if (TestConditions(_ent))
            {
                PerformTrigger();
            }
        }
    }

    /// <summary>
    /// These two predicates are named by the Inspect attributes above and decide which fields the
    /// inspector shows for each mode.
    /// </summary>
    bool IsUnitCountMode()
    {
        return mode == Mode.UnitType;
    }
    bool IsSpecificUnitMode()
    {
        return mode == Mode.SpecificTargets;
    }
}
