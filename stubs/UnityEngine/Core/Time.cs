// Stands in for Unity's Time: follows the deltas that EngineLoop.RunFrame is given.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        /// <summary>
        /// fixedTime is the same value as time here; in Unity it is the time the latest FixedUpdate
        /// started, so it moves in fixed steps.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            deltaTime = delta * timeScale;
            time += deltaTime;
            realtimeSinceStartup += delta;
        }

        internal static void ResetClock()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}
