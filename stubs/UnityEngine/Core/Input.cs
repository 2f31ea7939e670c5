// Stand-in for Unity's UnityEngine.Input, Touch and KeyCode (engine not available here); state is set through Engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, LeftShift = 304, LeftControl = 306, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static Vector3 mousePos;
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static string typed = "";
        internal static Touch[] touchList = new Touch[0];
        static readonly HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();

        public static Vector3 mousePosition { get { return mousePos; } }
        public static bool mousePresent { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetMouseButton(int button) { return held.Contains((int)KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains((int)KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains((int)KeyCode.Mouse0 + button); }
        public static bool GetKey(KeyCode key) { return held.Contains((int)key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains((int)key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains((int)key); }
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static string inputString { get { return typed; } }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        internal static void SetButton(int button, bool pressed) { SetKey((KeyCode)((int)KeyCode.Mouse0 + button), pressed); }
        // A press shows as Down (and a release as Up) during the next frame.
        internal static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add((int)key)) down.Add((int)key);
            if (!pressed && held.Remove((int)key)) up.Add((int)key);
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); typed = ""; }
        internal static void Reset() { EndFrame(); held.Clear(); axes.Clear(); touchList = new Touch[0]; mousePos = Vector3.zero; }
    }
}
