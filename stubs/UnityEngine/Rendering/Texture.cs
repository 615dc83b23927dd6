// Stand-in for UnityEngine.Texture (not Unity's code): written from the project's calls.
// Its name (Object.name) is what the GUI dump prints for it.

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
}
