// Stand-in for UnityEngine.Input: keys that the host presses and releases; GetKeyDown holds for the frame the key went down.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Comma, Period, Alpha0, Alpha1, Alpha2, Alpha3, A, B, C, D, E, H, Q, S, W,
        UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown, Delete,
        RightShift, LeftShift, RightControl, LeftControl
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }

        /// <summary>Stand-in only: the host presses a key; it reads as down during the next frame.</summary>
        public static void Press(KeyCode key) { if (s_held.Add(key)) s_down.Add(key); }

        /// <summary>Stand-in only: the host releases a key.</summary>
        public static void Release(KeyCode key) { s_held.Remove(key); }

        internal static void EndFrame() { s_down.Clear(); }
        internal static void Reset() { s_held.Clear(); s_down.Clear(); }
    }
}
