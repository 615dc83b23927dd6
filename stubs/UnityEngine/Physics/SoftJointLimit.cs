// Stand-in for UnityEngine.SoftJointLimit (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    [System.Serializable]
    public struct SoftJointLimit
    {
        public float limit;
    }
}
