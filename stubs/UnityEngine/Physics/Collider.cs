// Stand-in for UnityEngine.Collider (not Unity's code): written from the project's calls.
// Every collider is a box: center and size in its local space (BoxCollider starts at size 1; the other kinds start
// at size 0, a point, until the host sets their size); its bounds are the world AABB of that box through the
// transform, scale included. Settings are public fields so that Instantiate copies them.

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        /// <summary>Stand-in API on every kind of collider: the box in local space.</summary>
        public Vector3 center;
        public Vector3 size;

        /// <summary>The world axis-aligned box of center/size.</summary>
        internal Bounds bounds
        {
            get { return Physics.WorldBox(transform, center, size); }
        }

        /// <summary>The rigidbody on this object or on the nearest parent that has one.</summary>
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The ray against the bounds of this collider (enabled, on an active object): the entry point within
        /// distance. A ray that starts inside the box does not hit it.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = default(RaycastHit);
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            Bounds box = bounds;
            Vector3 origin = ray.origin;
            Vector3 direction = ray.direction;
            Vector3 min = box.min;
            Vector3 max = box.max;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (direction[i] == 0f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i];
                float t2 = (max[i] - origin[i]) / direction[i];
                enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            }
            if (enter < 0f || enter > exit || enter > distance)
            {
                return false;
            }
            hitInfo = new RaycastHit(this, origin + direction * enter, enter);
            return true;
        }
    }
}
