// Stand-in for UnityEngine.Time (not Unity's code): written from the project's calls.

namespace UnityEngine
{
    /// <summary>Fixed steps: each frame lasts fixedDeltaTime (0.02 s unless set), scaled by timeScale.</summary>
    public static class Time
    {
        private static double now;
        private static double realNow;
        private static double levelStart;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        public static float deltaTime
        {
            get { return fixedDeltaTime * timeScale; }
        }

        /// <summary>Unscaled: frames so far times the step.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)realNow; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(now - levelStart); }
        }

        internal static double Now
        {
            get { return now; }
        }

        internal static void Advance()
        {
            now += deltaTime;
            realNow += fixedDeltaTime;
        }

        internal static void LevelLoaded()
        {
            levelStart = now;
        }

        internal static void Reset()
        {
            now = realNow = levelStart = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
