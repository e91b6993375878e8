// Stand-in for UnityEngine.Input (Unity engine): reads no device; keys and mouse are up unless SetKey/SetMouseButton/SetMousePosition press them.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_LastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        // ---- stand-in controls (for the player and tests) ----
        /// <summary>Presses (true) or releases a key; GetKeyDown/GetKeyUp report it during the next frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) s_Held.Add(key);
            else s_Held.Remove(key);
        }

        /// <summary>Presses or releases mouse button 0 (left), 1 (right) or 2 (middle).</summary>
        public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);

        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in s_Held) if (!s_LastFrame.Contains(k)) s_Down.Add(k);
            foreach (KeyCode k in s_LastFrame) if (!s_Held.Contains(k)) s_Up.Add(k);
            s_LastFrame.Clear();
            s_LastFrame.UnionWith(s_Held);
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_LastFrame.Clear();
            s_Down.Clear();
            s_Up.Clear();
            mousePosition = Vector3.zero;
        }

        // ---- Unity API ----
        public static Vector3 mousePosition { get; private set; }
        public static bool anyKey => s_LastFrame.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;

        public static bool GetKey(KeyCode key) => s_LastFrame.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
                // An unknown axis name gives 0 here, while Unity throws an ArgumentException for
                // an axis that is not set up.
                default: return 0f;
            }
        }
        /// <summary>
        /// Gives the same value as GetAxisRaw, so it jumps straight between -1, 0 and 1, while
        /// Unity smooths GetAxis toward the raw value over time.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        static float Axis(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1f : 0f;

    }
}
