// Stand-in for UnityEngine.RaycastHit (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    /// <summary>
    /// Carries a ray hit's collider, point and distance; unlike Unity's RaycastHit, it has no
    /// surface normal.
    /// </summary>
    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider { get; }
        public float distance { get; set; }
        public Vector3 point { get; set; }

        public Rigidbody rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        /// <summary>The hit rigidbody's transform, else the collider's.</summary>
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null)
                {
                    return body.transform;
                }
                return collider != null ? collider.transform : null;
            }
        }
    }
}
