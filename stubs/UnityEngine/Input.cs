// Stand-in for Unity's input (the Unity engine is not here): no mouse or touch input arrives, so mouse buttons read as
// up, the mouse sits at zero and there are no touches. A test may place the mouse or touches. Keys are what the host
// presses (Press): down in one frame, up in the next, Shift held around them where given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Input() { Engine.ResetHooks += () => { mousePosition = Vector3.zero; touches = new Touch[0]; held.Clear(); down.Clear(); up.Clear(); Event.current.shift = false; }; }

        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        // A key pressed for one frame and released in the next; with shift, a Shift key is held from the frame before
        // (the GUI events, OnGUI, see it after that frame's Update) until the key is up.
        internal static void Press(KeyCode key, bool shift)
        {
            if (shift) { held.Add(KeyCode.LeftShift); down.Add(KeyCode.LeftShift); Event.current.shift = true; Engine.Step(); down.Clear(); }
            held.Add(key); down.Add(key);
            Engine.Step();
            down.Clear(); held.Remove(key); up.Add(key);
            Engine.Step();
            up.Clear();
            if (shift) { held.Remove(KeyCode.LeftShift); up.Add(KeyCode.LeftShift); Event.current.shift = false; Engine.Step(); up.Clear(); }
        }

        internal static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        // Unity's default Submit button is the Return key.
        public static bool GetButtonDown(string buttonName) { return buttonName == "Submit" && down.Contains(KeyCode.Return); }
        public static float GetAxis(string axisName) { return 0f; }
    }

    // The keys the game names, with Unity's key numbers.
    public enum KeyCode
    {
        Tab = 9, Return = 13, Escape = 27,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        RightShift = 303, LeftShift = 304
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Began and Moved keep Unity's numbers.
    public enum TouchPhase { Began = 0, Moved = 1 }

    public class Event
    {
        public static Event current { get; internal set; } = new Event();

        public bool shift { get; set; }
    }
}
