// Stand-in for UnityEngine.Time (plain engine stand-in): the clock that EngineLoop.Step advances.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unity smooths this value over recent frames; this stub returns the current deltaTime
        /// unchanged.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unlike Unity's real clock, this grows only when Advance steps the frame.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount { get { return frameCount; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        static float levelLoadTime;

        internal static void Advance(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            deltaTime = System.Math.Min(unscaled, maximumDeltaTime) * timeScale;
            time += deltaTime;
            unscaledTime += unscaled;
            realtimeSinceStartup += unscaled;
        }

        internal static void MarkLevelLoad() { levelLoadTime = time; }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = levelLoadTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
