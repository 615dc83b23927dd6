// Stand-in for the engine's GUI passes (not Unity's code): written from the project's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs the OnGUI passes of a frame and keeps the state of the pass: where the current GUI coordinates lie
    /// (group offset and clip rect in the space before GUI.matrix, then the matrix to screen pixels, origin top
    /// left), the window being drawn, and the windows seen in the frame's Layout pass, which take the mouse from
    /// whatever lies behind them.
    /// </summary>
    internal static class GUIFrame
    {
        private struct Group
        {
            public Vector2 offset;
            public Rect clip;
            public int window;
        }

        private struct WindowInfo
        {
            public int id;
            public Rect screen;
        }

        internal static bool InPass;
        internal static bool Repainting;
        internal static bool LayingOut;
        /// <summary>The event of the pass (Event.current may be replaced by the code).</summary>
        internal static Event PassEvent;
        internal static int Depth;
        /// <summary>Id of the window whose function runs, -1 outside windows.</summary>
        internal static int Window = -1;
        internal static int DragWindow = -1;
        internal static Vector2 DragGrab;

        private static Matrix4x4 matrix = Matrix4x4.identity;
        private static Matrix4x4 inverse = Matrix4x4.identity;
        private static Vector2 offset;
        private static Rect clip;
        private static readonly Stack<Group> groups = new Stack<Group>();
        private static readonly List<WindowInfo> windows = new List<WindowInfo>();
        private static readonly HashSet<int> frontWindows = new HashSet<int>();
        private static Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
        private static GUISkin defaultSkin;

        internal static GUISkin DefaultSkin
        {
            get { return (object)defaultSkin != null ? defaultSkin : (defaultSkin = new GUISkin { name = "default" }); }
        }

        internal static Matrix4x4 Matrix
        {
            get { return matrix; }
            set
            {
                matrix = value;
                inverse = value.inverse;
            }
        }

        /// <summary>Layout, then each input event of the frame (front behaviours first, until one uses it), then Repaint (back first).</summary>
        internal static void Run(IReadOnlyList<MonoBehaviour> behaviours, Action<MonoBehaviour> invokeOnGUI)
        {
            InPass = true;
            try
            {
                windows.Clear();
                frontWindows.Clear();
                LayingOut = true;
                foreach (MonoBehaviour behaviour in behaviours.OrderByDescending(DepthOf).ToList())
                {
                    Call(behaviour, invokeOnGUI, new Event(EventType.Layout, 0, Input.MouseFromTop));
                }
                LayingOut = false;
                foreach (Event e in Input.events.ToArray())
                {
                    foreach (MonoBehaviour behaviour in behaviours.OrderBy(DepthOf).ToList())
                    {
                        if (e.type == EventType.Used)
                        {
                            break;
                        }
                        Call(behaviour, invokeOnGUI, e);
                    }
                }
                GUIRecorder.Begin();
                Repainting = true;
                foreach (MonoBehaviour behaviour in behaviours.OrderByDescending(DepthOf).ToList())
                {
                    Call(behaviour, invokeOnGUI, new Event(EventType.Repaint, 0, Input.MouseFromTop));
                }
                GUIRecorder.End();
            }
            finally
            {
                InPass = Repainting = LayingOut = false;
                PassEvent = null;
                Event.current = null;
                depths = depths.Where(pair => behaviours.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
            }
        }

        internal static void ResetState()
        {
            depths.Clear();
            windows.Clear();
            frontWindows.Clear();
            DragWindow = -1;
            defaultSkin = null;
            BeginCall();
            GUIRecorder.ResetState();
        }

        private static int DepthOf(MonoBehaviour behaviour)
        {
            int depth;
            return depths.TryGetValue(behaviour, out depth) ? depth : 0;
        }

        private static void Call(MonoBehaviour behaviour, Action<MonoBehaviour> invokeOnGUI, Event e)
        {
            BeginCall();
            Depth = DepthOf(behaviour);
            PassEvent = e;
            Event.current = e;
            invokeOnGUI(behaviour);
            depths[behaviour] = Depth;
        }

        /// <summary>Each OnGUI starts with the screen as its coordinates and the default GUI state.</summary>
        private static void BeginCall()
        {
            Matrix = Matrix4x4.identity;
            offset = new Vector2(0f, 0f);
            clip = new Rect(0f, 0f, Screen.width, Screen.height);
            groups.Clear();
            Window = -1;
            GUI.skin_ = DefaultSkin;
            GUI.color = Color.white;
            GUI.enabled = true;
            GUI.tooltip = string.Empty;
            GUILayout.Reset();
        }

        /// <summary>Enters a group, scroll view (shifted by the scroll) or window (clipped to itself alone).</summary>
        internal static void PushGroup(Rect position, float shiftX, float shiftY, bool window)
        {
            groups.Push(new Group { offset = offset, clip = clip, window = Window });
            Rect area = new Rect(offset.x + position.x, offset.y + position.y, position.width, position.height);
            clip = window ? area : Intersect(clip, area);
            offset = new Vector2(area.x - shiftX, area.y - shiftY);
        }

        internal static void PopGroup()
        {
            Group group = groups.Pop();
            offset = group.offset;
            clip = group.clip;
            Window = group.window;
        }

        internal static Vector2 ToScreen(Vector2 local)
        {
            Vector3 p = matrix.MultiplyPoint(new Vector3(offset.x + local.x, offset.y + local.y, 0f));
            return new Vector2(p.x, p.y);
        }

        internal static Vector2 ToLocal(Vector2 screen)
        {
            Vector3 p = inverse.MultiplyPoint(new Vector3(screen.x, screen.y, 0f));
            return new Vector2(p.x - offset.x, p.y - offset.y);
        }

        /// <summary>The mouse of the pass, in the current GUI coordinates.</summary>
        internal static Vector2 Mouse
        {
            get { return ToLocal(PassEvent.screenPosition); }
        }

        /// <summary>Whether a screen point falls on the rect: inside it and the clip, and not under a window in front.</summary>
        internal static bool Hit(Rect position, Vector2 screen)
        {
            Vector3 p = inverse.MultiplyPoint(new Vector3(screen.x, screen.y, 0f));
            return clip.Contains(new Vector2(p.x, p.y)) && position.Contains(new Vector2(p.x - offset.x, p.y - offset.y))
                && !Covered(screen);
        }

        private static bool Covered(Vector2 screen)
        {
            int own = Window < 0 ? -1 : windows.Count * 2;
            for (int i = 0; i < windows.Count; i++)
            {
                if (windows[i].id == Window)
                {
                    own = ZOrder(i);
                }
            }
            for (int i = 0; i < windows.Count; i++)
            {
                if (windows[i].id != Window && ZOrder(i) > own && windows[i].screen.Contains(screen))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Windows stack in the order the Layout pass drew them; those brought to front go on top.</summary>
        private static int ZOrder(int index)
        {
            return frontWindows.Contains(windows[index].id) ? windows.Count + index : index;
        }

        /// <summary>Notes a window drawn in the Layout pass (clientRect in the current coordinates).</summary>
        internal static void AddWindow(int id, Rect clientRect)
        {
            if (LayingOut)
            {
                windows.Add(new WindowInfo { id = id, screen = ScreenRect(clientRect) });
            }
        }

        internal static void BringToFront(int id)
        {
            frontWindows.Add(id);
        }

        /// <summary>The screen rect (bounding box) of the visible part of a rect, or null when it is clipped away.</summary>
        internal static Rect? Visible(Rect position)
        {
            Rect area = Intersect(clip, new Rect(offset.x + position.x, offset.y + position.y, position.width, position.height));
            if (area.width <= 0f || area.height <= 0f)
            {
                return null;
            }
            return ScreenRect(new Rect(area.x - offset.x, area.y - offset.y, area.width, area.height));
        }

        private static Rect ScreenRect(Rect position)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                Vector2 p = ToScreen(new Vector2(i % 2 == 0 ? position.x : position.xMax, i < 2 ? position.y : position.yMax));
                minX = Math.Min(minX, p.x);
                minY = Math.Min(minY, p.y);
                maxX = Math.Max(maxX, p.x);
                maxY = Math.Max(maxY, p.y);
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        private static Rect Intersect(Rect a, Rect b)
        {
            float x = Math.Max(a.x, b.x), y = Math.Max(a.y, b.y);
            return new Rect(x, y, Math.Max(0f, Math.Min(a.xMax, b.xMax) - x), Math.Max(0f, Math.Min(a.yMax, b.yMax) - y));
        }
    }
}
