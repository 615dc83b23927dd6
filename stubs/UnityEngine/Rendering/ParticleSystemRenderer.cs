// Stand-in for UnityEngine.ParticleSystemRenderer (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh;
    }
}
