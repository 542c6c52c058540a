// Stand-in for Unity (UnityEngine): Texture and Cubemap - a size, a name and a pixel buffer (rows from the bottom, as Unity's). Written from what the game's scripts call.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal Color[] Pixels = new Color[0];

        internal Texture()
        {
        }

        public int width { get; private protected set; }

        public int height { get; private protected set; }

        // A blank (all zero) buffer of the given size.
        private protected void Allocate(int width, int height)
        {
            this.width = width;
            this.height = height;
            Pixels = new Color[width * height];
        }
    }

    public sealed class Cubemap : Texture
    {
        internal Cubemap()
        {
        }
    }
}
