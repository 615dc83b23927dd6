// Stand-in for UnityEngine.QualitySettings (not Unity's code): written from the project's calls.
// The usual six levels; the highest ("Fantastic") is active.

namespace UnityEngine
{
    public sealed class QualitySettings : Object
    {
        private static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

        public static string[] names
        {
            get { return (string[])levels.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return levels.Length - 1;
        }
    }
}
