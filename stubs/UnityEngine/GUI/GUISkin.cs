// Stand-in for UnityEngine.GUISkin (not Unity's code): written from the project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A set of styles. Stand-in API: <c>new GUISkin()</c> gives the built-in styles (box, button, label, toggle,
    /// window, verticalScrollbar) with plain sizes; the host adds the project's own styles with AddStyle or
    /// customStyles, and GetStyle/FindStyle find both kinds by name.
    /// </summary>
    public sealed class GUISkin : ScriptableObject
    {
        private static readonly string[] BuiltInNames = { "box", "button", "label", "toggle", "window", "verticalScrollbar" };

        public GUISkin()
        {
            box = Make("box", new RectOffset(4, 4, 4, 4), TextAnchor.UpperCenter);
            button = Make("button", new RectOffset(6, 6, 3, 3), TextAnchor.MiddleCenter);
            label = Make("label", new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft);
            toggle = Make("toggle", new RectOffset(18, 2, 2, 2), TextAnchor.UpperLeft);
            toggle.border = new RectOffset(14, 0, 14, 0);
            toggle.fixedHeight = 20f;
            window = Make("window", new RectOffset(8, 8, 20, 8), TextAnchor.UpperCenter);
            window.border = new RectOffset(8, 8, 20, 8);
            verticalScrollbar = Make("verticalScrollbar", new RectOffset(), TextAnchor.UpperLeft);
            verticalScrollbar.fixedWidth = 16f;
        }

        public GUIStyle box { get; set; }
        public GUIStyle button { get; set; }
        public GUIStyle label { get; set; }
        public GUIStyle toggle { get; set; }
        public GUIStyle window { get; set; }
        public GUIStyle verticalScrollbar { get; set; }
        public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

        /// <summary>Stand-in API: names the style and adds it to customStyles.</summary>
        public void AddStyle(string name, GUIStyle style)
        {
            style.name = name;
            List<GUIStyle> styles = new List<GUIStyle>(customStyles);
            styles.Add(style);
            customStyles = styles.ToArray();
        }

        /// <summary>The style of that name (a built-in one by its property name), or null.</summary>
        public GUIStyle FindStyle(string styleName)
        {
            GUIStyle[] builtIn = { box, button, label, toggle, window, verticalScrollbar };
            for (int i = 0; i < builtIn.Length; i++)
            {
                if (string.Equals(BuiltInNames[i], styleName, StringComparison.OrdinalIgnoreCase))
                {
                    return builtIn[i];
                }
            }
            foreach (GUIStyle style in customStyles)
            {
                if (style != null && string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
                {
                    return style;
                }
            }
            return null;
        }

        /// <summary>The style of that name; an unknown name logs a warning and gives a plain style.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style = FindStyle(styleName);
            if (style == null)
            {
                Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
                style = new GUIStyle();
            }
            return style;
        }

        private static GUIStyle Make(string name, RectOffset padding, TextAnchor alignment)
        {
            return new GUIStyle { name = name, padding = padding, margin = new RectOffset(4, 4, 4, 4), alignment = alignment };
        }
    }
}
