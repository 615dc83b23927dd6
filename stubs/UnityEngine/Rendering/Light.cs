// Stand-in for UnityEngine.Light (not Unity's code): written from the project's calls.
// Nothing is lit: it keeps its settings (public fields, so that Instantiate copies them).

namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float shadowStrength = 1f;
        public LightShadows shadows;
    }
}
