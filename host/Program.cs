using System;
using System.Globalization;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: registers the scenes, loads the main menu and runs frames, feeding the input
    /// script (first argument) in as it goes. Ends at the script's quit, some frames after its last
    /// line, after --frames N, or when the game quits.
    /// </summary>
    public static class Program
    {
        /// <summary>Frames run after the script's last line.</summary>
        const int Tail = 10;

        public static int Main(string[] args)
        {
            string scriptPath = null;
            int frames = -1;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--frames" && i + 1 < args.Length)
                {
                    frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else
                {
                    scriptPath = args[i];
                }
            }

            InputScript script;
            try
            {
                script = scriptPath == null ? new InputScript() : InputScript.Load(scriptPath);
            }
            catch (Exception e) when (e is FormatException || e is System.IO.IOException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            EngineLoop.Log += PrintLog;
            Scenes.Register();
            EngineLoop.LoadScene(Scenes.Menu);

            while (!EngineLoop.QuitRequested)
            {
                int frame = EngineLoop.FrameCount;
                if (frame == frames || (scriptPath != null && frame > script.LastFrame + Tail))
                {
                    break;
                }
                script.Apply(frame);
                if (!EngineLoop.QuitRequested)
                {
                    EngineLoop.Step();
                }
            }
            return 0;
        }

        static void PrintLog(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(type.ToString().ToUpperInvariant() + ": " + condition);
            if (type != LogType.Log && type != LogType.Warning && !string.IsNullOrEmpty(stackTrace))
            {
                Console.WriteLine(stackTrace);
            }
        }
    }
}
