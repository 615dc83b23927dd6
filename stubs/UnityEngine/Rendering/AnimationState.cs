// Stand-in for UnityEngine.AnimationState (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    public sealed class AnimationState
    {
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; }
    }
}
