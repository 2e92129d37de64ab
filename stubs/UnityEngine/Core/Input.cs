// Stand-in for UnityEngine's Input, KeyCode and Touch (engine core, see README): the host sets the device state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Input reads only the state the host sets through SetKey, SetMouse, SetAxis, SetTouches and
    /// SetAcceleration, and EndFrame copies keys and axes as the previous frame's state, so Down
    /// and Up queries compare against the state at the end of the last frame. Axes are not smoothed
    /// as in Unity: GetAxis returns a host-set value, or -1, 0 or 1 from the arrow and WASD keys.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Delete = 127,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        F13 = 294,
        F14 = 295,
        F15 = 296,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Percent = 37,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        LeftCurlyBracket = 123,
        Pipe = 124,
        RightCurlyBracket = 125,
        Tilde = 126,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        RightApple = 309,
        LeftCommand = 310,
        LeftApple = 310,
        LeftWindows = 311,
        RightWindows = 312,
        AltGr = 313,
        Help = 315,
        Print = 316,
        SysReq = 317,
        Break = 318,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton2 = 332,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335,
        JoystickButton6 = 336,
        JoystickButton7 = 337,
        JoystickButton8 = 338,
        JoystickButton9 = 339,
        JoystickButton10 = 340,
        JoystickButton11 = 341,
        JoystickButton12 = 342,
        JoystickButton13 = 343,
        JoystickButton14 = 344,
        JoystickButton15 = 345,
        JoystickButton16 = 346,
        JoystickButton17 = 347,
        JoystickButton18 = 348,
        JoystickButton19 = 349
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }
    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public TouchType type { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>(), s_PrevAxes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];

        // ---------- host setters ----------
        public static void SetKey(KeyCode key, bool down) { if (down) s_Keys.Add(key); else s_Keys.Remove(key); }
        public static void SetTouches(params Touch[] t) => s_Touches = t ?? new Touch[0];
        public static void SetMouse(int button, bool down, Vector3 position)
        {
            mousePosition = position;
            if (button >= 0 && button <= 6) SetKey(KeyCode.Mouse0 + button, down);
        }
        public static void SetAxis(string name, float v) => s_Axes[name] = v;
        public static void SetAcceleration(Vector3 v) => acceleration = v;
        public static void ClearAll()
        {
            s_Keys.Clear(); s_PrevKeys.Clear(); s_Axes.Clear(); s_PrevAxes.Clear();
            s_Touches = new Touch[0]; mousePosition = Vector3.zero; acceleration = new Vector3(0, 0, -1f);
        }
        internal static void EndFrame()
        {
            s_PrevKeys.Clear(); s_PrevKeys.UnionWith(s_Keys);
            s_PrevAxes.Clear(); foreach (var kv in s_Axes) s_PrevAxes[kv.Key] = kv.Value;
        }

        // ---------- keys ----------
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_PrevKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Keys.Contains(key) && s_PrevKeys.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));
        public static bool anyKey => s_Keys.Count > 0 || s_Touches.Length > 0;
        public static bool anyKeyDown => s_Keys.Any(k => !s_PrevKeys.Contains(k));
        /// <summary>
        /// Always empty here, where Unity returns the characters typed this frame.
        /// </summary>
        public static string inputString => "";
        static KeyCode KeyFromName(string name)
        {
            string n = name.Trim().ToLowerInvariant();
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": case "return": return KeyCode.Return;
                case "esc": case "escape": return KeyCode.Escape;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left cmd": return KeyCode.LeftCommand;
                case "right cmd": return KeyCode.RightCommand;
                case "[+]": return KeyCode.KeypadPlus;
                case "[-]": return KeyCode.KeypadMinus;
                case "[*]": return KeyCode.KeypadMultiply;
                case "[/]": return KeyCode.KeypadDivide;
                case "[.]": return KeyCode.KeypadPeriod;
                case "enter [keypad]": return KeyCode.KeypadEnter;
            }
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb)) return KeyCode.Mouse0 + mb;
            if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ---------- buttons and axes (the engine's default input settings) ----------
        static KeyCode[] ButtonKeys(string name)
        {
            switch (name)
            {
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0, KeyCode.JoystickButton0 };
                case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1, KeyCode.JoystickButton1 };
                case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2, KeyCode.JoystickButton2 };
                case "Jump": return new[] { KeyCode.Space, KeyCode.JoystickButton3 };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 };
                case "Cancel": return new[] { KeyCode.Escape, KeyCode.JoystickButton1 };
                default: return new KeyCode[0];
            }
        }
        static bool Button(string name, HashSet<KeyCode> keys, Dictionary<string, float> axes) =>
            ButtonKeys(name).Any(keys.Contains) || (axes.TryGetValue(name, out var v) && v != 0f) || Axis(name, keys, axes) != 0f;
        public static bool GetButton(string name) => Button(name, s_Keys, s_Axes);
        public static bool GetButtonDown(string name) => Button(name, s_Keys, s_Axes) && !Button(name, s_PrevKeys, s_PrevAxes);
        public static bool GetButtonUp(string name) => !Button(name, s_Keys, s_Axes) && Button(name, s_PrevKeys, s_PrevAxes);
        static float Axis(string name, HashSet<KeyCode> keys, Dictionary<string, float> axes)
        {
            if (axes.TryGetValue(name, out var v)) return v;
            float Pair(KeyCode neg, KeyCode neg2, KeyCode pos, KeyCode pos2) =>
                (keys.Contains(pos) || keys.Contains(pos2) ? 1f : 0f) - (keys.Contains(neg) || keys.Contains(neg2) ? 1f : 0f);
            switch (name)
            {
                case "Horizontal": return Pair(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
                case "Vertical": return Pair(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
                default: return 0f;
            }
        }
        public static float GetAxis(string name) => Axis(name, s_Keys, s_Axes);
        /// <summary>
        /// Unlike Unity, which returns a joystick axis unrounded, a host-set fraction is rounded
        /// away from zero here: SetAxis("Horizontal", 0.3f) makes GetAxisRaw give 1 and -0.3f gives
        /// -1.
        /// </summary>
        public static float GetAxisRaw(string name) { float v = Axis(name, s_Keys, s_Axes); return v > 0 ? Mathf.Ceil(v) : Mathf.Floor(v); }
        public static string[] GetJoystickNames() => new string[0];
        /// <summary>
        /// Unity zeroes axes and buttons for one frame only; this clears the host-set keys and axes
        /// until the host sets them again, while the previous-frame state is kept.
        /// </summary>
        public static void ResetInputAxes() { s_Axes.Clear(); s_Keys.Clear(); }

        // ---------- mouse ----------
        // Where simulateMouseWithTouches is set, the mouse follows the first touch: its button 0 is
        // held while that touch lasts, pressed when it begins and released when it ends.
        static bool Simulated => simulateMouseWithTouches && s_Touches.Length > 0;
        static bool FirstTouchIn(params TouchPhase[] phases) => Simulated && phases.Contains(s_Touches[0].phase);
        static Vector3 s_MousePosition;
        public static Vector3 mousePosition { get => Simulated ? (Vector3)s_Touches[0].position : s_MousePosition; private set => s_MousePosition = value; }
        public static Vector2 mouseScrollDelta => new Vector2(0, GetAxis("Mouse ScrollWheel"));
        public static bool mousePresent => true;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button) || (button == 0 && FirstTouchIn(TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary));
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button) || (button == 0 && FirstTouchIn(TouchPhase.Began));
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button) || (button == 0 && FirstTouchIn(TouchPhase.Ended, TouchPhase.Canceled));

        // ---------- touch and sensors ----------
        public static int touchCount => s_Touches.Length;
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Touch GetTouch(int index) => s_Touches[index];
        public static bool touchSupported => true;
        public static bool touchPressureSupported => false;
        public static bool stylusTouchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 acceleration { get; private set; } = new Vector3(0, 0, -1f);
        public static int accelerationEventCount => 1;
        /// <summary>
        /// A fixed value here, where Unity reports the device's actual orientation.
        /// </summary>
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Portrait;
    }
}
