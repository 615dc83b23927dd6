// Stand-in for UnityEngine.ScriptableObject (not Unity's code): written from the project's calls.
// A data object outside any scene; it gets no messages.

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
