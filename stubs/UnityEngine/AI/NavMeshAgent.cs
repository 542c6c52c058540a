// Stand-in for Unity (UnityEngine.AI): NavMeshAgent - follows its straight-line path at its speed, turning to face the way it goes. Written from what the game's scripts call.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool updateUpAxis = true;
        public bool isStopped;

        private Vector3[] _corners;
        private int _nextCorner;

        public Vector3 velocity { get; private set; }

        public bool hasPath => _corners != null;

        // Paths are worked out at once: none is ever pending.
        public bool pathPending => false;

        // Follows a copy of the given path.
        public NavMeshPath path
        {
            set
            {
                _corners = value.status == NavMeshPathStatus.PathComplete ? (Vector3[])value.Corners.Clone() : null;
                _nextCorner = 1;
            }
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) => NavMesh.CalculatePath(transform.position, targetPosition, path);

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            _corners = null;
            velocity = Vector3.zero;
            // Always true here; Unity returns false when the position is not near the NavMesh.
            return true;
        }

        // Moves every active, enabled agent in the scene along its path (called by Engine.Frame, after the animators).
        internal static void UpdateAll(float deltaTime)
        {
            foreach (NavMeshAgent agent in Object.FindObjectsOfType<NavMeshAgent>())
            {
                if (agent.isActiveAndEnabled)
                {
                    agent.Step(deltaTime);
                }
            }
        }

        private void Step(float deltaTime)
        {
            velocity = Vector3.zero;
            if (_corners == null || isStopped)
            {
                return;
            }
            float step = speed * deltaTime;
            Vector3 position = transform.position;
            while (_nextCorner < _corners.Length)
            {
                Vector3 toCorner = _corners[_nextCorner] - position;
                float distance = toCorner.magnitude;
                if (distance > step)
                {
                    Vector3 direction = toCorner / distance;
                    transform.position = position + direction * step;
                    // Full speed at once and a snap turn; Unity's agent accelerates and turns
                    // gradually.
                    velocity = direction * speed;
                    var flat = new Vector3(direction.x, 0f, direction.z);
                    if (flat.sqrMagnitude > 1e-6f)
                    {
                        transform.rotation = Quaternion.LookRotation(flat);
                    }
                    return;
                }
                position = _corners[_nextCorner++];
                step -= distance;
            }
            // Arrived: the path is done.
            transform.position = position;
            _corners = null;
        }
    }
}
