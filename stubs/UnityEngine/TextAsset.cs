// Stand-in for Unity (UnityEngine): TextAsset - a text file loaded by Resources. Written from what the game's scripts call.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
