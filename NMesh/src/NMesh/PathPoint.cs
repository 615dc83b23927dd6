/*
 * Immutable value pairing a path position with a distance and the polygon it lies on, delivered in
 * path lists.
 */
using UnityEngine;

namespace NMesh
{
    public struct PathPoint
    {
        public readonly Vector3 position;

        public readonly float distance;

        public readonly Polygon polygon;

        public PathPoint(Vector3 position, float distance, Polygon polygon)
        {
            this.position = position;
            this.distance = distance;
            this.polygon = polygon;
        }
    }
}
