// Stand-in for UnityEngine.JointDriveMode (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public enum JointDriveMode
    {
        None,
        Position,
        Velocity
    }
}
