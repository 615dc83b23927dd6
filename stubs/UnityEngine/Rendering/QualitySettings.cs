// Stand-in for UnityEngine.QualitySettings (not Unity's code): written from the project's calls.
// The usual six levels; the highest ("Fantastic") is active until SetQualityLevel picks another.

namespace UnityEngine
{
    public sealed class QualitySettings : Object
    {
        private static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        private static int level = levels.Length - 1;

        public static string[] names
        {
            get { return (string[])levels.Clone(); }
        }

        public static int GetQualityLevel()
        {
            return level;
        }

        /// <summary>Stand-in API for the host (Unity's name).</summary>
        public static void SetQualityLevel(int index)
        {
            level = Mathf.Clamp(index, 0, levels.Length - 1);
        }
    }
}
