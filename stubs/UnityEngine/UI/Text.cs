// Stand-in for Unity (UnityEngine.UI): Text - holds its string and layout settings. Written from what the game's scripts call.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string _text = "";

        [SerializeField]
        private TextAnchor _alignment = TextAnchor.UpperLeft;

        [SerializeField]
        private int _fontSize = 14;

        [SerializeField]
        private float _lineSpacing = 1f;

        [SerializeField]
        private bool _resizeTextForBestFit;

        public string text
        {
            get => _text;
            set => _text = value;
        }

        public TextAnchor alignment
        {
            get => _alignment;
            set => _alignment = value;
        }

        public int fontSize
        {
            get => _fontSize;
            set => _fontSize = value;
        }

        public float lineSpacing
        {
            get => _lineSpacing;
            set => _lineSpacing = value;
        }

        /// <summary>
        /// This is only stored and no size is ever fitted here, while Unity sizes the drawn text
        /// between its best-fit limits.
        /// </summary>
        public bool resizeTextForBestFit
        {
            get => _resizeTextForBestFit;
            set => _resizeTextForBestFit = value;
        }
    }
}
