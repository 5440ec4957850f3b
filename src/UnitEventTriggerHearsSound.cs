/*
 * Fires the event whenever a unit hears a sound. This happens either through the global
 * sound-heard event or through each listed entity's own event, with no filter on the sound itself.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
#endregion

// A trigger that checks if a unit hears a sound.
public class UnitEventTriggerHearsSound : UnitEventTriggerBase
{
    public UnitEventTriggerHearsSound() { }

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();

        GlobalEventsManager.Instance.onSoundHeard.AddListener(HearsSound);
    }

    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
        foreach (Entity ent in _entities)
        {
            if (ent != null)

            {
                // The sound's source, tile and type are dropped; only the entity captured from the
                // loop is passed on, so any sound it hears fires.
                ent.Events.onSoundHeard.AddListener(
                (GameObject x, Tile y, HearingSystem.SoundType z) =>
                {
                    HearsSound(ent);
                }
                );
            }
            else if (uet != null)
            {
                Debug.LogError("UnitEventTrigger on gameobject: " + uet.transform.name + " has a blank entry");
            }
        }
    }

    public void HearsSound(Entity _ent)
    {
        if (uet.AllowTrigger)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
