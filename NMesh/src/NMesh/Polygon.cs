/*
 * Holds navigation mesh geometry: Point wraps a mutable position, and Polygon keeps an ordered
 * ring of points with a matching ring of edges, where edge i starts at point i and is registered
 * with the polygon on construction. Each polygon caches a center, a plane and a convexity flag,
 * which Invalidate recomputes from the current points; the geometry editors move points in place,
 * and among them only SetCenter refreshes the center and plane itself. Replace and Destroy keep
 * the edges' polygon links in step with the arrays, and PathFinder reads Connection[i] as the
 * neighbour across Edges[i].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NMesh
{
    [Serializable]
    public class Point
    {
        /// <summary>
        /// Changed in place by SetPosition; since Point is a class, every polygon or edge holding
        /// the same Point sees the change.
        /// </summary>
        private Vector3 position;

        public Point(Vector3 position)
        {
            this.position = position;
        }

        public Vector3 Position
        {
            get
            {
                return this.position;
            }
        }

        public bool IsEdgePoint { get; set; }

        public Vector3 Offset { get; set; }

        public Edge[] Edge { get; set; }

        public void SetPosition(Vector3 position)
        {
            this.position = position;
        }

        /// <summary>
        /// Compares each axis with Mathf.Approximately, so tiny float differences count as equal;
        /// all three axes must match.
        /// </summary>
        public bool Approximately(Vector3 position)
        {
            return Mathf.Approximately(this.position.x, position.x) && Mathf.Approximately(this.position.y, position.y) && Mathf.Approximately(this.position.z, position.z);
        }
    }

    public partial class Polygon
    {
        private string tag;

        /// <summary>
        /// Kept the same length as edges, with edges[i] running from points[i]; the constructor,
        /// Destroy and Replace all rely on that pairing.
        /// </summary>
        private Point[] points;

        private Edge[] edges;

        private Vector3 center;

        private Plane plane;

        /// <summary>
        /// Expects edges to have at least as many entries as points; each edge is told this polygon
        /// uses it starting from the matching point.
        /// </summary>
        public Polygon(Point[] points, Edge[] edges)
        {
            this.points = points;
            this.edges = edges;
            for (int i = 0; i < this.points.Length; i++)
            {
                this.edges[i].SetPolygon(this, this.points[i]);
            }
            this.Invalidate();
        }

        public string Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        public Point[] Points
        {
            get
            {
                return this.points;
            }
        }

        public Edge[] Edges
        {
            get
            {
                return this.edges;
            }
        }

        public Vector3 Center
        {
            get
            {
                return this.center;
            }
        }

        public Plane Plane
        {
            get
            {
                return this.plane;
            }
        }

        /// <summary>
        /// Returns if this polygon is convex or not.
        /// </summary>
        public bool IsConvex { get; private set; }

        /// <summary>
        /// Indexed like Edges by PathFinder: entry i is the polygon across edge i, and null entries
        /// are skipped there.
        /// </summary>
        public Polygon[] Connection { get; set; }

        /// <summary>
        /// Unlinks this polygon from every edge and drops its arrays; afterwards any member that
        /// reads points or edges throws NullReferenceException.
        /// </summary>
        public void Destroy()
        {
            this.Connection = null;
            for (int i = this.points.Length - 1; i >= 0; i--)
            {
                this.edges[i].RemovePolygon(this);
                this.edges[i] = null;
                this.points[i] = null;
            }
            this.points = null;
            this.edges = null;
        }

        /// <summary>
        /// Matches only when both sequences hold the same items in the same order; the same ring
        /// starting at another point, or reversed, returns false.
        /// </summary>
        public bool CompareTo(IList<Point> points, IList<Edge> edges)
        {
            if (this.points.Length != points.Count || this.edges.Length != edges.Count)
            {
                return false;
            }
            for (int i = 0; i < this.points.Length; i++)
            {
                if (this.points[i] != points[i])
                {
                    return false;
                }
            }
            for (int j = 0; j < this.edges.Length; j++)
            {
                if (this.edges[j] != edges[j])
                {
                    return false;
                }
            }
            return true;
        }

        public int NumPoints
        {
            get { return this.points.Length; }
        }

        public Point GetPoint(int index)
        {
            return this.points[index];
        }

        /// <summary>
        /// Linear search by reference; returns -1 when the point is absent.
        /// </summary>
        public int Find(Point point)
        {
            for (int i = 0; i < this.points.Length; i++)
            {
                if (this.points[i] == point)
                {
                    return i;
                }
            }
            return -1;
        }

        public int Find(Edge edge)
        {
            for (int i = 0; i < this.edges.Length; i++)
            {
                if (this.edges[i] == edge)
                {
                    return i;
                }
            }
            return -1;
        }

        public Edge GetEdge(int index)
        {
            return this.edges[index];
        }

        /// <summary>
        /// Copies every point except index ignore, keeping order: four points with ignore 1 give
        /// [p0, p2, p3]. ignore must be a valid index, or the loop writes one element past the
        /// shorter array.
        /// </summary>
        public Point[] ClonePoints(int ignore)
        {
            Point[] clone = new Point[this.points.Length - 1];
            int i = 0;
            int count = 0;
            while (i < this.points.Length)
            {
                if (i != ignore)
                {
                    clone[count++] = this.points[i];
                }
                i++;
            }
            return clone;
        }

        /// <summary>
        /// Returns the edge at index and the one after it, wrapping: with four edges, index 3 gives
        /// edges 3 and 0.
        /// </summary>
        public Edge[] GetEdges(int index)
        {
            Edge[] result = new Edge[2];
            result[0] = this.edges[index];
            result[1] = ((index >= this.edges.Length - 1) ? this.edges[0] : this.edges[index + 1]);
            return result;
        }

        /// <summary>
        /// Draws a triangle fan from point 0, so a five-point polygon yields (0,1,2), (0,2,3),
        /// (0,3,4); the fan is only guaranteed to match the outline when convex. Non-convex
        /// polygons are drawn red, keeping the caller's alpha.
        /// </summary>
        public void DrawPolygonFilled(Color color, Transform transform)
        {
            Vector3 first = transform.TransformPoint(this.points[0].Position);
            Vector3 previous = transform.TransformPoint(this.points[1].Position);
            if (!this.IsConvex)
            {
                color.r = 1;
                color.g = color.b = 0;
            }
            PolyTools.BeginTriangles(color);
            for (int i = 2; i < this.points.Length; i++)
            {
                Vector3 next = transform.TransformPoint(this.points[i].Position);
                PolyTools.PushTriangle(first, previous, next);
                previous = next;
            }
            PolyTools.EndTriangles();
        }

        /// <summary>
        /// Call after points move so the cached center, plane and IsConvex match them again.
        /// </summary>
        public void Invalidate()
        {
            this.CalculateCenterAndPlane(out this.center, out this.plane);
            this.IsConvex = PolyTools.ArePointsConvex(this.points);
        }

        /// <summary>
        /// Tests the position against every edge's side for this polygon; a negative value on any
        /// edge means outside, while zero counts as inside.
        /// </summary>
        public bool IsInside(Vector3 position)
        {
            for (int i = 0; i < this.edges.Length; i++)
            {
                Edge edge = this.edges[i];
                float side = edge.GetSide(this, position);
                if (side < 0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Projects each point onto the cached plane by removing its signed distance along the
        /// normal: a point 0.3 above the plane moves 0.3 against the normal. The plane itself is
        /// not refreshed until Invalidate.
        /// </summary>
        public void MakePlanar()
        {
            for (int i = 0; i < this.points.Length; i++)
            {
                Vector3 position = this.points[i].Position;
                float distanceToPoint = this.plane.GetDistanceToPoint(position);
                position -= this.plane.normal * distanceToPoint;
                this.points[i].SetPosition(position);
            }
        }

        /// <summary>
        /// Sets every point's y to the cached center's y, keeping x and z; center and plane keep
        /// their old values until Invalidate.
        /// </summary>
        public void Flatten()
        {
            float y = this.center.y;
            for (int i = 0; i < this.points.Length; i++)
            {
                Vector3 position = this.points[i].Position;
                position.y = y;
                this.points[i].SetPosition(position);
            }
        }

        /// <summary>
        /// Splits edge old at split. The point goes after the start of old on this polygon's side,
        /// and old is swapped for the two new edges in the same slot, so
        /// points and edges stay matched by index.
        /// </summary>
        public void Replace(Edge old, Point split, Edge[] newEdge)
        {
            // side selects which end of old starts it on this polygon; newEdge[side] keeps that
            // start and newEdge[otherSide] begins at split.
            int side = old.GetSide(this);
            int otherSide;
            if (side == 0)
            {
                otherSide = 1;
            }
            else
            {
                otherSide = 0;
            }
            Point point = old.Points[side];
            // Example: points A,B,C with edges AB,BC,CA, splitting BC at S, give points A,B,S,C
            // and edges AB,BS,SC,CA.
            Point[] splitPoints = new Point[this.points.Length + 1];
            int i = 0;
            int pointCount = 0;
            while (i < this.points.Length)
            {
                splitPoints[pointCount++] = this.points[i];
                if (point == this.points[i])
                {
                    splitPoints[pointCount++] = split;
                }
                i++;
            }
            Edge[] splitEdges = new Edge[this.edges.Length + 1];
            int j = 0;
            int edgeCount = 0;
            while (j < this.edges.Length)
            {
                if (this.edges[j] != old)
                {
                    splitEdges[edgeCount++] = this.edges[j];
                }
                else
                {
                    splitEdges[edgeCount] = newEdge[side];
                    splitEdges[edgeCount].SetPolygon(this, point);
                    edgeCount++;
                    splitEdges[edgeCount] = newEdge[otherSide];
                    splitEdges[edgeCount].SetPolygon(this, split);
                    edgeCount++;
                }
                j++;
            }
            // old is unlinked from this polygon only, and Invalidate is not called, so center,
            // plane and IsConvex still describe the old ring.
            old.RemovePolygon(this);
            this.points = splitPoints;
            this.edges = splitEdges;
        }

        /// <summary>
        /// Moves every point by one offset so the center lands on position: center (1,0,1) and
        /// target (3,0,1) shift each point +2 on x. IsConvex is left as is, which a pure
        /// translation does not change.
        /// </summary>
        public void SetCenter(Vector3 position)
        {
            Vector3 offset = position - this.center;
            for (int i = 0; i < this.points.Length; i++)
            {
                Vector3 pointPosition = this.points[i].Position;
                pointPosition += offset;
                this.points[i].SetPosition(pointPosition);
            }
            this.CalculateCenterAndPlane(out this.center, out this.plane);
        }
     }
}
