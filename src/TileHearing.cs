/*
 * Passes a sound reaching this tile on to the living entities at its grid position. Each one that
 * can hear and is not the triggering entity gets its own onSoundHeard with producer, source tile
 * and type, then the global onSoundHeard.
 */
using Solnelix;
using System.Collections.Generic;
using UnityEngine;

public class TileHearing : MonoBehaviour
{
  

    public void MakeSound(GameObject _producer, Tile _source, Entity _triggeringEnt, HearingSystem.SoundType _soundType, HearingSystem.SoundRangeEnum _soundRangeEnum)
    {
        GridObject gridObject = GetComponent<GridObject>();

        Grid gridComponentInParent = GetComponentInParent<Grid>();
        // Without a parent Grid no entity is notified.
        if(gridComponentInParent != null)
        {
            List<Entity> entities = gridComponentInParent.GetGridObjectsWithComponentInParent<Entity>(gridObject.position, x =>
            {
                if (x == null)
                    return false;
                if (!x.IsAlive)
                    return false;
                return true;
            });
            // Two separate passes, so every entity's own event fires before any global one.
            entities.ForEach(x => { if (x != _triggeringEnt && x.CanHear) x.Events.onSoundHeard.Invoke(_producer, _source, _soundType); });

            entities.ForEach(x => { if (x != _triggeringEnt && x.CanHear) GlobalEventsManager.Instance.onSoundHeard.Invoke(x); });
        }
    }
}
