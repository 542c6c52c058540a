// Stand-in for Unity (UnityEngine): Sprite - a rectangle of a texture. Written from what the game's scripts call.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        // Blank sprite (Resources placeholders): no texture.
        internal Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
