// Stand-in for UnityEngine.Screen (not Unity's code): written from the project's calls.
namespace UnityEngine
{
    /// <summary>The screen size the GUI and the cameras work in: 1280 x 720 unless the host sets another.</summary>
    public sealed class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool showCursor { get; set; } = true;

        /// <summary>Stand-in API: sets the screen size; fullscreen is kept nowhere.</summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
