// Stand-in for InControl's Key and Mouse enums (the keyboard keys and mouse controls that bindings
// name), with their mapping to the stand-in engine's Input.
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        None,
        Control,
        Tab,
        Return,
        Escape,
        Minus,
        Equals,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        A, D, E, Q, S, W,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        F1,
        PadMinus,
        PadPlus
    }

    public enum Mouse
    {
        None,
        LeftButton,
        RightButton,
        MiddleButton,
        NegativeScrollWheel,
        PositiveScrollWheel
    }

    internal static class KeyMap
    {
        // Unity's codes for keys the engine stand-in's KeyCode does not name.
        const KeyCode MinusCode = (KeyCode)45;
        const KeyCode EqualsCode = (KeyCode)61;
        const KeyCode KeypadMinusCode = (KeyCode)269;
        const KeyCode KeypadPlusCode = (KeyCode)270;

        /// <summary>The engine keys that count as this key (Control is either control key).</summary>
        internal static KeyCode[] Codes(Key _key)
        {
            switch (_key)
            {
                case Key.Control: return new[] { KeyCode.LeftControl, KeyCode.RightControl };
                case Key.Tab: return new[] { KeyCode.Tab };
                case Key.Return: return new[] { KeyCode.Return };
                case Key.Escape: return new[] { KeyCode.Escape };
                case Key.Minus: return new[] { MinusCode };
                case Key.Equals: return new[] { EqualsCode };
                case Key.PadMinus: return new[] { KeypadMinusCode };
                case Key.PadPlus: return new[] { KeypadPlusCode };
                case Key.UpArrow: return new[] { KeyCode.UpArrow };
                case Key.DownArrow: return new[] { KeyCode.DownArrow };
                case Key.LeftArrow: return new[] { KeyCode.LeftArrow };
                case Key.RightArrow: return new[] { KeyCode.RightArrow };
                case Key.F1: return new[] { KeyCode.F1 };
                case Key.A: return new[] { KeyCode.A };
                case Key.D: return new[] { KeyCode.D };
                case Key.E: return new[] { KeyCode.E };
                case Key.Q: return new[] { KeyCode.Q };
                case Key.S: return new[] { KeyCode.S };
                case Key.W: return new[] { KeyCode.W };
            }
            if (_key >= Key.Key0 && _key <= Key.Key9) return new[] { KeyCode.Alpha0 + (_key - Key.Key0) };
            return new KeyCode[0];
        }

        /// <summary>Whether any of the codes is held now, or (_previousFrame) was held on the frame before.</summary>
        internal static bool Held(KeyCode[] _codes, bool _previousFrame)
        {
            foreach (KeyCode code in _codes)
            {
                bool held = _previousFrame
                    ? (Input.GetKey(code) && !Input.GetKeyDown(code)) || Input.GetKeyUp(code)
                    : Input.GetKey(code);
                if (held) return true;
            }
            return false;
        }
    }
}
