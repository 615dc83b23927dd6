// Stand-in for UnityEngine.GUIStyle (not Unity's code): written from the project's calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Look and size of a control. Nothing is drawn, so only the sizes count: CalcSize and CalcHeight use a
    /// fixed text metric of CharWidth px a character and LineHeight px a line, plus the image and the padding;
    /// fixedWidth/fixedHeight win when set.
    /// </summary>
    [Serializable]
    public sealed class GUIStyle
    {
        internal const float CharWidth = 8f;
        internal const float LineHeight = 16f;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            padding = other.padding.Copy();
            margin = other.margin.Copy();
            border = other.border.Copy();
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            alignment = other.alignment;
            imagePosition = other.imagePosition;
            contentOffset = other.contentOffset;
        }

        /// <summary>The name GUISkin.GetStyle/FindStyle look it up by.</summary>
        internal string name { get; set; } = string.Empty;
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset border { get; set; } = new RectOffset();
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public ImagePosition imagePosition { get; set; }
        public Vector2 contentOffset { get; set; }

        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = Lines(content);
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return Size(content, longest * CharWidth, lines.Length * LineHeight);
        }

        /// <summary>Height of the content wrapped to width (less the padding and the image).</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            Texture image = content == null ? null : content.image;
            float room = width - padding.horizontal - (image == null ? 0f : image.width);
            int perLine = Math.Max(1, (int)(room / CharWidth));
            int count = 0;
            foreach (string line in Lines(content))
            {
                count += Math.Max(1, (line.Length + perLine - 1) / perLine);
            }
            return Size(content, 0f, count * LineHeight).y;
        }

        /// <summary>The text's lines; none for an empty text beside an image, one empty line for no content at all.</summary>
        private static string[] Lines(GUIContent content)
        {
            string text = content == null ? null : content.text;
            if (string.IsNullOrEmpty(text))
            {
                return content != null && content.image != null ? new string[0] : new[] { string.Empty };
            }
            return text.Split('\n');
        }

        private Vector2 Size(GUIContent content, float textWidth, float textHeight)
        {
            Texture image = content == null ? null : content.image;
            float w = textWidth + (image == null ? 0f : image.width);
            float h = Math.Max(textHeight, image == null ? 0f : image.height);
            return new Vector2(fixedWidth > 0f ? fixedWidth : w + padding.horizontal,
                fixedHeight > 0f ? fixedHeight : h + padding.vertical);
        }
    }
}
