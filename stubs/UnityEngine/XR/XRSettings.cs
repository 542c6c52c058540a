// Stand-in for Unity (UnityEngine.XR): the game only names the namespace (PointerManager's using line); nothing in it is called.
namespace UnityEngine.XR
{
    internal static class XRSettings
    {
    }
}
