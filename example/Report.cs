/*
 * Prints a line whenever something in play changes from one call to the next. First it lets
 * SaveLoadCommands print save and load changes, then it reports the turn and turn count, the
 * selected object, and each lifeform's tile, health, AP, death, hiding spot and AI alert state.
 * Each value is compared with the one kept in a static field from the previous call, so nothing
 * prints while it stays the same.
 */
using System;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>Prints what changes in the game from frame to frame: turn, selection, units' tiles and health.</summary>
    public static class Report
    {
        static TurnManager.TurnType lastTurn;
        /// <summary>
        /// Starts at -1, so the first call that finds a TurnManager prints its turn line unless the
        /// count is itself -1.
        /// </summary>
        static int lastCount = -1;
        static GameObject lastSelected;
        /// <summary>
        /// Holds the last state string printed for each entity.
        /// </summary>
        static readonly Dictionary<Entity, string> lastUnitState = new Dictionary<Entity, string>();

        public static void Frame()
        {
            SaveLoadCommands.Frame();
            TurnManager turns = TurnManager.Instance;
            if (turns != null && (turns.CurrentTurn != lastTurn || turns.TurnCount != lastCount))
            {
                lastTurn = turns.CurrentTurn;
                lastCount = turns.TurnCount;
                Console.WriteLine("[turn] " + lastTurn + " turn, turn count " + lastCount);
            }
            GameObject selected = FindInteractableObjects.Instance != null ? FindInteractableObjects.Instance.Selectable : null;
            if (selected != lastSelected)
            {
                lastSelected = selected;
                Console.WriteLine("[select] " + (selected != null ? selected.name : "nothing"));
            }
            // Found, not read through Instance, which would make a manager of its own.
            LifeformManager lifeforms = UnityEngine.Object.FindObjectOfType<LifeformManager>();
            // Without a LifeformManager, as in a menu scene, only the save, turn and selection
            // lines can print.
            if (lifeforms == null) return;
            foreach (Entity entity in lifeforms.allEntities)
            {
                if (entity == null) continue;
                Tile tile = entity.CurrentTile;
                string state = (tile != null ? "on tile " + tile.gridObject.x + "," + tile.gridObject.z : "off the grid")
                    + ", health " + entity.Health.Current.Value + ", AP " + entity.AP.Current.Value + (entity.IsAlive ? "" : ", dead")
                    + (entity.HidingSpot != null ? ", hidden in " + entity.HidingSpot.name : "")
                    + (entity.Unit != null && entity.Faction != Faction.Alien ? ", " + entity.Unit.alertState : ""); // the AI's alert state
                // An entity seen for the first time has no entry, so its line always prints.
                if (lastUnitState.TryGetValue(entity, out string last) && last == state) continue;
                lastUnitState[entity] = state;
                Console.WriteLine("[unit] " + entity.name + " " + state);
            }
        }
    }
}
