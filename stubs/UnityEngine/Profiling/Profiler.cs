// Stand-in for Unity (UnityEngine.Profiling): Profiler - only its switch; nothing is profiled. Written from what the game's scripts call.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
    }
}
