// Stand-in for Unity (UnityEngine.AI): NavMesh, NavMeshPath, NavMeshPathStatus, NavMeshHit - the whole world is walkable, paths are straight lines. Written from what the game's scripts call.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        // Every point is on the mesh: the hit is the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        internal static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, NavMeshPath path)
        {
            path.Set(new[] { sourcePosition, targetPosition });
            return true;
        }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] Corners = new Vector3[0];

        public NavMeshPathStatus status { get; private set; } = NavMeshPathStatus.PathInvalid;

        internal void Set(Vector3[] corners)
        {
            Corners = corners;
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathInvalid
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }
}
