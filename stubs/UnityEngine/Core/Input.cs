// Part of the stand-in for the Unity engine: Input (pointer, keys and a touch's pressure set by the host), KeyCode, Touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323
    }

    public struct Touch
    {
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
    }

    public static class Input
    {
        private static readonly bool[] s_Held = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
        private static float? s_Pressure;

        public static Vector3 mousePosition { get; private set; }
        // A device that measures pressure; a touch is down only while the host holds one with a pressure.
        public static bool touchPressureSupported { get { return true; } }
        /// <summary>
        /// At most one touch exists here, standing for the pressure set through SetTouch, while
        /// Unity reports every finger on the screen.
        /// </summary>
        public static int touchCount { get { return s_Pressure.HasValue ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            if (index >= touchCount)
            {
                throw new UnityException("Index out of bounds.");
            }
            return new Touch { pressure = s_Pressure.Value, maximumPossiblePressure = 1f };
        }

        public static bool GetMouseButton(int button) { return s_Held[button]; }
        public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
        public static bool GetMouseButtonUp(int button) { return s_Up[button]; }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) s_Down[i] = s_Up[i] = false;
            s_KeysUp.Clear();
        }
        internal static void Reset()
        {
            BeginFrame();
            for (int i = 0; i < 3; i++) s_Held[i] = false;
            s_Keys.Clear();
            s_Pressure = null;
            mousePosition = Vector3.zero;
        }
        internal static void SetTouch(float? pressure) { s_Pressure = pressure; }
        internal static void SetButton(int button, Vector2 pos, bool down)
        {
            mousePosition = new Vector3(pos.x, pos.y, 0f);
            if (down) { s_Down[button] = !s_Held[button]; s_Held[button] = true; }
            else { s_Up[button] = s_Held[button]; s_Held[button] = false; }
        }
        internal static void SetKey(KeyCode key, bool down)
        {
            if (down) s_Keys.Add(key);
            else { s_Keys.Remove(key); s_KeysUp.Add(key); }
        }
    }
}
