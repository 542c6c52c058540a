// Stand-in for Unity (UnityEngine): SpriteRenderer - holds its sprite, tint and flip. Written from what the game's scripts call.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite _sprite;

        [SerializeField]
        private Color _color = Color.white;

        [SerializeField]
        private bool _flipX;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        public Color color
        {
            get => _color;
            set => _color = value;
        }

        public bool flipX
        {
            get => _flipX;
            set => _flipX = value;
        }
    }
}
