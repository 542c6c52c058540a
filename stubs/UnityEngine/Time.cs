// Stand-in for Unity (UnityEngine): Time - game time, advanced by Engine.Frame. Written from what the game's scripts call.
namespace UnityEngine
{
    public static class Time
    {
        // Summed in double so that long runs don't drift.
        private static double _time;

        internal static int FrameCount;

        public static float time => (float)_time;

        public static float deltaTime { get; private set; }

        internal static void Advance(float deltaTime)
        {
            _time += deltaTime;
            Time.deltaTime = deltaTime;
            FrameCount++;
        }

        internal static void Reset()
        {
            _time = 0;
            deltaTime = 0f;
            FrameCount = 0;
        }
    }
}
