// Stand-in for UnityEngine.Component (not Unity's code): written from the project's calls.
// Components are made only by GameObject.AddComponent and Instantiate; the Unity 4 shortcuts are GetComponent calls.

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        /// <summary>The first T on this object or a descendant, depth first, on active objects only.</summary>
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new System.Collections.Generic.List<T>();
            owner.CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        public bool CompareTag(string tag)
        {
            return owner.tag == tag;
        }
    }
}
