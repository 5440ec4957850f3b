// Stand-in for UnityEngine.Input (plain engine stand-in): keys, mouse buttons, axes and the mouse
// position are fed by the host (Press/Release/SetMousePosition/SetAxis) and read by the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote, Hash, Dollar, Percent, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus,
        Comma, Minus, Period, Slash,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon, Less, Equals, Greater, Question, At,
        LeftBracket = 91, Backslash, RightBracket, Caret, Underscore, BackQuote,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe, RightCurlyBracket, Tilde, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, LeftCommand = 310, AltGr = 313,
        /// <summary>
        /// Unity's KeyCode goes on past Mouse2 with Mouse3 to Mouse6 and the joystick buttons, but
        /// this enum stops here. So GetMouseButton(3) and higher read unnamed values of Mouse0 +
        /// button.
        /// </summary>
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressQueue = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseQueue = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }

        #region Host side
        /// <summary>Presses _key at the start of the next frame; it stays held until Release.</summary>
        public static void Press(KeyCode _key) { pressQueue.Add(_key); }
        public static void Release(KeyCode _key) { releaseQueue.Add(_key); }
        /// <summary>Presses _key for the next frame and releases it on the frame after.</summary>
        public static void Tap(KeyCode _key) { Press(_key); tapped.Add(_key); }
        public static void SetMousePosition(Vector3 _position) { mousePosition = _position; }
        /// <summary>
        /// A value takes effect at once and stays until it is changed or Reset, without the
        /// sensitivity and gravity smoothing Unity applies. GetAxis gives 0 for a name that was
        /// never set, other than the scroll wheel; Unity throws an ArgumentException for an axis
        /// that is not set up.
        /// </summary>
        public static void SetAxis(string _axis, float _value) { axes[_axis] = _value; }
        public static void SetScroll(Vector2 _delta) { mouseScrollDelta = _delta; }

        static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            foreach (KeyCode k in pressQueue) if (held.Add(k)) down.Add(k);
            foreach (KeyCode k in releaseQueue) if (held.Remove(k)) up.Add(k);
            pressQueue.Clear();
            releaseQueue.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode k in tapped) if (held.Contains(k)) releaseQueue.Add(k);
            tapped.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); pressQueue.Clear(); releaseQueue.Clear(); tapped.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
        }
        #endregion

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>An axis the host set; "Mouse ScrollWheel" is otherwise the wheel's turn this frame, as the engine's default axis.</summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f; }
    }
}
