using UnityEngine;

namespace Host
{
    /// <summary>
    /// Scene pieces: objects, blank named art (the dump prints a texture's name), sounds, colliders and
    /// prefabs (inactive templates that Instantiate copies).
    /// </summary>
    public static class Make
    {
        public static GameObject Object(string name, Transform parent = null, Vector3 position = default(Vector3))
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.position = position;
            return go;
        }

        public static Texture2D Texture(string name, int width, int height)
        {
            Texture2D texture = new Texture2D(width, height);
            texture.name = name;
            return texture;
        }

        public static AudioClip Clip(string name, float seconds)
        {
            AudioClip clip = new AudioClip(seconds);
            clip.name = name;
            return clip;
        }

        /// <summary>A looping sound on go.</summary>
        public static AudioSource Loop(GameObject go, string clip, float seconds)
        {
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = Clip(clip, seconds);
            source.loop = true;
            return source;
        }

        /// <summary>A renderer on go with a material of that shader.</summary>
        public static void Renderer(GameObject go, string shader)
        {
            go.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find(shader));
        }

        /// <summary>A box collider on go, which is put on the layer if one is named.</summary>
        public static BoxCollider Box(GameObject go, Vector3 size, string layer = null)
        {
            if (layer != null)
            {
                go.layer = LayerMask.NameToLayer(layer);
            }
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            return box;
        }

        /// <summary>Marks root as a template: inactive, found by nobody, copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject root)
        {
            EngineLoop.MakePrefab(root);
            return root;
        }
    }
}
