// Stand-in for InControl's binding sources: what an action is bound to (a key or key combination,
// a mouse button or the scroll wheel), read from the stand-in engine's Input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public abstract class BindingSource : InputControlSource, IEquatable<BindingSource>
    {
        public abstract string Name { get; }

        /// <summary>The value now (0 to 1), or (_previousFrame) on the frame before where Input can tell.</summary>
        internal abstract float Read(bool _previousFrame);

        /// <summary>The text Save writes for this binding and Parse reads back.</summary>
        internal abstract string Saved { get; }

        public float GetValue(InputDevice inputDevice) { return Read(false); }
        public bool GetState(InputDevice inputDevice) { return Read(false) > 0f; }

        public bool Equals(BindingSource other) { return other != null && other.GetType() == GetType() && other.Saved == Saved; }
        public override bool Equals(object obj) { return Equals(obj as BindingSource); }
        public override int GetHashCode() { return Saved.GetHashCode(); }
        public override string ToString() { return Name; }

        /// <summary>Reads a binding that Saved wrote ("Key:Control+A", "Mouse:LeftButton"); null if it names none.</summary>
        internal static BindingSource Parse(string _text)
        {
            int colon = _text.IndexOf(':');
            if (colon < 0) return null;
            string kind = _text.Substring(0, colon);
            string value = _text.Substring(colon + 1);
            if (kind == "Key")
            {
                var keys = new List<Key>();
                foreach (string name in value.Split('+'))
                {
                    if (!Enum.TryParse(name, out Key key) || !Enum.IsDefined(typeof(Key), key) || key == Key.None) return null;
                    keys.Add(key);
                }
                return keys.Count == 0 ? null : new KeyBindingSource(keys.ToArray());
            }
            if (kind == "Mouse" && Enum.TryParse(value, out Mouse mouse) && Enum.IsDefined(typeof(Mouse), mouse) && mouse != Mouse.None)
            {
                return new MouseBindingSource(mouse);
            }
            return null;
        }
    }

    /// <summary>A key, or a combination of keys that must all be held.</summary>
    public class KeyBindingSource : BindingSource
    {
        readonly Key[] keys;

        public KeyBindingSource(params Key[] _keys)
        {
            keys = _keys.Distinct().ToArray();
        }

        public override string Name { get { return string.Join(" + ", keys.Select(k => k.ToString())); } }
        internal override string Saved { get { return "Key:" + string.Join("+", keys.OrderBy(k => k).Select(k => k.ToString())); } }

        internal override float Read(bool _previousFrame)
        {
            if (keys.Length == 0) return 0f;
            foreach (Key key in keys)
            {
                if (!KeyMap.Held(KeyMap.Codes(key), _previousFrame)) return 0f;
            }
            return 1f;
        }
    }

    /// <summary>A mouse button, or one direction of the scroll wheel.</summary>
    public class MouseBindingSource : BindingSource
    {
        readonly Mouse control;

        public MouseBindingSource(Mouse _control)
        {
            control = _control;
        }

        public override string Name { get { return control.ToString(); } }
        internal override string Saved { get { return "Mouse:" + control; } }

        /// <summary>Buttons are 0 or 1; a scroll direction is the wheel's movement this frame that way, up to 1 (Input keeps no earlier movement, so 0 for the frame before).</summary>
        internal override float Read(bool _previousFrame)
        {
            switch (control)
            {
                case Mouse.LeftButton: return KeyMap.Held(new[] { KeyCode.Mouse0 }, _previousFrame) ? 1f : 0f;
                case Mouse.RightButton: return KeyMap.Held(new[] { KeyCode.Mouse1 }, _previousFrame) ? 1f : 0f;
                case Mouse.MiddleButton: return KeyMap.Held(new[] { KeyCode.Mouse2 }, _previousFrame) ? 1f : 0f;
                case Mouse.PositiveScrollWheel: return _previousFrame ? 0f : Mathf.Clamp01(Input.mouseScrollDelta.y);
                case Mouse.NegativeScrollWheel: return _previousFrame ? 0f : Mathf.Clamp01(-Input.mouseScrollDelta.y);
            }
            return 0f;
        }
    }
}
