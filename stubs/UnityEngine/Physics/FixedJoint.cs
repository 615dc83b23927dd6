// Stand-in for UnityEngine.FixedJoint (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public sealed class FixedJoint : Joint
    {
    }
}
