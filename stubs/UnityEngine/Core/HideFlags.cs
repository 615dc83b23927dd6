// Stand-in for UnityEngine.HideFlags (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    /// <summary>Editor visibility and saving of an object; kept, no effect in the stand-in.</summary>
    public enum HideFlags
    {
        HideAndDontSave = 1
    }
}
