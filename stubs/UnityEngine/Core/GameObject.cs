// Stand-in for UnityEngine.GameObject (not Unity's code): written from the project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        internal bool keepOnLoad;
        /// <summary>Set by EngineLoop.MakePrefab on a template's root.</summary>
        internal bool template;
        private readonly Transform ownTransform;

        public GameObject(string name)
        {
            this.name = name;
            EngineLoop.objects.Add(this);
            ownTransform = new Transform();
            Attach(ownTransform);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>Stand-in API setter; "Untagged" unless set.</summary>
        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool isStatic { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        /// <summary>Stand-in API: active and all its parents active.</summary>
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Active in the hierarchy and not part of a template: gets messages, is found.</summary>
        internal bool Live
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.active || t.gameObject.template)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Light light
        {
            get { return GetComponent<Light>(); }
        }

        /// <summary>OnEnable/OnDisable for the behaviours whose state changes; Awake on first activation.</summary>
        public void SetActive(bool value)
        {
            if (active != value)
            {
                EngineLoop.ChangeHierarchy(this, () => active = value);
            }
        }

        /// <summary>Sets the flag without messages (a copy being made, a template).</summary>
        internal void SetActiveFlag(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        /// <summary>Used by the project's MenuVehicleManager: as Component.GetComponentsInChildren.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            return transform.GetComponentsInChildren<T>();
        }

        internal void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.CollectInChildren(found, includeInactive);
            }
        }

        /// <summary>Adds the components named by [RequireComponent] first; Awake and OnEnable run at once on an
        /// active object (after the build when a scene is being built).</summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (components.Find(required.requiredComponent.IsInstanceOfType) == null)
                {
                    AddComponent(required.requiredComponent);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            EngineLoop.Activate(new List<Component> { c });
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            EngineLoop.components.Add(c);
        }

        /// <summary>The first active, non-template object with the tag, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineLoop.objects.Find(go => go.tag == tag && !go.destroyed && go.Live);
        }
    }
}
