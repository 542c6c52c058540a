// Stand-in for Unity (UnityEngine): RectTransform - a Transform with the size of its UI rectangle. Written from what the game's scripts call.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField]
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        [SerializeField]
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => _sizeDelta = value;
        }

        public Vector2 pivot
        {
            get => _pivot;
            set => _pivot = value;
        }

        // The rectangle around the pivot (anchors together, as the game's UI has them).
        public Rect rect => new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y);
    }
}
