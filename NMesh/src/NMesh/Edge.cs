using System;
using UnityEngine;

namespace NMesh
{
    /// <summary>
    /// A side shared by at most two polygons. The polygon in slot i walks the edge from Points[i] to
    /// Points[1 - i], so two neighbours of the same winding take opposite slots.
    /// </summary>
    public class Edge
    {
        private Point[] points;

        private Polygon[] polygons = new Polygon[2];

        public Edge(Point start, Point end)
        {
            this.points = new Point[] { start, end };
        }

        public Point[] Points
        {
            get
            {
                return this.points;
            }
        }

        public void SetPolygon(Polygon polygon, Point start)
        {
            this.polygons[start == this.points[0] ? 0 : 1] = polygon;
        }

        public void RemovePolygon(Polygon polygon)
        {
            for (int i = 0; i < 2; i++)
            {
                if (this.polygons[i] == polygon)
                {
                    this.polygons[i] = null;
                }
            }
        }

        /// <summary>
        /// Returns the slot of the polygon, which is also the index of its start point, or -1.
        /// </summary>
        public int GetSide(Polygon polygon)
        {
            return Array.IndexOf(this.polygons, polygon);
        }

        /// <summary>
        /// Returns the polygon on the other side of this edge, or null on the mesh border.
        /// </summary>
        public Polygon GetOther(Polygon polygon)
        {
            return this.polygons[1 - this.GetSide(polygon)];
        }

        /// <summary>
        /// Unit vector in the polygon's plane, at right angles to the edge and pointing into the
        /// polygon.
        /// </summary>
        public Vector3 GetInwardNormal(Polygon polygon)
        {
            int side = this.GetSide(polygon);
            Vector3 direction = this.points[1 - side].Position - this.points[side].Position;
            return Vector3.Cross(polygon.Plane.normal, direction).normalized;
        }

        /// <summary>
        /// Signed distance of position from the edge line: positive on the polygon's inner side, 0 on
        /// the edge.
        /// </summary>
        public float GetSide(Polygon polygon, Vector3 position)
        {
            Vector3 start = this.points[this.GetSide(polygon)].Position;
            return Vector3.Dot(position - start, this.GetInwardNormal(polygon));
        }

        /// <summary>
        /// Returns the end points in the polygon's winding, border points moved inward by offset
        /// along their Offset. A portal narrower than that shrinks to its middle.
        /// </summary>
        public void GetPoints(Polygon polygon, out Vector3 a, out Vector3 b, float offset)
        {
            int side = this.GetSide(polygon);
            Point start = this.points[side];
            Point end = this.points[1 - side];
            a = start.Position;
            b = end.Position;
            if (offset == 0f)
            {
                return;
            }
            Vector3 direction = b - a;
            if (start.IsEdgePoint)
            {
                a += start.Offset * offset;
            }
            if (end.IsEdgePoint)
            {
                b += end.Offset * offset;
            }
            if (Vector3.Dot(b - a, direction) < 0f)
            {
                a = b = (a + b) * 0.5f;
            }
        }
    }
}
