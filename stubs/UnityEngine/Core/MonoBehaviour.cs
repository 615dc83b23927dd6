// Stand-in for UnityEngine.MonoBehaviour (not Unity's code): written from the project's calls.
// EngineLoop sends the messages (Awake, OnEnable, Start, Update, ...) by name.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awake;
        /// <summary>Created while a scene was built: Awake waits until the build is done.</summary>
        internal bool awakePending;
        internal bool started;
        /// <summary>OnEnable was sent and OnDisable not since.</summary>
        internal bool enableSent;

        /// <summary>Runs the routine to its first yield at once; EngineLoop resumes it each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            coroutine.Advance();
            if (!coroutine.done)
            {
                EngineLoop.coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }
}
