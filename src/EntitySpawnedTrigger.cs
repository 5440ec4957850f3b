/*
 * Fires on entity spawns whose labels match a configured list. In Specific mode, each distinct
 * listed label a spawn carries is recorded, and the trigger fires once the record is as long as
 * the list. In Any mode, each spawn carrying a listed label records one entry, and the trigger
 * fires at requiredNumber entries. The spawn handler is attached in OnPostLoad and afterwards
 * follows enable and disable.
 */
using System.Collections.Generic;
using AdvancedInspector;
using Solnelix;
using UnityEngine;

[AdvancedInspector(false, false)]
[AddComponentMenu("Triggers/Entity Spawned Trigger")]
public class EntitySpawnedTrigger : Trigger
{
    public enum Mode
    {
        Specific, Any
    }

    [SerializeField]
    [Inspect]
    private Mode mode;
    [SerializeField]
    [Inspect("ShowRequiredNumber")]
    private int requiredNumber;
    [SerializeField]
    [Inspect]
    private List<string> labels = new List<string>();
    /// <summary>
    /// Runtime record of matched labels, shown in the inspector only while playing.
    /// </summary>
    [Inspect("ShowCurrent")]
    private List<string> labelsSpawned = new List<string>();

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        GlobalEventsManager.Instance.onEntitySpawned += EntitySpawnCheck;

        labels.Sort();
        loaded = true;
    }

    /// <summary>
    /// Set at the end of OnPostLoad so that OnEnable does not subscribe before OnPostLoad has run.
    /// </summary>
    private bool loaded;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!loaded)
            return;

        // Removing first prevents a double subscription when OnEnable follows OnPostLoad.
        GlobalEventsManager.Instance.onEntitySpawned -= EntitySpawnCheck;
        GlobalEventsManager.Instance.onEntitySpawned += EntitySpawnCheck;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GlobalEventsManager.Instance.onEntitySpawned -= EntitySpawnCheck;
    }
    
    private void EntitySpawnCheck(Entity _entity)
    {
        if(!Triggered || repeatingTrigger)
        if (gameObject.activeInHierarchy)
        {
            switch (mode)
            {
                case Mode.Specific:
                    for (int i=0; i<labels.Count; i++)
                    {
                        // Requiring IndexOf to equal i processes only the first occurrence of each
                        // label. A spawn therefore adds each distinct matching label at most once,
                        // and only while the Total check on labelsSpawned stays below the one on
                        // labels.
                        if (labels.IndexOf(labels[i]) == i && _entity.HasLabel(labels[i]) && labelsSpawned.Total(labels[i]) < labels.Total(labels[i]))
                            labelsSpawned.Add(labels[i]);
                    }

                    if (labelsSpawned.Count >= labels.Count)
                        SetOffTrigger();
                    break;
                case Mode.Any:
                    for (int i = 0; i < labels.Count; i++)
                    {
                        if (_entity.HasLabel(labels[i]))
                        {
                            labelsSpawned.Add(labels[i]);
                            // Only the first matching label counts, so one spawn adds one entry.
                            // With requiredNumber 3, three labelled spawns fire the trigger.
                            break;
                        }
                    }
                    if (labelsSpawned.Count >= requiredNumber)
                        SetOffTrigger();
                    break;
                default:
                    break;
            }
        }
    }

    private bool ShowRequiredNumber()
    {
        if (mode == Mode.Any)
            return true;
        return false;
    }
    private bool ShowCurrent()
    {
        return Application.isPlaying;
    }
}
