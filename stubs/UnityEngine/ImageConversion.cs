// Stand-in for Unity (UnityEngine): ImageConversion - Texture2D to and from JPEG/PNG bytes, handed on to SixLabors.ImageSharp. Written from what the game's scripts call.
using System;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    public static class ImageConversion
    {
        // Decodes the bytes and gives the texture the image's size and pixels; false (texture untouched) if they aren't an image.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            Image<Rgba32> image;
            try
            {
                image = Image.Load<Rgba32>(data);
            }
            catch (ImageFormatException)
            {
                return false;
            }
            using (image)
            {
                var pixels = new Color[image.Width * image.Height];
                for (int row = 0; row < image.Height; row++)
                {
                    // Image rows run from the top, a texture's from the bottom.
                    int y = image.Height - 1 - row;
                    for (int x = 0; x < image.Width; x++)
                    {
                        var p = image[x, row];
                        pixels[y * image.Width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                    }
                }
                tex.Replace(image.Width, image.Height, pixels);
            }
            return true;
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            using (var image = ToImage(tex))
            using (var stream = new MemoryStream())
            {
                image.SaveAsJpeg(stream, new JpegEncoder { Quality = Math.Clamp(quality, 1, 100) });
                return stream.ToArray();
            }
        }

        private static Image<Rgba32> ToImage(Texture2D tex)
        {
            var image = new Image<Rgba32>(tex.width, tex.height);
            for (int row = 0; row < tex.height; row++)
            {
                int y = tex.height - 1 - row;
                for (int x = 0; x < tex.width; x++)
                {
                    var c = tex.Pixels[y * tex.width + x];
                    image[x, row] = new Rgba32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
                }
            }
            return image;
        }

        private static byte Byte(float value) => (byte)Math.Round(Math.Clamp(value, 0f, 1f) * 255f);
    }
}
