// Stand-in for Unity (UnityEngine): AnimatorStateInfo and AnimatorTransitionInfo - what an animator reports of its state. Written from what the game's scripts call.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float length)
        {
            this.fullPathHash = fullPathHash;
            this.shortNameHash = shortNameHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public int fullPathHash { get; }

        public int shortNameHash { get; }

        // Plays done: 2.5 is half-way through the third.
        public float normalizedTime { get; }

        public float length { get; }

        // The full path ("Base Layer.Capybara_Idle_Sit") or the short name ("Capybara_Idle_Sit").
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash != 0 && (hash == fullPathHash || hash == shortNameHash);
        }
    }

    // Transitions are instant here: nothing to report.
    public struct AnimatorTransitionInfo
    {
    }
}
