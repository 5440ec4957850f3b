/*
 * Fires when the configured GameObject is selected while this object is active. The select handler
 * is attached in OnPostLoad and re-attached on enable once loading is done. It is removed on
 * disable, and dropped after firing unless the trigger repeats.
 */
using UnityEngine;
using AdvancedInspector;

[AddComponentMenu("Triggers/Unit Selected Trigger")]
public class GameObjectSelectedTrigger : Trigger
{
    [Inspect]
    [SerializeField]
    private GameObject selectable;

    private bool loaded;

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        GlobalEventsManager.Instance.onSelect += OnSelected;
        loaded = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Before OnPostLoad has run, subscribing is left to it.
        if (!loaded)
            return;

        GlobalEventsManager.Instance.onSelect -= OnSelected;
        GlobalEventsManager.Instance.onSelect += OnSelected;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GlobalEventsManager.Instance.onSelect -= OnSelected;
    }

    private void OnSelected(GameObject _selected)
    {
        if (!Triggered || repeatingTrigger)
            if (_selected == selectable && gameObject.activeInHierarchy)
            {
                SetOffTrigger();

                // Non-repeating triggers stop listening once fired.
                if(!repeatingTrigger)
                    GlobalEventsManager.Instance.onSelect -= OnSelected;
            }
    }
}
