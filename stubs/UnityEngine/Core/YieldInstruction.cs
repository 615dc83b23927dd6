// Stand-in for UnityEngine.YieldInstruction (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
