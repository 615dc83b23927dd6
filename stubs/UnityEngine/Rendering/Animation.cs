// Stand-in for UnityEngine.Animation (not Unity's code): written from the project's calls.
// Nothing is animated: it holds the names of its clips (stand-in API, a public field so that Instantiate copies
// it) and one AnimationState per clip; Play and CrossFade switch the playing clip at once.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        /// <summary>Stand-in API: the names of the clips it holds, set by the host.</summary>
        public List<string> clipNames = new List<string>();
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        /// <summary>The state of the clip of that name; null when there is no such clip.</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (name == null || !clipNames.Contains(name))
                {
                    return null;
                }
                AnimationState state;
                if (!states.TryGetValue(name, out state))
                {
                    state = new AnimationState();
                    states[name] = state;
                }
                return state;
            }
        }

        /// <summary>Enables this clip at full weight and disables the others; false when there is no such clip.</summary>
        public bool Play(string animation)
        {
            AnimationState playing = this[animation];
            if (playing == null)
            {
                return false;
            }
            foreach (string name in clipNames)
            {
                this[name].enabled = false;
            }
            playing.enabled = true;
            playing.weight = 1f;
            return true;
        }

        /// <summary>As Play: the fade takes no time in the stand-in.</summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }
    }
}
