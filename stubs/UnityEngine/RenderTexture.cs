// Stand-in for Unity (UnityEngine): RenderTexture - a target a camera would draw into; it stays blank (no renderer). Written from what the game's scripts call.
namespace UnityEngine
{
    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            Allocate(width, height);
        }

        public static RenderTexture active { get; set; }

        // Engine.Reset.
        internal static void Reset() => active = null;

        public void Release()
        {
            Pixels = new Color[width * height];
        }
    }
}
