// Stand-in for UnityEngine.AudioClip (not Unity's code): written from the project's calls. No samples: a length.

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Stand-in API for the host: a clip of that many seconds.</summary>
        public AudioClip(float length)
        {
            this.length = length;
        }

        public float length { get; }
    }
}
