// Stand-in for UnityEngine.Time: the frame loop (Engine) advances it; inside FixedUpdate deltaTime is the fixed step.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = unscaledTime = deltaTime = 0;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
