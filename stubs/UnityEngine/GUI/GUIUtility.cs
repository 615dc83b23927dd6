// Stand-in for UnityEngine.GUIUtility (not Unity's code): written from the project's calls.
using System;

namespace UnityEngine
{
    public class GUIUtility
    {
        /// <summary>Turns what follows by angle degrees (clockwise on screen) about the pivot (GUI coordinates).</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            double radians = angle * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            AroundPivot(pivotPoint, cos, -sin, sin, cos);
        }

        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            AroundPivot(pivotPoint, scale.x, 0f, 0f, scale.y);
        }

        /// <summary>Puts the linear map (a b / c d) about the pivot's screen point after GUI.matrix.</summary>
        private static void AroundPivot(Vector2 pivot, float a, float b, float c, float d)
        {
            Vector2 p = GUIFrame.ToScreen(pivot);
            Matrix4x4 m = Matrix4x4.identity;
            m.m00 = a;
            m.m01 = b;
            m.m10 = c;
            m.m11 = d;
            m.m03 = p.x - a * p.x - b * p.y;
            m.m13 = p.y - c * p.x - d * p.y;
            GUI.matrix = m * GUI.matrix;
        }
    }
}
