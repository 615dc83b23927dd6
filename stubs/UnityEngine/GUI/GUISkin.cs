// Stand-in for UnityEngine.GUISkin (not Unity's code): written from the project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A set of styles. Stand-in API: <c>new GUISkin()</c> gives the built-in styles (box, button, label, toggle,
    /// window, verticalScrollbar) with plain sizes; the host adds the project's own styles with AddStyle, and
    /// GetStyle/FindStyle find both kinds by name.
    /// </summary>
    public sealed class GUISkin : ScriptableObject
    {
        /// <summary>The built-in styles, then the added ones.</summary>
        private readonly List<GUIStyle> styles = new List<GUIStyle>();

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

        public GUIStyle box { get; }
        public GUIStyle button { get; }
        public GUIStyle label { get; }
        public GUIStyle toggle { get; }
        public GUIStyle window { get; }
        public GUIStyle verticalScrollbar { get; }

        /// <summary>Stand-in API: names the style and adds it.</summary>
        public void AddStyle(string name, GUIStyle style)
        {
            style.name = name;
            styles.Add(style);
        }

        /// <summary>The style of that name, or null.</summary>
        public GUIStyle FindStyle(string styleName)
        {
            return styles.Find(style => string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase));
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

        private GUIStyle Make(string name, RectOffset padding, TextAnchor alignment)
        {
            GUIStyle style = new GUIStyle { padding = padding, margin = new RectOffset(4, 4, 4, 4), alignment = alignment };
            AddStyle(name, style);
            return style;
        }
    }
}
