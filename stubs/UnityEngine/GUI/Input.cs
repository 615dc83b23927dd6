// Stand-in for UnityEngine.Input (not Unity's code): written from the project's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keyboard and mouse state, set by the host's input script or a test through the stand-in API setters.
    /// Held states last until changed; the "Up"/"Down" edges and the GUI events a setter queues last until the
    /// end of the frame (EndFrame).
    /// </summary>
    public sealed class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        private static readonly HashSet<string> buttons = new HashSet<string>();
        private static readonly HashSet<string> buttonsUp = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly bool[] mouse = new bool[7];
        private static readonly bool[] mouseDown = new bool[7];
        private static readonly bool[] mouseUp = new bool[7];
        /// <summary>Where each mouse button last went down (script coordinates); the GUI's test for a click.</summary>
        internal static readonly Vector2[] pressPosition = new Vector2[7];
        /// <summary>The GUI events of this frame, in the order the setters made them.</summary>
        internal static readonly List<Event> events = new List<Event>();
        private static Vector2 mouseFromTop;

        /// <summary>The mouse in screen pixels, origin bottom left.</summary>
        public static Vector3 mousePosition
        {
            get { return new Vector3(mouseFromTop.x, Screen.height - mouseFromTop.y, 0f); }
        }

        /// <summary>The mouse in script coordinates: pixels, origin top left.</summary>
        internal static Vector2 MouseFromTop
        {
            get { return mouseFromTop; }
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButton(string buttonName)
        {
            return buttons.Contains(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return buttonsUp.Contains(buttonName);
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return mouse[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return mouseDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return mouseUp[button];
        }

        /// <summary>Stand-in API: presses or releases a key; queues a KeyDown/KeyUp GUI event.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down == keys.Contains(key))
            {
                return;
            }
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
                keysUp.Add(key);
            }
            events.Add(new Event(down ? EventType.KeyDown : EventType.KeyUp, 0, mouseFromTop));
        }

        /// <summary>Stand-in API: presses or releases a virtual button.</summary>
        public static void SetButton(string name, bool down)
        {
            if (down)
            {
                buttons.Add(name);
            }
            else if (buttons.Remove(name))
            {
                buttonsUp.Add(name);
            }
        }

        /// <summary>Stand-in API: sets a virtual axis, held until changed.</summary>
        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        /// <summary>Stand-in API: moves the mouse (pixels, origin top left).</summary>
        public static void SetMousePosition(float x, float yFromTop)
        {
            mouseFromTop = new Vector2(x, yFromTop);
        }

        /// <summary>Stand-in API: presses or releases a mouse button at the mouse; queues a MouseDown/MouseUp GUI event.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (mouse[button] == down)
            {
                return;
            }
            mouse[button] = down;
            if (down)
            {
                mouseDown[button] = true;
                pressPosition[button] = mouseFromTop;
            }
            else
            {
                mouseUp[button] = true;
            }
            events.Add(new Event(down ? EventType.MouseDown : EventType.MouseUp, button, mouseFromTop));
        }

        internal static void EndFrame()
        {
            keysUp.Clear();
            buttonsUp.Clear();
            for (int i = 0; i < mouse.Length; i++)
            {
                mouseDown[i] = false;
                mouseUp[i] = false;
            }
            events.Clear();
        }

        internal static void ResetState()
        {
            EndFrame();
            keys.Clear();
            buttons.Clear();
            axes.Clear();
            for (int i = 0; i < mouse.Length; i++)
            {
                mouse[i] = false;
                pressPosition[i] = Vector2.zero;
            }
            mouseFromTop = Vector2.zero;
        }
    }
}
