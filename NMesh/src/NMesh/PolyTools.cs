using UnityEngine;

namespace NMesh
{
    /// <summary>
    /// Geometry helpers and gizmo drawing for the mesh.
    /// </summary>
    public static class PolyTools
    {
        private static Color previousColor;

        /// <summary>
        /// Sets result to the point of segment ab nearest to point.
        /// </summary>
        public static void PointToLineSegment(out Vector3 result, Vector3 point, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float sqrLength = ab.sqrMagnitude;
            float t = (sqrLength > 0f) ? Mathf.Clamp01(Vector3.Dot(point - a, ab) / sqrLength) : 0f;
            result = a + ab * t;
        }

        /// <summary>
        /// True when every corner turns the same way (straight corners allowed).
        /// </summary>
        public static bool ArePointsConvex(Point[] points)
        {
            int count = points.Length;
            Vector3 normal = Vector3.zero;
            Vector3[] turns = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                Vector3 p = points[i].Position;
                turns[i] = Vector3.Cross(p - points[(i + count - 1) % count].Position, points[(i + 1) % count].Position - p);
                normal += turns[i];
            }
            for (int j = 0; j < count; j++)
            {
                if (Vector3.Dot(turns[j], normal) < 0f)
                {
                    return false;
                }
            }
            return true;
        }

        public static void BeginTriangles(Color color)
        {
            previousColor = Gizmos.color;
            Gizmos.color = color;
        }

        /// <summary>
        /// Draws the triangle's outline in the color given to BeginTriangles.
        /// </summary>
        public static void PushTriangle(Vector3 a, Vector3 b, Vector3 c)
        {
            Gizmos.DrawLine(a, b);
            Gizmos.DrawLine(b, c);
            Gizmos.DrawLine(c, a);
        }

        public static void EndTriangles()
        {
            Gizmos.color = previousColor;
        }
    }
}
