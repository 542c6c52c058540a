// Stand-in for Unity (UnityEngine): RenderSettings - the scene's sky and fog settings, held as set. Written from what the game's scripts call.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Material skybox { get; set; }

        public static Color ambientSkyColor { get; set; }

        public static Color ambientEquatorColor { get; set; }

        public static Color ambientGroundColor { get; set; }

        public static Color fogColor { get; set; }

        public static float fogStartDistance { get; set; }

        public static float fogEndDistance { get; set; }

        // Engine.Reset: back to a fresh process's settings.
        internal static void Reset()
        {
            skybox = null;
            ambientSkyColor = ambientEquatorColor = ambientGroundColor = fogColor = default;
            fogStartDistance = fogEndDistance = 0f;
        }
    }
}
