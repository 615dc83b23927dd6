// Stand-in for UnityEngine.TextAsset (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    /// <summary>A text file loaded by Resources.Load.</summary>
    public class TextAsset : Object
    {
        private readonly string content;

        internal TextAsset(string name, string content)
        {
            this.name = name;
            this.content = content;
        }

        public string text
        {
            get { return content; }
        }
    }
}
