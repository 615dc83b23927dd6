using UnityEngine;

namespace NMesh
{
    public partial class Polygon
    {
        /// <summary>
        /// The center is the mean of the points. The plane passes through it, its normal the sum of
        /// the corner cross products, so it points up for points wound clockwise seen from above.
        /// </summary>
        private void CalculateCenterAndPlane(out Vector3 center, out Plane plane)
        {
            center = Vector3.zero;
            for (int i = 0; i < this.points.Length; i++)
            {
                center += this.points[i].Position;
            }
            center /= this.points.Length;
            Vector3 normal = Vector3.zero;
            for (int j = 0; j < this.points.Length; j++)
            {
                Vector3 next = this.points[(j + 1) % this.points.Length].Position;
                normal += Vector3.Cross(this.points[j].Position - center, next - center);
            }
            plane = default(Plane);
            plane.SetNormalAndPosition(normal.normalized, center);
        }
    }
}
