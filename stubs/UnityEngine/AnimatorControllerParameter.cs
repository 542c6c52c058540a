// Stand-in for Unity (UnityEngine): AnimatorControllerParameter and its type - an animator parameter's name and kind. Written from what the game's scripts call.
namespace UnityEngine
{
    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public AnimatorControllerParameterType type { get; set; }

        public int nameHash => Animator.StringToHash(name);
    }

    public enum AnimatorControllerParameterType
    {
        Float,
        Int,
        Bool,
        Trigger
    }
}
