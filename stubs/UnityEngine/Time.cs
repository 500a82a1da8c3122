// Stand-in for UnityEngine.Time: a fixed step of 1/30 s per frame, advanced by the player loop.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 30f;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Step;
            deltaTime = Step * timeScale;
            time += deltaTime;
            // Unity reads the real clock here; this stub adds one fixed step.
            realtimeSinceStartup += Step;
        }
    }
}
