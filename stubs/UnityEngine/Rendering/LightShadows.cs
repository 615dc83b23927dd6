// Stand-in for UnityEngine.LightShadows (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }
}
