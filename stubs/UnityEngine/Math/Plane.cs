// Stand-in for UnityEngine.Plane (not Unity's code): written from the project's calls.
// Points x on the plane satisfy dot(normal, x) + distance = 0.

namespace UnityEngine
{
    public struct Plane
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        /// <summary>Signed: positive on the side the normal points to.</summary>
        public float GetDistanceToPoint(Vector3 inPt)
        {
            return Vector3.Dot(normal, inPt) + distance;
        }

        /// <summary>True when the point is strictly on the positive side.</summary>
        public bool GetSide(Vector3 inPt)
        {
            return GetDistanceToPoint(inPt) > 0f;
        }

        public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }
    }
}
