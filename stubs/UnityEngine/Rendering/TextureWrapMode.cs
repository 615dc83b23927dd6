// Stand-in for UnityEngine.TextureWrapMode (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }
}
