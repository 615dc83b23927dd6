// Stand-in for UnityEngine.MeshFilter (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }
}
