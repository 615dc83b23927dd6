// Stand-in for UnityEngine.LogType (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }
}
