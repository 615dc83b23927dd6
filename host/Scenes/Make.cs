using UnityEngine;

namespace Host
{
    /// <summary>
    /// Scene pieces: objects, blank named art (the dump prints a texture's name), sounds and prefabs
    /// (inactive templates that Instantiate copies).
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

        public static Material Material(string shader)
        {
            return new Material(Shader.Find(shader));
        }

        /// <summary>Marks root as a template: inactive, found by nobody, copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject root)
        {
            EngineLoop.MakePrefab(root);
            return root;
        }
    }
}
