// Stand-in for UnityEngine.AudioSource (not Unity's code): written from the project's calls.
// Nothing is heard: it keeps its settings (public fields, so that Instantiate copies them) and whether it plays.

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float maxDistance;
        public float minDistance;
        public float pitch = 1f;
        public float volume = 1f;
        private bool playing;
        private float startTime;

        /// <summary>
        /// From Play until Stop, while there is a clip; a clip that does not loop ends after its length (real time,
        /// at the pitch).
        /// </summary>
        public bool isPlaying
        {
            get
            {
                return playing && clip != null
                    && (loop || Time.realtimeSinceStartup - startTime < clip.length / Mathf.Abs(pitch));
            }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>Nothing is heard; a one-shot changes neither clip nor isPlaying.</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }

        /// <summary>Nothing is heard: prints the clip, where and how loud (like OpenURL prints the address).</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            System.Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "PlayClipAtPoint: {0} at {1} volume {2:0.##}", clip != null ? clip.name : "null", position, volume));
        }
    }
}
