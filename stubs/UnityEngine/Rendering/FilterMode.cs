// Stand-in for UnityEngine.FilterMode (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public enum FilterMode
    {
        Bilinear
    }
}
