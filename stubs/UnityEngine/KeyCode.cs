// Stand-in for Unity (UnityEngine): KeyCode - the keys the game reads (Unity's values). Written from what the game's scripts call.
namespace UnityEngine
{
    /// <summary>
    /// Only three of Unity's keys are defined here; Unity's KeyCode has many more.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        D = 100
    }
}
