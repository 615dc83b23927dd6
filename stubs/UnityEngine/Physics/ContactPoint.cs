// Stand-in for UnityEngine.ContactPoint (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public struct ContactPoint
    {
        /// <summary>Stand-in API.</summary>
        public ContactPoint(Vector3 point, Collider thisCollider)
        {
            this.point = point;
            this.thisCollider = thisCollider;
        }

        public Collider thisCollider { get; }
        public Vector3 point { get; }
    }
}
