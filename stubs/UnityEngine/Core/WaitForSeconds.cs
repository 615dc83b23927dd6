// Stand-in for UnityEngine.WaitForSeconds (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    /// <summary>Yielded from a coroutine: it resumes once game time has advanced by the seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
