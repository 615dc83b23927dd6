// Stand-in for UnityEngine.JointSpring (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    [System.Serializable]
    public struct JointSpring
    {
        public float targetPosition;
    }
}
