// Stand-in for Unity (UnityEngine): Texture2D - a pixel buffer that can be read back, filled from a render texture and coded (ImageConversion). Written from what the game's scripts call.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public sealed class Texture2D : Texture
    {
        // Blank texture (Resources placeholders): no pixels until an image is loaded into it.
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            Allocate(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        public Color GetPixel(int x, int y) => Pixels[y * width + x];

        public void SetPixel(int x, int y, Color color) => Pixels[y * width + x] = color;

        // Nothing to upload: the buffer is the texture.
        public void Apply()
        {
        }

        // Copies from RenderTexture.active (blank: no renderer draws into it) into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var active = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y;
            int w = Math.Min((int)source.width, width - destX), h = Math.Min((int)source.height, height - destY);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    bool inside = active != null && sx + x < active.width && sy + y < active.height;
                    Pixels[(destY + y) * width + destX + x] = inside ? active.Pixels[(sy + y) * active.width + sx + x] : default;
                }
            }
        }

        internal void Replace(int width, int height, Color[] pixels)
        {
            Allocate(width, height);
            Pixels = pixels;
        }
    }
}
