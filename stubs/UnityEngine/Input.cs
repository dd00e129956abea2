// Stand-in for the Unity engine (UnityEngine): Input, fed by the host each frame (keys, mouse, touches, axes, buttons).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsNow = new HashSet<string>(), buttonsBefore = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] mouseNow = new bool[3], mouseBefore = new bool[3];
        static readonly List<Touch> touchList = new List<Touch>();

        /// <summary>
        /// Settable here for the host, while Unity's mousePosition is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Always true here, unlike Unity, where it depends on the device.
        /// </summary>
        public static bool touchSupported { get { return true; } }

        // ---- read by the game ----
        public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keysNow.Contains(key) && keysBefore.Contains(key); }
        public static bool anyKey { get { return keysNow.Count > 0 || mouseNow[0] || mouseNow[1] || mouseNow[2]; } }
        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode k in keysNow) if (!keysBefore.Contains(k)) return true;
                for (int i = 0; i < 3; i++) if (mouseNow[i] && !mouseBefore[i]) return true;
                return false;
            }
        }

        public static bool GetMouseButton(int button) { return mouseNow[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseNow[button] && !mouseBefore[button]; }
        public static bool GetMouseButtonUp(int button) { return !mouseNow[button] && mouseBefore[button]; }

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchList.Count) throw new ArgumentException("Index out of bounds.");
            return touchList[index];
        }

        /// <summary>
        /// An axis that was never set gives 0 here, unlike Unity, which throws for an axis name
        /// missing from its input settings; GetButton likewise gives false for unknown names.
        /// </summary>
        public static float GetAxisRaw(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        /// <summary>
        /// No smoothing is applied here: GetAxis returns the raw value, while Unity eases keyboard
        /// and joystick axes by their sensitivity and gravity settings.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
        public static bool GetButton(string buttonName) { return buttonsNow.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return buttonsNow.Contains(buttonName) && !buttonsBefore.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return !buttonsNow.Contains(buttonName) && buttonsBefore.Contains(buttonName); }

        internal static void Reset()
        {
            keysNow.Clear(); keysBefore.Clear(); buttonsNow.Clear(); buttonsBefore.Clear();
            axes.Clear(); touchList.Clear();
            for (int i = 0; i < 3; i++) mouseNow[i] = mouseBefore[i] = false;
        }

        // ---- fed by the host ----
        public static void SetKey(KeyCode key, bool down) { if (down) keysNow.Add(key); else keysNow.Remove(key); }
        public static void SetMouseButton(int button, bool down) { mouseNow[button] = down; }
        public static void SetMousePosition(float x, float y) { mousePosition = new Vector3(x, y, 0f); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetButton(string buttonName, bool down) { if (down) buttonsNow.Add(buttonName); else buttonsNow.Remove(buttonName); }

        // A finger down at (x, y) in screen pixels, origin bottom-left: Began when new, Moved when it moved.
        public static void SetTouch(int fingerId, float x, float y)
        {
            Vector2 p = new Vector2(x, y);
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            if (i < 0 || touchList[i].phase == TouchPhase.Ended || touchList[i].phase == TouchPhase.Canceled)
            {
                // tapCount is always 1 here, unlike Unity, which counts quick repeated taps.
                Touch t = new Touch { fingerId = fingerId, position = p, phase = TouchPhase.Began, tapCount = 1, deltaTime = Time.deltaTime };
                if (i < 0) touchList.Add(t); else touchList[i] = t;
                return;
            }
            Touch cur = touchList[i];
            if (cur.position != p)
            {
                cur.deltaPosition = cur.deltaPosition + (p - cur.position);
                cur.position = p;
                if (cur.phase != TouchPhase.Began) cur.phase = TouchPhase.Moved;
            }
            touchList[i] = cur;
        }
        // The finger is lifted (Ended this frame, gone the next).
        public static void ReleaseTouch(int fingerId) { EndTouch(fingerId, TouchPhase.Ended); }
        public static void CancelTouch(int fingerId) { EndTouch(fingerId, TouchPhase.Canceled); }
        static void EndTouch(int fingerId, TouchPhase phase)
        {
            int i = touchList.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            Touch cur = touchList[i];
            cur.phase = phase;
            touchList[i] = cur;
        }

        // Call after the game's frame: this frame's state becomes the previous frame's, ended touches
        // go away and the others become Stationary until moved.
        public static void NextFrame()
        {
            keysBefore.Clear();
            keysBefore.UnionWith(keysNow);
            buttonsBefore.Clear();
            buttonsBefore.UnionWith(buttonsNow);
            Array.Copy(mouseNow, mouseBefore, 3);
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touchList[i] = t;
            }
        }

        // Forgets all input (keys, mouse, touches, axes, buttons).
        public static void ResetInputAxes()
        {
            // Keys, buttons and touches stay cleared until the host sets them again, while Unity's
            // ResetInputAxes zeroes axes and buttons for one frame only.
            keysNow.Clear(); keysBefore.Clear(); buttonsNow.Clear(); buttonsBefore.Clear(); axes.Clear();
            Array.Clear(mouseNow, 0, 3); Array.Clear(mouseBefore, 0, 3);
            touchList.Clear();
        }
    }

    // Unity's own numeric values, since the code casts numbers to KeyCode.
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
        KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        F13 = 294, F14 = 295, F15 = 296,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311,
        RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
        JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
        JoystickButton10 = 340, JoystickButton11 = 341, JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344,
        JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347, JoystickButton18 = 348, JoystickButton19 = 349
    }
}
