// Stand-in for UnityEngine.GUI (not Unity's code): written from the project's calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Immediate-mode controls. Nothing is drawn: in the Repaint pass each control is handed to GUIRecorder with
    /// its screen rect. A button or toggle reacts to the MouseUp of a click whose down and up both fall on it
    /// while GUI.enabled, and uses the event (its MouseDown too), so controls behind it get neither; a slider
    /// takes the value under the mouse on the MouseDown and on the MouseUp of a press that started on it.
    /// The control under the mouse sets GUI.tooltip, enabled or not.
    /// </summary>
    public class GUI
    {
        public delegate void WindowFunction(int id);

        internal static GUISkin skin_;

        public static GUISkin skin
        {
            get { return (object)skin_ != null ? skin_ : (skin_ = GUIFrame.DefaultSkin); }
            set { skin_ = (object)value != null ? value : GUIFrame.DefaultSkin; }
        }

        public static Color color { get; set; } = Color.white;
        /// <summary>Only kept: nothing is drawn.</summary>
        public static Color contentColor { get; set; }
        public static bool enabled { get; set; } = true;
        public static string tooltip { get; set; } = string.Empty;

        /// <summary>Kept per behaviour: the value it leaves orders its next passes (lower is in front).</summary>
        public static int depth
        {
            get { return GUIFrame.Depth; }
            set { GUIFrame.Depth = value; }
        }

        public static Matrix4x4 matrix
        {
            get { return GUIFrame.Matrix; }
            set { GUIFrame.Matrix = value; }
        }

        public static void BeginGroup(Rect position)
        {
            GUIFrame.PushGroup(position, 0f, 0f, false);
        }

        /// <summary>A group drawn with a background.</summary>
        public static void BeginGroup(Rect position, GUIContent content, GUIStyle style)
        {
            Draw("Group", position, content, style, null);
            GUIFrame.PushGroup(position, 0f, 0f, false);
        }

        public static void EndGroup()
        {
            GUIFrame.PopGroup();
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            return BeginScrollView(position, scrollPosition, viewRect, false, false);
        }

        /// <summary>
        /// Clips the view to position and shifts it by the scroll, kept within the content. A press or release
        /// on the vertical scrollbar (skin.verticalScrollbar.fixedWidth wide at the right, shown while the
        /// content is taller) scrolls to the same fraction of the content.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            float maxX = Math.Max(0f, viewRect.width - position.width);
            float maxY = Math.Max(0f, viewRect.height - position.height);
            float bar = skin.verticalScrollbar.fixedWidth;
            Event e = GUIFrame.PassEvent;
            if (maxY > 0f && Pressed(new Rect(position.xMax - bar, position.y, bar, position.height)))
            {
                e.Use();
                scrollPosition.y = Fraction(GUIFrame.Mouse.y - position.y, position.height, 0f) * maxY;
            }
            scrollPosition = new Vector2(Math.Min(Math.Max(scrollPosition.x, 0f), maxX), Math.Min(Math.Max(scrollPosition.y, 0f), maxY));
            GUIFrame.PushGroup(position, scrollPosition.x + viewRect.x, scrollPosition.y + viewRect.y, false);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            GUIFrame.PopGroup();
        }

        public static void Box(Rect position, GUIContent content)
        {
            Box(position, content, skin.box);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            Box(position, new GUIContent(text), style);
        }

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            Draw("Box", position, content, style, null);
        }

        public static bool Button(Rect position, string text)
        {
            return Button(position, new GUIContent(text), skin.button);
        }

        public static bool Button(Rect position, GUIContent content)
        {
            return Button(position, content, skin.button);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Button(position, new GUIContent(text), style);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            bool clicked = Clicked(position);
            Draw("Button", position, content, style, null);
            return clicked;
        }

        public static void Label(Rect position, string text)
        {
            Label(position, new GUIContent(text), skin.label);
        }

        public static void Label(Rect position, GUIContent content)
        {
            Label(position, content, skin.label);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Label(position, new GUIContent(text), style);
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            Draw("Label", position, content, style, null);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            return Toggle(position, value, new GUIContent(text), skin.toggle);
        }

        public static bool Toggle(Rect position, bool value, GUIContent content)
        {
            return Toggle(position, value, content, skin.toggle);
        }

        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
        {
            if (Clicked(position))
            {
                value = !value;
            }
            Draw("Toggle", position, content, style, value ? "on" : "off");
            return value;
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            DrawTexture(position, image, ScaleMode.StretchToFill, true);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            DrawTexture(position, image, scaleMode, true);
        }

        /// <summary>Recorded with the rect given (whatever the scale mode); a missing texture draws nothing.</summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            if (image != null && GUIFrame.Repainting)
            {
                GUIRecorder.Add("Texture", position, new GUIContent(image), null, null);
            }
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend)
        {
            DrawTexture(position, image, ScaleMode.StretchToFill, alphaBlend);
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb)
        {
            return Slider(position, value, leftValue, rightValue, slider, thumb.fixedWidth, false);
        }

        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb)
        {
            return Slider(position, value, topValue, bottomValue, slider, thumb.fixedHeight, true);
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            return Window(id, clientRect, func, new GUIContent(text));
        }

        /// <summary>
        /// Calls func at once inside the window's group (coordinates from the window's top left, clipped to it);
        /// GUI.enabled and GUI.color set in it end with it. While dragged (DragWindow) the window follows the mouse.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content)
        {
            if (!GUIFrame.InPass)
            {
                return clientRect;
            }
            if (GUIFrame.DragWindow == id)
            {
                clientRect.x = GUIFrame.Mouse.x - GUIFrame.DragGrab.x;
                clientRect.y = GUIFrame.Mouse.y - GUIFrame.DragGrab.y;
                if (!Input.GetMouseButton(0))
                {
                    GUIFrame.DragWindow = -1;
                }
            }
            GUIFrame.AddWindow(id, clientRect);
            bool wasEnabled = enabled;
            Color oldColor = color;
            GUIFrame.PushGroup(clientRect, 0f, 0f, true);
            GUIFrame.Window = id;
            try
            {
                Draw("Window", new Rect(0f, 0f, clientRect.width, clientRect.height), content, skin.window, null);
                func(id);
            }
            finally
            {
                GUIFrame.PopGroup();
                enabled = wasEnabled;
                color = oldColor;
            }
            return clientRect;
        }

        public static void BringWindowToFront(int windowID)
        {
            GUIFrame.BringToFront(windowID);
        }

        /// <summary>A press on position (window coordinates) starts dragging the window being drawn.</summary>
        public static void DragWindow(Rect position)
        {
            if (GUIFrame.Window >= 0 && Pressed(position) && GUIFrame.PassEvent.type == EventType.MouseDown)
            {
                GUIFrame.DragWindow = GUIFrame.Window;
                GUIFrame.DragGrab = GUIFrame.Mouse;
                GUIFrame.PassEvent.Use();
            }
        }

        /// <summary>Sets GUI.tooltip when the control is under the mouse, and records it in the Repaint pass.</summary>
        private static void Draw(string kind, Rect position, GUIContent content, GUIStyle style, string state)
        {
            if (!GUIFrame.InPass)
            {
                return;
            }
            if (GUIFrame.Hit(position, GUIFrame.PassEvent.screenPosition))
            {
                tooltip = content == null || content.tooltip == null ? string.Empty : content.tooltip;
            }
            if (GUIFrame.Repainting)
            {
                GUIRecorder.Add(kind, position, content, style, state);
            }
        }

        /// <summary>A MouseDown on the rect, or a MouseUp of a press that began on it, while enabled.</summary>
        private static bool Pressed(Rect position)
        {
            if (!GUIFrame.InPass || !enabled)
            {
                return false;
            }
            Event e = GUIFrame.PassEvent;
            return (e.type == EventType.MouseDown && GUIFrame.Hit(position, e.screenPosition))
                || (e.type == EventType.MouseUp && GUIFrame.Hit(position, Input.pressPosition[e.button]));
        }

        /// <summary>True on the MouseUp of a click whose down and up both fall on the rect; uses the down and the up.</summary>
        private static bool Clicked(Rect position)
        {
            if (!Pressed(position))
            {
                return false;
            }
            Event e = GUIFrame.PassEvent;
            bool clicked = e.type == EventType.MouseUp && GUIFrame.Hit(position, e.screenPosition);
            if (clicked || e.type == EventType.MouseDown)
            {
                e.Use();
            }
            return clicked;
        }

        private static float Slider(Rect position, float value, float start, float end, GUIStyle slider, float thumb, bool vertical)
        {
            if (Pressed(position))
            {
                GUIFrame.PassEvent.Use();
                float along = vertical ? GUIFrame.Mouse.y - position.y : GUIFrame.Mouse.x - position.x;
                value = start + Fraction(along, vertical ? position.height : position.width, thumb) * (end - start);
            }
            Draw("Slider", position, GUIContent.none, slider, value.ToString("0.###", CultureInfo.InvariantCulture));
            return value;
        }

        /// <summary>Where along a length (less a thumb) a point lies, from 0 to 1.</summary>
        private static float Fraction(float along, float length, float thumb)
        {
            if (thumb <= 0f || thumb >= length)
            {
                thumb = 0f;
            }
            return length - thumb <= 0f ? 0f : Math.Min(1f, Math.Max(0f, (along - 0.5f * thumb) / (length - thumb)));
        }
    }
}
