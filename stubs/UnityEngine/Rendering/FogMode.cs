// Stand-in for UnityEngine.FogMode (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public enum FogMode
    {
        ExponentialSquared
    }
}
