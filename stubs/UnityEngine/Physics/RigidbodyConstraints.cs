// Stand-in for UnityEngine.RigidbodyConstraints (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    [System.Flags]
    public enum RigidbodyConstraints
    {
        FreezeRotationX = 16,
        FreezeRotationZ = 64,
        FreezeAll = 126
    }
}
