/*
 * Fires the event when the number of tiles a unit has moved this turn compares to a target in the
 * chosen way. The global path rechecks each time any entity reaches a tile. The list path rechecks
 * each time a listed entity's moved-tiles counter changes. Either way the check reads the
 * counter's current value rather than any value passed in by the event.
 */
#region "Imports"
using AdvancedInspector;
using Game;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
#endregion

// A trigger that checks how many tiles a unit has moved this turn.
[Serializable]
public class UnitEventTriggerMovedTiles : UnitEventTriggerBase
{
    /// <summary>
    /// The target number of tiles.
    /// </summary>
    [Inspect(7), SerializeField, Descriptor("Target Tiles")]
    int targetTiles;
    /// <summary>
    /// The relation of thise trigger's tiles to the number of target tiles in order for the event to trigger.
    /// </summary>
    [Inspect(8), SerializeField, Descriptor("Operator")]
    HealthValueTrigger.Operator op;

    public UnitEventTriggerMovedTiles() { }

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();
        // The two tile arguments are discarded; only the moving entity is needed to read its
        // counter.
        GlobalEventsManager.Instance.onEntityReachedTile += (Entity x, Tile y, Tile z) => TurnsCheck(x);
    }

    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
        foreach (Entity ent in _entities)
        {
            if (ent != null)
            {
                // The old and new counter values from the event are ignored, because the check
                // reads the counter itself. Null entries here are skipped without logging.
                ent.Movement.TilesMovedThisTurn.onValueChanged += (int x, int y) => TurnsCheck(ent);
            }
        }
    }

    void TurnsCheck(Entity _ent)
    {
        if (uet.AllowTrigger)
        {

            // The check runs on every change, so a passing condition can fire again: with
            // GreaterOrEqual and a target of 3, it passes at 3 and again at 4. An operator value
            // not listed here does nothing.
            switch (op)
            {
                case HealthValueTrigger.Operator.Equal:
                    if (_ent.Movement.TilesMovedThisTurn.Value == targetTiles)
                    {
                        DefaultSetOffTrigger(_ent);
                    }
                    break;
                case HealthValueTrigger.Operator.LessThan:
                    if (_ent.Movement.TilesMovedThisTurn.Value < targetTiles)
                    {
                        DefaultSetOffTrigger(_ent);
                    }
                    break;
                case HealthValueTrigger.Operator.LessOrEqual:
                    if (_ent.Movement.TilesMovedThisTurn.Value <= targetTiles)
                    {
                        DefaultSetOffTrigger(_ent);
                    }
                    break;
                case HealthValueTrigger.Operator.GreaterThan:
                    if (_ent.Movement.TilesMovedThisTurn.Value > targetTiles)
                    {
                        DefaultSetOffTrigger(_ent);
                    }
                    break;
                case HealthValueTrigger.Operator.GreaterOrEqual:
                    if (_ent.Movement.TilesMovedThisTurn.Value >= targetTiles)
                    {
                        DefaultSetOffTrigger(_ent);
                    }
                    break;
            }
        }
    }
}
