// Stand-in for UnityEngine.Debug (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    /// <summary>Hands every line to the log handlers (Application.RegisterLogCallback, EngineLoop.Log).</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            EngineLoop.Emit(Text(message), string.Empty, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            EngineLoop.Emit(Text(message), string.Empty, LogType.Warning);
        }

        /// <summary>The context object is not shown.</summary>
        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        /// <summary>Stand-in API.</summary>
        public static void LogError(object message)
        {
            EngineLoop.Emit(Text(message), string.Empty, LogType.Error);
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
