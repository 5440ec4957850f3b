/*
 * Fires the trigger when the chosen entity enters a hiding spot, through a listener that
 * OnPostLoad adds to the entity's events.
 */
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;
using Game;

[AddComponentMenu("Triggers/Hiding Trigger")]
public class HidingTrigger : Trigger
{
    [SerializeField, Inspect]
    Entity entity;

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        if (entity)
        {
            entity.Events.onEnterHidingSpot.AddListener(OnHide);
        }
    }

    void OnHide(HidingSpot _hs)
    {
        // Fires on the first entry, or on every entry when repeatingTrigger is set, but only while
        // this object is active in the hierarchy.
        if (!Triggered || repeatingTrigger)
        {
            if (gameObject.activeInHierarchy)
            {
                SetOffTrigger();
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }
}
