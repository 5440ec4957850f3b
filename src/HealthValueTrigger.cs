/*
 * Fires the trigger when an entity's current health, compared with a percentage of its maximum
 * health, meets the chosen operator. OnPostLoad subscribes TriggerCheck to the entity's
 * current-health change event and sets loaded. After that, OnEnable re-subscribes and OnDisable
 * unsubscribes, so the handler is attached only while the component is enabled after load.
 * TriggerCheck does nothing once the Triggered flag is set.
 */
using UnityEngine;
using AdvancedInspector;

[AddComponentMenu("Triggers/Health Value Trigger")]
public class HealthValueTrigger : Trigger
{
    [Inspect, SerializeField]
    Entity entity;
    [Inspect, SerializeField]
    Operator operation;

    public enum Operator
    {
        GreaterThan,
        GreaterOrEqual,
        LessThan,
        LessOrEqual,
        Equal
    }
    [Inspect, SerializeField]
    float percentage;

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        if (entity)
        {
            entity.Health.Current.onValueChanged += TriggerCheck;
        }
        loaded = true;
    }

    /// <summary>
    /// Stays false until OnPostLoad has run, so OnEnable cannot subscribe before the entity has
    /// been hooked up once.
    /// </summary>
    private bool loaded;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (loaded && entity)
        {
            // Removing before adding keeps a single subscription when OnEnable runs more than
            // once.
            entity.Health.Current.onValueChanged -= TriggerCheck;
            entity.Health.Current.onValueChanged += TriggerCheck;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (entity)
        {
            entity.Health.Current.onValueChanged -= TriggerCheck;
        }
    }

    void TriggerCheck(int _old, int _new)
    {
        // Only the new value is compared; the old one is ignored. activeSelf checks this object's
        // own flag, not its parents'.
        if (!Triggered && gameObject.activeSelf)
        {
            // The threshold is rounded down. A maximum of 15 at 50 percent gives 7.5, floored to
            // 7, so Equal fires only when health becomes exactly 7.
            var target = Mathf.Floor(entity.Health.Max.Value * (percentage / 100));

            switch (operation)
            {
                case Operator.Equal:
                    if (_new == target)
                    {
                        SetOffTrigger();
                    }
                    break;
                case Operator.GreaterOrEqual:
                    if (_new >= target)
                    {
                        SetOffTrigger();
                    }
                    break;
                case Operator.GreaterThan:
                    if (_new > target)
                    {
                        SetOffTrigger();
                    }
                    break;
                case Operator.LessOrEqual:
                    if (_new <= target)
                    {
                        SetOffTrigger();
                    }
                    break;
                case Operator.LessThan:
                    if (_new < target)
                    {
                        SetOffTrigger();
                    }
                    break;
            }
        }
    }
}
