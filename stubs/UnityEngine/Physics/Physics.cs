// Stand-in for UnityEngine.Physics (not Unity's code): written from the project's calls.
// No forces: raycasts test collider bounds (see Collider), and each fixed step sends the trigger messages by bounds
// overlap. A pair whose collider is destroyed, disabled or deactivated is dropped without OnTriggerExit.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        private static List<KeyValuePair<Collider, Collider>> touching = new List<KeyValuePair<Collider, Collider>>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }

        /// <summary>The nearest hit within distance among the enabled colliders on active objects in layerMask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider collider in Colliders())
            {
                RaycastHit hit;
                if ((layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Raycast(ray, out hit, distance)
                    && (!found || hit.distance < distance))
                {
                    hitInfo = hit;
                    distance = hit.distance;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Called by the loop after FixedUpdate. A pair touches while its bounds overlap, one of the two is a
        /// trigger and at least one has a rigidbody (not the same one); OnTriggerExit for pairs that stopped
        /// touching, then OnTriggerEnter for new ones.
        /// </summary>
        internal static void Step()
        {
            List<Collider> colliders = Colliders();
            Bounds[] boxes = new Bounds[colliders.Count];
            Rigidbody[] bodies = new Rigidbody[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                boxes[i] = colliders[i].bounds;
                bodies[i] = colliders[i].attachedRigidbody;
            }
            List<KeyValuePair<Collider, Collider>> now = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && (bodies[i] != null || bodies[j] != null)
                        && !(bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) && Overlap(boxes[i], boxes[j]))
                    {
                        now.Add(new KeyValuePair<Collider, Collider>(colliders[i], colliders[j]));
                    }
                }
            }
            List<KeyValuePair<Collider, Collider>> before = touching;
            touching = now;
            foreach (KeyValuePair<Collider, Collider> pair in before)
            {
                if (!Contains(now, pair) && Present(pair.Key) && Present(pair.Value))
                {
                    Send(pair, "OnTriggerExit");
                }
            }
            foreach (KeyValuePair<Collider, Collider> pair in now)
            {
                if (!Contains(before, pair))
                {
                    Send(pair, "OnTriggerEnter");
                }
            }
        }

        internal static void ResetState()
        {
            touching.Clear();
        }

        /// <summary>The world axis-aligned box of a local box (center, size) through the transform.</summary>
        internal static Bounds WorldBox(Transform transform, Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Bounds box = new Bounds(transform.TransformPoint(center - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                box.Encapsulate(transform.TransformPoint(center + corner));
            }
            return box;
        }

        private static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider collider in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
            {
                if (collider.enabled)
                {
                    list.Add(collider);
                }
            }
            return list;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 aMin = a.min, aMax = a.max, bMin = b.min, bMax = b.max;
            return aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y && aMin.z < bMax.z && bMin.z < aMax.z;
        }

        private static bool Present(Collider collider)
        {
            return collider != null && collider.enabled && collider.gameObject.activeInHierarchy;
        }

        private static bool Contains(List<KeyValuePair<Collider, Collider>> pairs, KeyValuePair<Collider, Collider> pair)
        {
            return pairs.Exists(p => ReferenceEquals(p.Key, pair.Key) && ReferenceEquals(p.Value, pair.Value));
        }

        private static void Send(KeyValuePair<Collider, Collider> pair, string message)
        {
            Notify(pair.Key, pair.Value, message);
            Notify(pair.Value, pair.Key, message);
        }

        /// <summary>To the collider's object, and to its rigidbody's object when that is another.</summary>
        private static void Notify(Collider self, Collider other, string message)
        {
            if (self == null)
            {
                return;
            }
            GameObject owner = self.gameObject;
            EngineLoop.SendMessage(owner, message, other);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, owner))
            {
                EngineLoop.SendMessage(body.gameObject, message, other);
            }
        }
    }
}
