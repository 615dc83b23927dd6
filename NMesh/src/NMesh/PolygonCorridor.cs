using System.Collections.Generic;
using UnityEngine;

namespace NMesh
{
    /// <summary>
    /// A chain of polygons from a start position to an end position, joined by the edges between
    /// them (portals), turned into the shortest path through the portals by string pulling.
    /// </summary>
    public class PolygonCorridor
    {
        private Vector3 start;

        private readonly List<Polygon> polygons = new List<Polygon>();

        private readonly List<Edge> edges = new List<Edge>();

        // Portal ends of the last Finish, start and end included. Seen from before the portal, the
        // A end is on the right and the B end on the left.
        private readonly List<Vector3> portalA = new List<Vector3>();

        private readonly List<Vector3> portalB = new List<Vector3>();

        private List<PathPoint> path = new List<PathPoint>();

        /// <summary>
        /// The corners from start to end of the last Finish, in mesh space.
        /// </summary>
        public IList<PathPoint> Path
        {
            get
            {
                return this.path;
            }
        }

        public void Init(Vector3 start)
        {
            this.start = start;
            this.polygons.Clear();
            this.edges.Clear();
        }

        /// <summary>
        /// Adds the portal edge through which polygon is entered; portals are added from the start
        /// toward the end.
        /// </summary>
        public void AddSegment(Polygon polygon, Edge edge)
        {
            this.polygons.Add(polygon);
            this.edges.Add(edge);
        }

        /// <summary>
        /// Pulls the string from start through the portals, narrowed by edgeOffset at border points,
        /// to end. Replaces Path and returns its length.
        /// </summary>
        public float Finish(Vector3 end, float edgeOffset, Polygon startPolygon, Polygon endPolygon)
        {
            this.portalA.Clear();
            this.portalB.Clear();
            this.portalA.Add(this.start);
            this.portalB.Add(this.start);
            for (int i = 0; i < this.edges.Count; i++)
            {
                Vector3 a;
                Vector3 b;
                this.edges[i].GetPoints(this.polygons[i], out a, out b, edgeOffset);
                bool clockwise = this.polygons[i].Plane.normal.y >= 0f;
                this.portalA.Add(clockwise ? a : b);
                this.portalB.Add(clockwise ? b : a);
            }
            this.portalA.Add(end);
            this.portalB.Add(end);

            this.path = new List<PathPoint>();
            float length = 0f;
            this.AddCorner(this.start, startPolygon, ref length);
            Vector3 apex = this.start;
            Vector3 sideA = apex;
            Vector3 sideB = apex;
            int indexA = 0;
            int indexB = 0;
            for (int i = 1; i < this.portalA.Count; i++)
            {
                Vector3 a = this.portalA[i];
                Vector3 b = this.portalB[i];
                int corner = -1;
                if (Turn(apex, sideA, a) <= 0f)
                {
                    if (Same(apex, sideA) || Turn(apex, sideB, a) > 0f)
                    {
                        sideA = a;
                        indexA = i;
                    }
                    else
                    {
                        corner = indexB;
                        apex = sideB;
                    }
                }
                if (corner == -1 && Turn(apex, sideB, b) >= 0f)
                {
                    if (Same(apex, sideB) || Turn(apex, sideA, b) < 0f)
                    {
                        sideB = b;
                        indexB = i;
                    }
                    else
                    {
                        corner = indexA;
                        apex = sideA;
                    }
                }
                if (corner != -1)
                {
                    this.AddCorner(apex, (corner > this.polygons.Count) ? endPolygon : this.polygons[corner - 1], ref length);
                    indexA = indexB = corner;
                    sideA = sideB = apex;
                    i = corner;
                }
            }
            this.AddCorner(end, endPolygon, ref length);
            return length;
        }

        public void DebugRender(Transform transform)
        {
            Gizmos.color = Color.yellow;
            for (int i = 0; i < this.portalA.Count; i++)
            {
                Gizmos.DrawLine(transform.TransformPoint(this.portalA[i]), transform.TransformPoint(this.portalB[i]));
            }
            Gizmos.color = Color.green;
            for (int j = 1; j < this.path.Count; j++)
            {
                Gizmos.DrawLine(transform.TransformPoint(this.path[j - 1].position), transform.TransformPoint(this.path[j].position));
            }
        }

        /// <summary>
        /// Appends a corner unless it repeats the last one.
        /// </summary>
        private void AddCorner(Vector3 position, Polygon polygon, ref float length)
        {
            if (this.path.Count > 0)
            {
                Vector3 last = this.path[this.path.Count - 1].position;
                if (Same(last, position))
                {
                    return;
                }
                length += Vector3.Distance(last, position);
            }
            this.path.Add(new PathPoint(position, length, polygon));
        }

        /// <summary>
        /// Turn from origin's view of u to its view of v, seen from above: negative when v lies to
        /// the left of u.
        /// </summary>
        private static float Turn(Vector3 origin, Vector3 u, Vector3 v)
        {
            return (u.z - origin.z) * (v.x - origin.x) - (u.x - origin.x) * (v.z - origin.z);
        }

        private static bool Same(Vector3 a, Vector3 b)
        {
            return (a - b).sqrMagnitude < 1e-6f;
        }
    }
}
