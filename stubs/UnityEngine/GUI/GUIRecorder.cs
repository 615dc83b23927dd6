// Stand-in API of the GUI stand-in (not Unity's code): what the GUI drew.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every control drawn in the last Repaint pass; when DumpNextFrame is set, the next Repaint also
    /// prints them, one line each, e.g. <c>Button (1040,660,200,40) "Next day" disabled</c>, and clears it.
    /// </summary>
    public static class GUIRecorder
    {
        public static bool DumpNextFrame;
        public static IReadOnlyList<GUIRecord> Controls { get; private set; } = new GUIRecord[0];

        private static List<GUIRecord> drawing = new List<GUIRecord>();

        internal static void Begin()
        {
            drawing = new List<GUIRecord>();
        }

        internal static void Add(string kind, Rect position, GUIContent content, GUIStyle style, string state)
        {
            Rect? visible = GUIFrame.Visible(position);
            if (visible == null)
            {
                return;
            }
            content = content ?? GUIContent.none;
            Texture image = content.image;
            if (image == null && string.IsNullOrEmpty(content.text) && style != null)
            {
                image = style.normal.background;
            }
            GUIRecord record = new GUIRecord
            {
                Kind = kind,
                Rect = visible.Value,
                Text = content.text ?? string.Empty,
                Image = image == null ? null : image.name,
                Tooltip = content.tooltip ?? string.Empty,
                State = state,
                Enabled = GUI.enabled,
                Color = GUI.color
            };
            drawing.Add(record);
        }

        /// <summary>The control's dump line.</summary>
        private static string Line(GUIRecord record)
        {
            Rect r = record.Rect;
            string line = string.Format(CultureInfo.InvariantCulture, "{0} ({1},{2},{3},{4})", record.Kind,
                Round(r.x), Round(r.y), Round(r.width), Round(r.height));
            if (record.Text.Length > 0 || (record.Image == null && record.Kind != "Slider"))
            {
                line += " \"" + record.Text.Replace("\n", "\\n") + "\"";
            }
            if (record.Image != null)
            {
                line += " [" + record.Image + "]";
            }
            if (record.Tooltip.Length > 0)
            {
                line += " tooltip \"" + record.Tooltip.Replace("\n", "\\n") + "\"";
            }
            if (record.State != null)
            {
                line += " " + record.State;
            }
            if (!record.Enabled)
            {
                line += " disabled";
            }
            return line;
        }

        private static double Round(float value)
        {
            return Math.Floor(value + 0.5);
        }

        internal static void End()
        {
            Controls = drawing;
            if (DumpNextFrame)
            {
                DumpNextFrame = false;
                Console.WriteLine("GUI: " + drawing.Count + " controls");
                foreach (GUIRecord record in drawing)
                {
                    Console.WriteLine("  " + Line(record));
                }
            }
        }

        internal static void ResetState()
        {
            DumpNextFrame = false;
            Controls = new GUIRecord[0];
            drawing = new List<GUIRecord>();
        }
    }
}
