// Stand-in for Unity (UnityEngine): AnimationClip - a state's clip: its name and length. Written from what the game's scripts call.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }
}
