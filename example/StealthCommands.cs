using System;
using Game;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The stealth side of the host: right-clicks a hiding spot (the selected unit walks to it and
    /// hides; from inside a vent, another vent of its system is crawled to) or a door (the unit
    /// beside it opens it), and lists them. Leaving a spot is a right-click on a tile ("move X Z"),
    /// as the game does it.
    /// </summary>
    public static class StealthCommands
    {
        const float FrameTime = 1f / 30f;

        /// <summary>Right-clicks the hiding spot named _name: the selected unit's command, then the frames until it is done.</summary>
        public static bool Hide(string _name)
        {
            GameObject target = GameObject.Find(_name);
            if (target == null || target.GetComponent<HidingSpot>() == null)
            {
                Console.WriteLine("No hiding spot named " + _name + " (spots lists them)");
                return false;
            }
            if (!WorldCommands.Select(_name, 1)) return false;
            UnitCommands.Settle();
            if (target.GetComponent<HidingSpot>().Occupier == null)
                Console.WriteLine("Nobody got into " + _name + " (out of reach or AP, taken, or not the selected unit's turn)");
            return true;
        }

        /// <summary>
        /// Right-clicks the door named _name (the selected unit's command: it opens the door it
        /// stands beside), aiming at the top of its leaf, which shows above a unit standing in
        /// front of it, then steps the frames until it has slid open.
        /// </summary>
        public static bool Open(string _name)
        {
            GameObject target = GameObject.Find(_name);
            Door door = target != null ? target.GetComponent<Door>() : null;
            Collider leaf = door != null && door.doorObject != null ? door.doorObject.GetComponent<Collider>() : null;
            if (leaf == null)
            {
                Console.WriteLine("No door named " + _name);
                return false;
            }
            Bounds box = leaf.bounds;
            WorldCommands.ClickAt(box.center + Vector3.up * box.extents.y * 0.8f, 1);
            for (int i = 0; i < 90 && door.CurrentState == Door.DoorState.Opening; i++)
                EngineLoop.Step(FrameTime);
            Console.WriteLine("[door] " + _name + " " + door.CurrentState + (door.IsLocked ? ", locked: it does not open" : ""));
            return true;
        }

        /// <summary>
        /// Prints each hiding spot (its kind, the tile it is entered from, who is in it and, for a
        /// vent, where it leads) and each door (its tiles and whether it is open).
        /// </summary>
        public static void List()
        {
            int shown = 0;
            foreach (HidingSpot spot in UnityEngine.Object.FindObjectsOfType<HidingSpot>())
            {
                Tile outside = Grid.Instance != null ? spot.ExternalTile : null;
                string line = "  " + spot.name + " (" + spot.SpotType + ")"
                    + (outside != null ? ", entered from tile " + outside.gridObject.x + "," + outside.gridObject.z : "")
                    + ", " + (spot.Occupier != null ? spot.Occupier.name + " inside" : "empty");
                Vent vent = spot.GetComponent<Vent>();
                if (vent != null && vent.Connections != null)
                {
                    var others = vent.Connections.FindAll(c => c.otherHidingSpot != null && c.otherHidingSpot != spot).ConvertAll(c => c.otherHidingSpot.name);
                    if (others.Count > 0) line += ", crawls to " + string.Join(", ", others) + " (" + Game.Vent.CalculateVentAPCost() + " AP)";
                }
                Console.WriteLine(line);
                shown++;
            }
            foreach (Door door in UnityEngine.Object.FindObjectsOfType<Door>())
            {
                Tile a = door.sideA.Count > 0 ? door.sideA[0].tile : null, b = door.sideB.Count > 0 ? door.sideB[0].tile : null;
                Console.WriteLine("  " + door.name + " (door" + (a != null && b != null ? " between tiles " + a.gridObject.x + "," + a.gridObject.z + " and " + b.gridObject.x + "," + b.gridObject.z : "")
                    + "), " + door.CurrentState + (door.IsLocked ? ", locked" : ""));
                shown++;
            }
            if (shown == 0) Console.WriteLine("(no hiding spots or doors here)");
        }
    }
}
