/*
 * Fires the trigger when the amount of mutagen spent, taken as total minus available, compares
 * against spentValue by the chosen operator, reusing HealthValueTrigger's operator enum.
 * OnPostLoad looks up the manager and runs the check once. Nothing here subscribes to later
 * changes, so the comparison reflects the values at load.
 */
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;
using Game;
using Game.Mutagen;

public class MutagenSpentTrigger : Trigger
{
    [Inspect, SerializeField]
    int spentValue;

    [Inspect, SerializeField]
    HealthValueTrigger.Operator operation;

    MutagenManager manager;

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        manager = Singleton.GetSingletonOfType<MutagenManager>();
        TriggerCheck();
    }

    void TriggerCheck()
    {
        // When no manager is found, the check does nothing.
        if(manager == null)
        {
            return;
        }
        // For example, a total of 10 with 4 available gives 6 spent, so GreaterOrEqual with
        // spentValue 5 fires.
        var spent = manager.TotalMutagen - manager.AvailableMutagen;
        switch (operation)
        {
            case HealthValueTrigger.Operator.Equal:
                if (spent == spentValue)
                {
                    SetOffTrigger();
                }
                break;
            case HealthValueTrigger.Operator.GreaterOrEqual:
                if (spent >= spentValue)
                {
                    SetOffTrigger();
                }
                break;
            case HealthValueTrigger.Operator.GreaterThan:
                if (spent > spentValue)
                {
                    SetOffTrigger();
                }
                break;
            case HealthValueTrigger.Operator.LessOrEqual:
                if (spent <= spentValue)
                {
                    SetOffTrigger();
                }
                break;
            case HealthValueTrigger.Operator.LessThan:
                if (spent < spentValue)
                {
                    SetOffTrigger();
                }
                break;
            default:
                break;
        }
    }
}
