// Stand-in for UnityEngine.Material (not Unity's code): written from the project's calls.
// Nothing is drawn: it keeps its shader and the properties and keywords that the code sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of source: name, shader, properties and keywords.</summary>
        internal Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            properties = new Dictionary<string, object>(source.properties);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            keywords.Remove(keyword);
        }

        /// <summary>Stand-in API for tests (Unity's name): the value set, 0 if none.</summary>
        public float GetFloat(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) && value is float f ? f : 0f;
        }

        /// <summary>Stand-in API for tests (Unity's name): the value set, zero if none.</summary>
        public Vector4 GetVector(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) && value is Vector4 v ? v : Vector4.zero;
        }

        public void SetColor(string propertyName, Color color)
        {
            properties[propertyName] = color;
        }

        public void SetFloat(string propertyName, float value)
        {
            properties[propertyName] = value;
        }

        public void SetMatrix(string propertyName, Matrix4x4 matrix)
        {
            properties[propertyName] = matrix;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            properties[propertyName] = texture;
        }

        public void SetVector(string propertyName, Vector4 vector)
        {
            properties[propertyName] = vector;
        }
    }
}
