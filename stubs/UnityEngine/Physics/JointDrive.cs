// Stand-in for UnityEngine.JointDrive (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    [System.Serializable]
    public struct JointDrive
    {
        public JointDriveMode mode;
    }
}
