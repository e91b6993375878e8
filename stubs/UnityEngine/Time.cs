// Stand-in for UnityEngine.Time (Unity engine): game time advanced by StandIn.Frame, not by a clock.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        // Simulated too: the sum of the unscaled frame times, so runs are repeatable.
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0 ? 0 : value; }

        internal static void Advance(float dt)
        {
            if (dt < 0) dt = 0;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * s_TimeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = time = unscaledDeltaTime = unscaledTime = 0;
            frameCount = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
