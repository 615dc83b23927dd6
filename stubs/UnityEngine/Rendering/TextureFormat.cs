// Stand-in for UnityEngine.TextureFormat (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32
    }
}
