// Stand-in for Unity (UnityEngine): Screen - the headset's fixed eye-buffer size. Written from what the game's scripts call.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Always 1920; Unity reports the current window's width.
        /// </summary>
        public static int width => 1920;

        public static int height => 1080;
    }
}
