// Stand-in for the Unity engine's Time on a fixed-step clock of 1/60 s a frame, written for this project's
// scripts; not the engine's code.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;
        static long frames;
        static float clock, fixedClock;
        static bool inFixed;

        public static float time { get { return inFixed ? fixedClock : clock; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : FrameStep; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get { return clock; } }

        internal static void Reset() { frames = 0; clock = 0f; fixedClock = 0f; inFixed = false; fixedDeltaTime = 0.02f; }
        internal static void Advance() { frames++; clock = (float)(frames / 60.0); }
        internal static void BeginFixed(float t) { fixedClock = t; inFixed = true; }
        internal static void EndFixed() { inFixed = false; }
    }
}
