using System.Collections.Generic;
using AdvancedInspector;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("Triggers/Count Trigger")]
public class CountTrigger : Trigger
{
    /// <summary>
    /// A threshold at which an extra event fires. Only the first entry with a matching index runs.
    /// </summary>
    [System.Serializable]
    [AdvancedInspector(true, false)]
    private class CountEvent
    {
        public CountEvent()
        {
        }

        public int CountIndex
        {
            get { return countIndex; }
        }

        public UnityEvent OnCountIndexReacher
        {
            get { return onCountIndexReached; }
        }

        [Inspect]
        [Expandable]
        [SerializeField]
        private int countIndex;
        [Inspect]
        [Expandable]
        [SerializeField]
        private UnityEvent onCountIndexReached = new UnityEvent();
    }

    /// <summary>
    /// Flags: either or both trigger events can advance the counter.
    /// </summary>
    [System.Flags]
    private enum EventUpdateMethod
    {
        eventUpdates = (1 << 0),
        eventCompletes = (1 << 1)
    }


    [Inspect]
    [SerializeField]
    private int startValue;
    [Inspect]
    [SerializeField]
    private int targetValue;

    [Inspect]
    [Expandable]
    [Descriptor("Count Events", "Use these to trigger events when the counter reaches certain thresholds (CountIndex).")]
    [SerializeField]
    private List<CountEvent> countEvents;

    [Inspect("DisplayEventInfo")]
    [Descriptor("Update Count When")]
    [SerializeField]
    [Enum(true)]
    private EventUpdateMethod eventUpdateMethod = EventUpdateMethod.eventCompletes;
    [Inspect]
    [Descriptor("Update With Events")]
    [SerializeField]
    private Trigger updateWithEvent;
    [ReadOnly]
    [Inspect("IsPlaying")]
    [GameSave]
    private int currentValue;

    /// <summary>
    /// The count starts at startValue only on a first load. A saved currentValue is otherwise kept.
    /// </summary>
    public override void OnPostLoadFirst()
    {
        base.OnPostLoadFirst();
        currentValue = startValue;
    }

    /// <summary>
    /// Linking needs updateWithEvent to be set. The selected flags choose whether its onTriggered,
    /// its onUpdate, or both call ProgressToGoal.
    /// </summary>
    public override void OnPostLoad()
    {
        base.OnPostLoad();

        //Hook up events if set to.
        if (DisplayEventInfo())
        {
            if(eventUpdateMethod.HasFlag(EventUpdateMethod.eventCompletes))
            updateWithEvent.onTriggered.AddListener(ProgressToGoal);

            if(eventUpdateMethod.HasFlag(EventUpdateMethod.eventUpdates))
            updateWithEvent.onUpdate.AddListener(ProgressToGoal);
        }
    }

    #region Counting Methods
    /// <summary>
    /// Increases current value of count trigger.
    /// </summary>
    public void Increase()
    {
        if (!CanTrigger)
            return;

        Add(1);
    }

    /// <summary>
    /// Decreases current value of count trigger.
    /// </summary>
    public void Decrease()
    {
        if (!CanTrigger)
            return;

        Add(-1);
    }

    /// <summary>
    /// Adds to current value of count trigger
    /// </summary>
    /// <param name="_amount">Count will increase by this amount. Use negative values for reversed behaviour by which increase is for, in general, less value and decrease for greater value.</param>
    public void Add(int _amount)
    {
        if (!CanTrigger)
            return;

        // The value is clamped before the goal test, so overshooting still lands on the goal. For
        // example, start 0, target 5, current 4 plus 3 gives 5 and fires.
        currentValue += _amount;
        Clamp();

        if (currentValue == targetValue)
            SetOffTrigger();

        //Updates events subscribed to a change in count
        onUpdate.Invoke();

        //Handle Count index events
        TriggerCountEvent();
    }

    /// <summary>
    /// Progress to goal in the direction it is meant to go to.
    /// </summary>
    private void ProgressToGoal()
    {
        //If at goal value progress back to starting, else progress towards goal.
        var val = currentValue >= targetValue ? -1 : 1;

        Add(val);
    }

    /// <summary>
    /// Clamps current value for a sanity check.
    /// </summary>
    private void Clamp()
    {
        // The direction comes from start versus target, so counting away from the target is not
        // clamped.
        if (startValue < targetValue)
            currentValue = Mathf.Min(targetValue, currentValue);
        else
            currentValue = Mathf.Max(targetValue, currentValue);
    }
    #endregion

    private void TriggerCountEvent()
    {
        // Thresholds are checked after every change, including moves back down.
        CountEvent ce = countEvents.Find(x => x != null && x.CountIndex == CurrentValue);

        if (ce != null)
            ce.OnCountIndexReacher.Invoke();
    }

    public int CurrentValue
    {
        get
        {
            return currentValue;
        }
    }

    public int TargetValue
    {
        get
        {
            return targetValue;
        }
    }

    private bool DisplayEventInfo()
    {
        return updateWithEvent != null;
    }
}
