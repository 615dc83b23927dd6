// Stand-in for UnityEngine.Coroutine (not Unity's code): written from the project's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A running routine. Yielding null waits for the next frame, a WaitForSeconds for game time, a Coroutine for
    /// its end; a yielded IEnumerator runs nested, to its end, first.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal bool done;
        private int resumeFrame;
        private double resumeTime;
        private Coroutine awaited;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                return EngineLoop.FrameCount >= resumeFrame && Time.Now >= resumeTime - 1e-4
                    && (awaited == null || awaited.done);
            }
        }

        /// <summary>Runs to the next yield; an exception is logged and ends the coroutine.</summary>
        internal void Advance()
        {
            while (routines.Count > 0)
            {
                IEnumerator top = routines.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        routines.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    EngineLoop.LogException(e);
                    break;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    routines.Push(nested);
                    continue;
                }
                resumeFrame = EngineLoop.NextFrame;
                resumeTime = Time.Now + ((yielded as WaitForSeconds)?.seconds ?? 0f);
                awaited = yielded as Coroutine;
                return;
            }
            Stop();
        }

        internal void Stop()
        {
            done = true;
            routines.Clear();
        }
    }
}
