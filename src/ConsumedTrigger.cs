/*
 * Fires on the first entity consumption reported after loading, whichever entity it is.
 * Consumptions during slot loading or after firing are ignored, and onUpdate runs after each
 * firing.
 */
using UnityEngine;
using AdvancedInspector;

[AddComponentMenu("Triggers/Consume Trigger")]
public class ConsumedTrigger : Trigger
{
    protected override void Awake()
    {
        base.Awake();
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        GlobalEventsManager.Instance.onEntityConsumed += OnBeenConsumed;
    }

    private void OnBeenConsumed(Entity _ent)
    {
        if (ConsumedTest(_ent))
        {
            SetOffTrigger();
            onUpdate.Invoke();
        }
    }

    private bool ConsumedTest(Entity _ent)
    {
        if (LoadLevel.LoadingFromSlot)
            return false;

        if (Triggered)
            return false;

        return true;
    }
}
