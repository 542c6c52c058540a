// Stand-in for Unity (UnityEngine.Assertions): the game only names the namespace (ToolManager's using line); nothing in it is called.
namespace UnityEngine.Assertions
{
    internal static class Assert
    {
    }
}
