// Stand-in for Unity's input (UnityEngine.InputLegacyModule): key codes and the Input class. There is
// no keyboard or mouse: the state is what code sets with the Set* methods (the tests do), and the
// Down/Up edges are computed per frame by PlayerLoop.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// State comes only from the Set methods, not from devices; BeginFrame snapshots the held keys,
    /// and Down/Up compare that snapshot with the previous one.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Plus = 43, Minus = 45, Equals = 61,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Frame = new HashSet<KeyCode>(), s_Prev = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        /// <summary>
        /// Fixed true here; Unity reports whether a mouse is present.
        /// </summary>
        public static bool mousePresent => true;

        /// <summary>Presses or releases a key (or a mouse button as Mouse0..Mouse2) from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down) { if (down) s_Held.Add(key); else s_Held.Remove(key); }
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        internal static void BeginFrame()
        {
            s_Prev = s_Frame;
            s_Frame = new HashSet<KeyCode>(s_Held);
        }

        public static bool GetKey(KeyCode key) => s_Frame.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Frame.Contains(key) && !s_Prev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Frame.Contains(key) && s_Prev.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKey => s_Frame.Count > 0;
        public static bool anyKeyDown { get { foreach (var k in s_Frame) if (!s_Prev.Contains(k)) return true; return false; } }
        /// <summary>
        /// An unset axis gives 0 here; Unity throws for an axis not set up.
        /// </summary>
        public static float GetAxis(string axisName) =>
            axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y * 0.1f : s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
    }
}
