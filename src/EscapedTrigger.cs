/*
 * Counts entity escapes and fires once enough have escaped. In UnitType mode, escapes of entities
 * carrying any listed label are counted. In SpecificTargets mode, escapes of listed entities are
 * counted. Each counted escape raises onUpdate, and after every handled escape the count is
 * compared with requiredEscapes.
 */
using AdvancedInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EscapedTrigger : Trigger
{
    public enum Mode
    {
        SpecificTargets, UnitType
    }

    [Inspect(-10)]
    [SerializeField]
    private Mode mode;

    [Inspect("IsSpecificUnitMode", -5)]
    [SerializeField]
    private List<Entity> targetEntities;

    [GameSave]
    private int currentEscapes;
    [Inspect("IsUnitCountMode", -5)]
    [SerializeField]
    private int requiredEscapes = 3;
    [Inspect("IsUnitCountMode", -7)]
    [SerializeField]
    private List<string> labels = new List<string>();

    public override void OnPostLoad()
    {
        // No subscription is made when the trigger has already fired by load time.
        if(!Triggered)
            GlobalEventsManager.Instance.onEntityEscaped += TriggerEscape;
    }

    private void TriggerEscape(Entity _ent)
    {
        if (Triggered)
            return;

        if (!enabled || !gameObject.activeInHierarchy)
            return;

        // Exactly one of the two checks runs per escape, chosen by mode.
        if (mode == Mode.UnitType)
            UnitTypeCheck(_ent);
        else
            SpecificUnitCheck(_ent);

        TriggerCheck();
    }

    private void UnitTypeCheck(Entity _ent)
    {
        if (_ent.HasAnyLabel(labels))
        {
            currentEscapes++;
            onUpdate.Invoke();
        }
    }

    private void SpecificUnitCheck(Entity _ent)
    {
        // An entity reported as escaping more than once is counted each time.
        if (targetEntities.Contains(_ent))
        {
            currentEscapes++;
            onUpdate.Invoke();
        }
    }

    private void TriggerCheck()
    {
        if (currentEscapes >= requiredEscapes)
            SetOffTrigger();
    }

    public int RequiredEscapes
    {
        get
        {
            // In SpecificTargets mode the reported requirement is the number of targets. The
            // setter writes requiredEscapes regardless of mode.
            if (mode == Mode.UnitType)
                return requiredEscapes;

            return targetEntities.Count;
        }

        set
        {
            requiredEscapes = value;
        }
    }

    [ReadOnly]
    [Inspect("IsPlaying", -50)]
    public int CurrentEscapes
    {
        get
        {
            return currentEscapes;
        }
    }

    private bool IsUnitCountMode()
    {
        return mode == Mode.UnitType;
    }

    private bool IsSpecificUnitMode()
    {
        return mode == Mode.SpecificTargets;
    }
}
