// Stand-in for UnityEngine.Application (not Unity's code): written from the project's calls.
// Nothing is drawn, so CaptureScreenshot's picture is the blank (black) screen.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logHandler;

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>Stand-in API: the folder named by GAME_DATA_DIR, else userdata/ in the current folder;
        /// created when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
                }
                dir = Path.GetFullPath(dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>Loads the registered scene at the end of the frame (at once between frames).</summary>
        public static void LoadLevel(string name)
        {
            EngineLoop.LoadScene(name);
        }

        /// <summary>Ends the loop: EngineLoop.QuitRequested.</summary>
        public static void Quit()
        {
            EngineLoop.quit = true;
        }

        /// <summary>Writes the screen, blank and of Screen's size, as a PNG file at once; a relative filename is
        /// taken from the current folder.</summary>
        public static void CaptureScreenshot(string filename)
        {
            Color[] screen = new Color[Screen.width * Screen.height];
            Array.Fill(screen, Color.black);
            Texture2D capture = new Texture2D(Screen.width, Screen.height);
            capture.SetPixels(screen);
            File.WriteAllBytes(filename, capture.EncodeToPNG());
        }

        /// <summary>Nothing is opened: the address is printed.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>The handler receives every log line and every exception the loop catches; a later
        /// registration replaces it.</summary>
        public static void RegisterLogCallback(LogCallback handler)
        {
            logHandler = handler;
        }
    }
}
