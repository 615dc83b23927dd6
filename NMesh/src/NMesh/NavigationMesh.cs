using System;
using System.Collections.Generic;
using UnityEngine;

namespace NMesh
{
    /// <summary>
    /// The walkable area: convex polygons in this object's local space, built in Awake from points
    /// and, per polygon, the indices of its points wound clockwise seen from above. Polygons that
    /// share an edge (two points next to each other in both) are neighbours across it.
    /// </summary>
    public class NavigationMesh : MonoBehaviour
    {
        [Serializable]
        public class PolygonData
        {
            public int[] points;
        }

        public Vector3[] points = new Vector3[0];

        public PolygonData[] polygons = new PolygonData[0];

        private List<Polygon> polygonList = new List<Polygon>();

        public IList<Polygon> Polygons
        {
            get
            {
                return this.polygonList;
            }
        }

        private void Awake()
        {
            Point[] meshPoints = new Point[this.points.Length];
            for (int i = 0; i < meshPoints.Length; i++)
            {
                meshPoints[i] = new Point(this.points[i]);
            }
            Dictionary<long, Edge> edgeMap = new Dictionary<long, Edge>();
            foreach (PolygonData data in this.polygons)
            {
                int count = data.points.Length;
                Point[] polygonPoints = new Point[count];
                Edge[] polygonEdges = new Edge[count];
                for (int j = 0; j < count; j++)
                {
                    int a = data.points[j];
                    int b = data.points[(j + 1) % count];
                    long key = ((long)Math.Min(a, b) << 32) | (long)Math.Max(a, b);
                    if (!edgeMap.TryGetValue(key, out polygonEdges[j]))
                    {
                        polygonEdges[j] = new Edge(meshPoints[a], meshPoints[b]);
                        edgeMap.Add(key, polygonEdges[j]);
                    }
                    polygonPoints[j] = meshPoints[a];
                }
                this.polygonList.Add(new Polygon(polygonPoints, polygonEdges));
            }
            // A border point moves inward by Offset per unit of edge offset: the sum of the inward
            // normals of its border edges, scaled so that it keeps that distance from each of them.
            Dictionary<Point, Vector3> normals = new Dictionary<Point, Vector3>();
            foreach (Polygon polygon in this.polygonList)
            {
                polygon.Connection = new Polygon[polygon.Edges.Length];
                for (int k = 0; k < polygon.Edges.Length; k++)
                {
                    Edge edge = polygon.Edges[k];
                    polygon.Connection[k] = edge.GetOther(polygon);
                    if (polygon.Connection[k] == null)
                    {
                        Vector3 normal = edge.GetInwardNormal(polygon);
                        foreach (Point point in edge.Points)
                        {
                            point.IsEdgePoint = true;
                            Vector3 sum;
                            normals.TryGetValue(point, out sum);
                            normals[point] = sum + normal;
                            point.Offset = (sum + normal) / Vector3.Dot(sum + normal, normal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the polygon that holds the world position, the one nearest in height
        /// if several do, or -1.
        /// </summary>
        public int Pick(Vector3 position)
        {
            Vector3 local = base.transform.InverseTransformPoint(position);
            int result = -1;
            float nearest = float.MaxValue;
            for (int i = 0; i < this.polygonList.Count; i++)
            {
                Polygon polygon = this.polygonList[i];
                float height = Mathf.Abs(polygon.Plane.GetDistanceToPoint(local));
                if (height < nearest && polygon.IsInside(local))
                {
                    nearest = height;
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the index of the first polygon the world ray hits, or -1; position is the hit in
        /// mesh space.
        /// </summary>
        public int PickPolygon(Ray ray, out Vector3 position)
        {
            Vector3 origin = base.transform.InverseTransformPoint(ray.origin);
            Vector3 direction = base.transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            int result = -1;
            float nearest = float.MaxValue;
            position = Vector3.zero;
            for (int i = 0; i < this.polygonList.Count; i++)
            {
                Polygon polygon = this.polygonList[i];
                float speed = Vector3.Dot(polygon.Plane.normal, direction);
                float distance = (speed != 0f) ? -polygon.Plane.GetDistanceToPoint(origin) / speed : -1f;
                Vector3 hit = origin + direction * distance;
                if (distance >= 0f && distance < nearest && polygon.IsInside(hit))
                {
                    nearest = distance;
                    position = hit;
                    result = i;
                }
            }
            return result;
        }
    }
}
