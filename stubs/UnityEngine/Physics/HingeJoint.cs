// Stand-in for UnityEngine.HingeJoint (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public sealed class HingeJoint : Joint
    {
        public JointSpring spring;
    }
}
