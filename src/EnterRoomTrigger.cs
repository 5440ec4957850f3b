using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;

[AddComponentMenu("Triggers/Enter Room Trigger")]
public class EnterRoomTrigger : Trigger
{
    public enum TriggerMode
    {
        AnyUnit, SpecificUnit
    }

    [Inspect]
    public Room room;

    [Inspect(-10)]
    [SerializeField]
    private TriggerMode mode = TriggerMode.AnyUnit;
    /// <summary>
    /// Only entities whose turn matches this type can fire the trigger.
    /// </summary>
    [Inspect]
    public TurnManager.TurnType turnType = TurnManager.TurnType.Alien;
    [Inspect("IsSpecificUnitMode", -5)]
    [SerializeField]
    private string unitType = string.Empty;
    [Inspect]
    [SerializeField]
    [Tooltip("Entities with any of these labels will not activate this trigger.")]
    private List<string> ignoreLabels = new List<string>();
    [Inspect]
    [SerializeField]
    bool cancelMovementOnTrigger = true;

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        // Subscribes only if the trigger has not fired yet at load.
        if (!Triggered)
            GlobalEventsManager.Instance.onEntityReachedTile += OnUnitMove;
    }
    
    public void OnUnitMove(Entity _ent, Tile _fromTile, Tile _toTile)
    {
        if (TriggerTest(_ent, _fromTile, _toTile))
        {
            // A one-shot trigger unsubscribes before firing, so later moves are not tested.
            if (!repeatingTrigger)
                GlobalEventsManager.Instance.onEntityReachedTile -= OnUnitMove;
            SetOffTrigger();

            // Stops every moving entity, not just the one that entered.
            if (cancelMovementOnTrigger)
                foreach (Entity ent in LifeformManager.Instance.MovingEntities)
                    ent.Movement.CancelMovement();
        }
    }

    /// <summary>
    /// Tests if rather or not to trigger this.
    /// </summary>
    /// <param name="_ent"></param>
    /// <param name="_from"></param>
    /// <param name="_to"></param>
    /// <returns></returns>
    private bool TriggerTest(Entity _ent, Tile _from, Tile _to)
    {
        if (!enabled || !gameObject.activeInHierarchy)
            return false;

        //Exit if triggered.
        if (Triggered)
            return false;

        //Return false if wrong turn type.
        if(_ent.Turn != turnType)
            return false;

        //Return false if not moving to selected tile.
        if (_to.CurrentRoom != room)
            return false;

        for (int i = 0; i < ignoreLabels.Count; i++)
            if (_ent.HasLabel(ignoreLabels[i]))
                return false;

        //Return if everything is hunky dory.
        if (mode == TriggerMode.AnyUnit)
            return true;

        //Returns if true if unit type is matching.
        if (mode == TriggerMode.SpecificUnit && _ent.HasLabel(unitType))
            return true;

        return false;
    }

    /// <summary>
    /// Display condition
    /// </summary>
    /// <returns></returns>
    private bool IsSpecificUnitMode()
    {
        return mode == TriggerMode.SpecificUnit;
    }
}
