using System;
using Solnelix;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    /// <summary>
    /// The level side of the host: points the mouse at a unit or a tile through the main camera
    /// and presses a mouse button, so the game's own hover, select and command code runs.
    /// </summary>
    public static class WorldCommands
    {
        /// <summary>Clicks the object named _name (a unit, usually) with mouse button _button (0 select, 1 command).</summary>
        public static bool Select(string _name, int _button = 0)
        {
            GameObject target = GameObject.Find(_name);
            if (target == null) { Console.WriteLine("Nothing named " + _name); return false; }
            // A unit is clicked high on its body (its pick volume, while it has one), so a unit standing in front doesn't take the click.
            float height = 0.5f;
            if (target.GetComponent<Entity>() != null)
                foreach (Collider c in target.GetComponentsInChildren<Collider>()) if (c.enabled) height = Mathf.Max(height, c.bounds.max.y - target.transform.position.y - 0.4f);
            ClickAt(target.transform.position + Vector3.up * height, _button);
            return true;
        }

        /// <summary>Clicks the tile at grid cell (_x, _z) with mouse button _button (0 select, 1 command).</summary>
        public static bool Tile(string _x, string _z, int _button)
        {
            if (!int.TryParse(_x, out int x) || !int.TryParse(_z, out int z) || Grid.Instance == null) return false;
            Vector3 centre = Grid.Instance.GetPositionFromGridSpace(new IntVector2(x, z));
            Tile tile = Grid.Instance.GetGridObject<Tile>(centre);
            // The pick boxes of the units standing in front of the tile are set aside for the
            // click, as a player aims past a unit at the floor behind it.
            var aside = new System.Collections.Generic.List<Collider>();
            for (int i = 0; i < 4 && tile != null && Physics.Raycast(Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(centre)), out RaycastHit hit, 100f)
                && hit.collider.GetComponentInParent<Tile>() != tile && hit.collider.GetComponentInParent<Entity>() != null; i++)
            {
                hit.collider.enabled = false;
                aside.Add(hit.collider);
            }
            ClickAt(centre, _button);
            aside.ForEach(c => c.enabled = true);
            if (_button == 1 && tile != null && tile.TileFOW.FOWState == TileVisibilityState.Blackout && !TurnManager.IsSomeoneDoingSomething)
                Console.WriteLine("[fog] tile " + x + "," + z + " is in Blackout: nobody goes there");
            return true;
        }

        /// <summary>Points the mouse at _world through the main camera and clicks mouse button _button there.</summary>
        internal static void ClickAt(Vector3 _world, int _button)
        {
            EventSystem.current?.SetPointerOver(null);
            if (Camera.main == null) { Console.WriteLine("(the game's cameras are off, as while a movie plays: nothing to click)"); return; }
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(_world));
            EngineLoop.Step(1f / 30f);
            Input.Tap(KeyCode.Mouse0 + _button);
            EngineLoop.Run(3, 1f / 30f);
        }
    }
}
