// Stand-in for UnityEngine.Input: mouse and key state fed by the player's touch, drag and back commands.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static bool[] s_Down = new bool[3];
        internal static bool[] s_Held = new bool[3];
        internal static bool[] s_Up = new bool[3];
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) => s_Down[button];
        public static bool GetMouseButton(int button) => s_Held[button];
        public static bool GetMouseButtonUp(int button) => s_Up[button];

        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        internal static void Clear()
        {
            s_Down = new bool[3];
            s_Held = new bool[3];
            s_Up = new bool[3];
            s_KeysDown.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }
}
