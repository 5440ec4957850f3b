// Stand-in for InControl's Key and Mouse enums (the keyboard keys and mouse controls that bindings
// name), with their mapping to the stand-in engine's Input.
using System;
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        None,
        Shift, Alt, Command, Control,
        LeftShift, LeftAlt, LeftCommand, LeftControl,
        RightShift, RightAlt, RightCommand, RightControl,
        Escape,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Backquote, Minus, Equals, Backspace, Tab,
        LeftBracket, RightBracket, Backslash, Semicolon, Quote, Return, Comma, Period, Slash, Space,
        Insert, Delete, Home, End, PageUp, PageDown,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        Pad1, Pad2, Pad3, Pad4, Pad5, Pad6, Pad7, Pad8, Pad9, Pad0,
        Numlock, PadDivide, PadMultiply, PadMinus, PadPlus, PadEnter, PadPeriod,
        Clear, PadEquals, F13, F14, F15, AltGr, CapsLock,
        ExclamationMark, Tilde, At, Hash, Dollar, Percent, Caret, Ampersand, Asterisk,
        LeftParen, RightParen, Underscore, Plus, LeftBrace, RightBrace, Pipe, Colon, DoubleQuote,
        LessThan, GreaterThan, QuestionMark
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
        /// <summary>
        /// The engine keys that count as this key: either side's for Shift, Alt, Command and
        /// Control; the keypad's for PadN and Pad*; else the engine key of the same name.
        /// </summary>
        internal static KeyCode[] Codes(Key _key)
        {
            switch (_key)
            {
                case Key.Shift: return new[] { KeyCode.LeftShift, KeyCode.RightShift };
                case Key.Alt: return new[] { KeyCode.LeftAlt, KeyCode.RightAlt };
                case Key.Command: return new[] { KeyCode.LeftCommand, KeyCode.RightCommand };
                case Key.Control: return new[] { KeyCode.LeftControl, KeyCode.RightControl };
                case Key.Backquote: return new[] { KeyCode.BackQuote };
                case Key.ExclamationMark: return new[] { KeyCode.Exclaim };
                case Key.LeftBrace: return new[] { KeyCode.LeftCurlyBracket };
                case Key.RightBrace: return new[] { KeyCode.RightCurlyBracket };
                case Key.LessThan: return new[] { KeyCode.Less };
                case Key.GreaterThan: return new[] { KeyCode.Greater };
                case Key.QuestionMark: return new[] { KeyCode.Question };
            }
            if (_key >= Key.Key0 && _key <= Key.Key9) return new[] { KeyCode.Alpha0 + (_key - Key.Key0) };
            string name = _key.ToString();
            if (name.StartsWith("Pad")) name = "Keypad" + name.Substring(3);
            return Enum.TryParse(name, out KeyCode code) ? new[] { code } : new KeyCode[0];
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
