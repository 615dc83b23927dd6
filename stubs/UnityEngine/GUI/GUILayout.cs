// Stand-in for UnityEngine.GUILayout (not Unity's code): written from the project's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Automatic layout, as far as the callers go: boxes stacked downwards from the top left of the OnGUI's
    /// coordinates, a vertical group indenting them by its style's padding. Sizes come from CalcSize.
    /// </summary>
    public class GUILayout
    {
        private static Vector2 cursor;
        /// <summary>Per open vertical group: the x to go back to, and the padding below it.</summary>
        private static readonly Stack<Vector2> verticals = new Stack<Vector2>();

        internal static void Reset()
        {
            cursor = new Vector2(0f, 0f);
            verticals.Clear();
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            verticals.Push(new Vector2(cursor.x, style.padding.bottom));
            cursor = new Vector2(cursor.x + style.padding.left, cursor.y + style.padding.top);
        }

        public static void EndVertical()
        {
            Vector2 vertical = verticals.Pop();
            cursor = new Vector2(vertical.x, cursor.y + vertical.y);
        }

        public static void Box(string text, params GUILayoutOption[] options)
        {
            GUIContent content = new GUIContent(text);
            Vector2 size = GUI.skin.box.CalcSize(content);
            GUI.Box(new Rect(cursor.x, cursor.y, size.x, size.y), content);
            cursor = new Vector2(cursor.x, cursor.y + size.y);
        }
    }
}
