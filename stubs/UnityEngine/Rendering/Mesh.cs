// Stand-in for UnityEngine.Mesh (not Unity's code): written from the project's calls. Only its bounds.

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
