/*
 * Fires the trigger when an entity carrying the configured label reaches this object's tile,
 * optionally cancelling that entity's movement. OnPostLoad subscribes to the global tile-reached
 * event and finds the tile at this grid object's own offset. OnTrigger ignores events while
 * loading from a slot, after triggering, and when the label is empty. A non-repeating trigger
 * unsubscribes itself after firing.
 */
using UnityEngine;
using UnityEngine.Events;
using Solnelix;
using AdvancedInspector;
using Game;

[AddComponentMenu("Triggers/Tile Reached Trigger")]
[AdvancedInspector(false, false)]
[RequireComponent(typeof(GridObject))]
public class TileReachedTrigger : Trigger
{
    Tile tile;

    [Inspect(-100), SerializeField]
    string label = string.Empty;

    [Inspect(-100)]
    public bool stopMovementOnTrigger = true;

    public override void OnPostLoad()
    {
        GlobalEventsManager.Instance.onEntityReachedTile += OnTrigger;

        GridObject go = GetComponent<GridObject>();
        if (go != null)
        {
            tile = go.GetRelativeGridObjectWithComponent<Tile>(IntVector2.zero);
        }
    }

    public void OnTrigger(Entity _ent, Tile _from, Tile _to)
    {
        // An empty label means nothing can match, so the trigger never fires.
        if (tile != null && tile == _to && !LoadLevel.LoadingFromSlot && !triggered && label.Length > 0) {
            if (_ent && _ent.HasLabel(label))
            {
                if (stopMovementOnTrigger)
                {
                    // Movement is cancelled before SetOffTrigger runs, so the entity stops on the
                    // trigger tile.
                    _ent.Movement.CancelMovement();
                }
                SetOffTrigger();
                if (onUpdate != null)
                {
                    onUpdate.Invoke();
                }
                if (!repeatingTrigger)
                {
                    GlobalEventsManager.Instance.onEntityReachedTile -= OnTrigger;
                }
            }
        }
    }
}
