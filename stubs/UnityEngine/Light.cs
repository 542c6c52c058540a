// Stand-in for Unity (UnityEngine): Light - holds its colour and intensity; nothing is lit. Written from what the game's scripts call.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        [SerializeField]
        private Color _color = Color.white;

        [SerializeField]
        private float _intensity = 1f;

        public Color color
        {
            get => _color;
            set => _color = value;
        }

        public float intensity
        {
            get => _intensity;
            set => _intensity = value;
        }
    }
}
