// Stand-in for Unity (UnityEngine): Canvas - the root of a UI tree; nothing is drawn. Written from what the game's scripts call.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
