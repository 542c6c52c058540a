// Stand-in for Unity (UnityEngine.UI): Graphic and MaskableGraphic - a tinted UI element on a RectTransform; nothing is drawn. Written from what the game's scripts call.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color _color = Color.white;

        public Color color
        {
            get => _color;
            set => _color = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
