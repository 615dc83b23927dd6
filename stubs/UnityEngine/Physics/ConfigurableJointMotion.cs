// Stand-in for UnityEngine.ConfigurableJointMotion (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public enum ConfigurableJointMotion
    {
        Limited,
        Free
    }
}
