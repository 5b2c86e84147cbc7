// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// Input reads the state a test or host feeds in through Press/Release, PressButton/ReleaseButton,
// SetAxis, SetMousePosition and SetJoystickNames. A press or release shows as GetKeyDown/GetKeyUp
// during the whole of the next frame to start, and only then.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Held state and the frame in which each edge is visible, per key and per virtual button.
        class State
        {
            public bool held;
            public int downFrame = -1;
            public int upFrame = -1;
        }

        static readonly Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
        static readonly Dictionary<string, State> buttons = new Dictionary<string, State>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joystickNames = new string[0];
        static Vector3 mouse;

        // ---- feeding, for tests and hosts ----

        /// <summary>Presses a key or a mouse button (Mouse0..); keyboard keys also make a KeyDown GUI event.</summary>
        public static void Press(KeyCode key)
        {
            if (Down(Get(keys, key)) && key < KeyCode.Mouse0) Event.Queue(EventType.KeyDown, key);
        }

        public static void Release(KeyCode key)
        {
            if (Up(Get(keys, key)) && key < KeyCode.Mouse0) Event.Queue(EventType.KeyUp, key);
        }

        /// <summary>Presses a virtual button of the input manager, e.g. "Xbox_Button_A".</summary>
        public static void PressButton(string name) { Down(Get(buttons, name)); }

        public static void ReleaseButton(string name) { Up(Get(buttons, name)); }

        /// <summary>Sets an axis (-1..1) until it is set again; GetAxis and GetAxisRaw read it.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }

        public static void SetMousePosition(Vector3 position) { mouse = position; }

        public static void SetJoystickNames(params string[] names) { joystickNames = names ?? new string[0]; }

        /// <summary>Releases everything and forgets all edges, axes, joysticks and queued events.</summary>
        public static void Reset()
        {
            keys.Clear();
            buttons.Clear();
            axes.Clear();
            joystickNames = new string[0];
            mouse = Vector3.zero;
            Event.ClearQueue();
        }

        // The frame in which an edge fed now is seen: the next frame to run (the frame loop counts
        // Time.frameCount up as each frame starts).
        static int EdgeFrame { get { return Time.frameCount + 1; } }

        static State Get<T>(Dictionary<T, State> map, T id)
        {
            State s;
            if (!map.TryGetValue(id, out s)) map[id] = s = new State();
            return s;
        }

        static bool Down(State s)
        {
            if (s.held) return false;
            s.held = true;
            s.downFrame = EdgeFrame;
            return true;
        }

        static bool Up(State s)
        {
            if (!s.held) return false;
            s.held = false;
            s.upFrame = EdgeFrame;
            return true;
        }

        // Held as seen in this frame: edges still waiting for the next frame don't count yet, and a
        // key pressed and released between two frames reads as held in the frame that sees both.
        static bool Held(State s)
        {
            if (s == null) return false;
            int f = Time.frameCount;
            return s.downFrame <= f && (s.held || s.upFrame > f) || s.downFrame == f && s.upFrame == f;
        }
        static bool WentDown(State s) { return s != null && s.downFrame == Time.frameCount; }
        static bool WentUp(State s) { return s != null && s.upFrame == Time.frameCount; }

        static State Find<T>(Dictionary<T, State> map, T id)
        {
            State s;
            map.TryGetValue(id, out s);
            return s;
        }

        // ---- reading, as the game calls it ----

        public static bool GetKey(KeyCode key) { return Held(Find(keys, key)); }
        static bool GetKeyDown(KeyCode key) { return WentDown(Find(keys, key)); }
        static bool GetKeyUp(KeyCode key) { return WentUp(Find(keys, key)); }

        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        public static bool GetButton(string name) { return Held(Find(buttons, name)); }
        public static bool GetButtonDown(string name) { return WentDown(Find(buttons, name)); }
        public static bool GetButtonUp(string name) { return WentUp(Find(buttons, name)); }

        public static float GetAxis(string name)
        {
            float v;
            return axes.TryGetValue(name, out v) ? v : 0f;
        }

        public static float GetAxisRaw(string name) { return GetAxis(name); }

        public static string[] GetJoystickNames() { return (string[])joystickNames.Clone(); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool anyKey
        {
            get
            {
                foreach (State s in keys.Values) if (Held(s)) return true;
                foreach (State s in buttons.Values) if (Held(s)) return true;
                return false;
            }
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (State s in keys.Values) if (WentDown(s)) return true;
                foreach (State s in buttons.Values) if (WentDown(s)) return true;
                return false;
            }
        }

        // Key names as the engine spells them ("a", "1", "up", "left shift", "f1"): the ones a binding
        // can hold, i.e. the default bindings' names and the lower-case KeyCode names (arrows without
        // "Arrow") that KeybindButton saves; an unknown name throws as in the engine.
        static Dictionary<string, KeyCode> names;

        static KeyCode KeyFromName(string name)
        {
            if (names == null)
            {
                var n = new Dictionary<string, KeyCode>();
                for (char c = 'a'; c <= 'z'; c++) n[c.ToString()] = KeyCode.A + (c - 'a');
                for (char c = '0'; c <= '9'; c++) n[c.ToString()] = KeyCode.Alpha0 + (c - '0');
                for (int i = 1; i <= 15; i++) n["f" + i] = KeyCode.F1 + (i - 1);
                string[] named = {
                    "up", "UpArrow", "down", "DownArrow", "left", "LeftArrow", "right", "RightArrow",
                    "space", "Space", "return", "Return", "escape", "Escape",
                    "backspace", "Backspace", "tab", "Tab", "delete", "Delete", "insert", "Insert",
                    "home", "Home", "end", "End", "left shift", "LeftShift",
                    "numlock", "Numlock", "pause", "Pause", "clear", "Clear", "equals", "KeypadEquals",
                };
                for (int i = 0; i < named.Length; i += 2)
                    n[named[i]] = (KeyCode)Enum.Parse(typeof(KeyCode), named[i + 1]);
                names = n;
            }
            KeyCode key;
            if (name != null && names.TryGetValue(name, out key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
