/*
 * Fires when a running achievement stat, accumulated biomass or the kill total, meets a configured
 * comparison. OnPostLoad looks up the kills and biomass accumulator singletons. When counting
 * kills, it hooks the kills accumulator to entity deaths. It then subscribes TriggerCheck to the
 * chosen accumulator's update event. OnEnable resubscribes outside initialisation and OnDisable
 * removes the listener, so comparisons only run while the component is enabled.
 */
using UnityEngine;
using AdvancedInspector;

[AddComponentMenu("Triggers/Achievement Stat Trigger")]
public class AchievementStatTrigger : Trigger
{
    [Inspect]
    [SerializeField]
    [Descriptor("Stat Type")]
    private AchievementValueType valueType = AchievementValueType.AccumulatedBiomass;

    [Inspect]
    [SerializeField]
    [Descriptor("Check Type")]
    private StatTrigger.Operator operation;
    [Inspect("NotBetweenSelected")]
    [SerializeField]
    [Descriptor("Value")]
    private int targetValue;

    [Inspect("BetweenSelected")]
    [SerializeField]
    [Descriptor("Lower")]
    private int lower = 0;
    [Inspect("BetweenSelected")]
    [SerializeField]
    [Descriptor("Upper")]
    private int upper = 1;

    public enum AchievementValueType
    {
        AccumulatedBiomass, Kills
    }

    /// <summary>
    /// Cached in OnPostLoad. Either may be missing, in which case subscribing and unsubscribing for
    /// that stat are skipped.
    /// </summary>
    KillsAccumulator ka;
    BiomassAccumulator ba;

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        ka = Singleton.GetSingletonOfType<KillsAccumulator>();
        ba = Singleton.GetSingletonOfType<BiomassAccumulator>();

        // Removing before adding keeps UpdateTotalKills from being attached twice if OnPostLoad
        // runs again.
        if (valueType == AchievementValueType.Kills && ka)
        {
            GlobalEventsManager.Instance.onEntityDeath -= ka.UpdateTotalKills;
            GlobalEventsManager.Instance.onEntityDeath += ka.UpdateTotalKills;
        }

        PrepareTriggerEvent();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // While InitialisationManager reports initialising, subscription is left to OnPostLoad.
        // Afterwards, re-enabling restores the listener that OnDisable removed.
        if(!InitialisationManager.Initialising)
            PrepareTriggerEvent();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        switch (valueType)
        {
            case AchievementValueType.AccumulatedBiomass:
                // With no accumulator found there is nothing to unsubscribe, so the method returns
                // early.
                if (!ba)
                    return;
                ba.onTotalBiomassUpdate.RemoveListener(TriggerCheck);
                break;
            case AchievementValueType.Kills:
                if (!ka)
                    return;
                ka.onTotalKillsUpdate.RemoveListener(TriggerCheck);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Subscribes to proper event based on which event selected.
    /// </summary>
    void PrepareTriggerEvent()
    {
        switch (valueType)
        {
            case AchievementValueType.AccumulatedBiomass:
                if(ba)
                    ba.onTotalBiomassUpdate.AddListener(TriggerCheck);
                break;
            case AchievementValueType.Kills:
                if(ka)
                    ka.onTotalKillsUpdate.AddListener(TriggerCheck);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Called when an update event that we're subscribed to gets a change.
    /// </summary>
    /// <param name="_old">Old stat value</param>
    /// <param name="_new">New stat value</param>
    void TriggerCheck(int _old, int _new)
    {
        // The second if is the body of this one. A fired non-repeating trigger ignores further
        // updates, and an inactive object never fires.
        if(!Triggered || repeatingTrigger)
        if (gameObject.activeInHierarchy)
        {
            switch (operation)
            {
                case StatTrigger.Operator.Equal:
                    if (_new == targetValue)
                        SetOffTrigger();
                    break;
                case StatTrigger.Operator.GreaterOrEqual:
                    if (_new >= targetValue)
                        SetOffTrigger();
                    break;
                case StatTrigger.Operator.GreaterThan:
                    if (_new > targetValue)
                        SetOffTrigger();
                    break;
                case StatTrigger.Operator.LessOrEqual:
                    if (_new <= targetValue)
                        SetOffTrigger();
                    break;
                case StatTrigger.Operator.LessThan:
                    if (_new < targetValue)
                        SetOffTrigger();
                    break;
                // Both bounds are inclusive. With lower 0 and upper 1, totals 0 and 1 fire and 2
                // does not.
                case StatTrigger.Operator.Between:
                    if (_new <= upper && _new >= lower)
                        SetOffTrigger();
                    break;
                default:
                    break;
            }
        }
    }

    //Inspector handling...
    bool BetweenSelected()
    {
        return operation == StatTrigger.Operator.Between;
    }

    /// <summary>
    /// These are inspector predicates. targetValue is shown when this returns true, and lower and
    /// upper are shown when BetweenSelected does, so exactly one set of fields is visible.
    /// </summary>
    bool NotBetweenSelected()
    {
        return operation != StatTrigger.Operator.Between;
    }
}
