// Stand-in for UnityEngine.ScaleMode (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill,
        ScaleToFit
    }
}
