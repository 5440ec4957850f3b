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
            ClickAt(target.transform.position + Vector3.up * 0.5f, _button);
            return true;
        }

        /// <summary>Clicks the tile at grid cell (_x, _z) with mouse button _button (0 select, 1 command).</summary>
        public static bool Tile(string _x, string _z, int _button)
        {
            if (!int.TryParse(_x, out int x) || !int.TryParse(_z, out int z) || Grid.Instance == null) return false;
            ClickAt(Grid.Instance.GetPositionFromGridSpace(new IntVector2(x, z)), _button);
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
