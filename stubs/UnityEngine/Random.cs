// Stand-in for Unity (UnityEngine): Random. Written from what the game's scripts call.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        // Fixes the sequence (play/ and tests use it so that runs repeat).
        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        // In [0, 1], both ends included.
        public static float value => (float)(_random.Next(0, 0x1000001) / (double)0x1000000);

        // Inclusive of both ends.
        public static float Range(float min, float max) => min + (max - min) * value;

        // Max exclusive; min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
    }
}
