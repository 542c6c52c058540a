// Stand-in for Unity (UnityEngine.UI): Image - holds its sprite. Written from what the game's scripts call.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite _sprite;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }
    }
}
