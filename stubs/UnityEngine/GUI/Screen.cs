// Stand-in for UnityEngine.Screen (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    /// <summary>The screen size the GUI and the cameras work in: 1280 x 720.</summary>
    public sealed class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
        public static bool showCursor { get; set; }
    }
}
