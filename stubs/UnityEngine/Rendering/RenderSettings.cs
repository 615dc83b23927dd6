// Stand-in for UnityEngine.RenderSettings (not Unity's code): written from the project's calls.
// Nothing is drawn: it keeps the fog settings.

namespace UnityEngine
{
    public sealed class RenderSettings : Object
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; } = 0.01f;
        public static FogMode fogMode { get; set; }
    }
}
