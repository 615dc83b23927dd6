// Stand-in for UnityEngine.GUILayoutOption (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    /// <summary>Layout hint; the callers pass none, so it holds nothing.</summary>
    public sealed class GUILayoutOption
    {
    }
}
