// Stand-in for Unity (UnityEngine): Rigidbody and ForceMode - the body moves by its velocity in Physics.Simulate (gravity when
// useGravity); no collision response but for stopping at colliders and resting on static ones (Physics). Written from what
// the game's scripts call.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    public class Rigidbody : Component
    {
        [SerializeField]
        private float _mass = 1f;

        [SerializeField]
        private bool _useGravity = true;

        [SerializeField]
        private bool _isKinematic;

        // Forces waiting for the next step (ForceMode.Force and Acceleration), as a velocity change per second.
        private Vector3 _acceleration;

        public Vector3 velocity { get; set; }

        // Radians per second, around the world axes.
        public Vector3 angularVelocity { get; set; }

        public float mass
        {
            get => _mass;
            set => _mass = value;
        }

        public bool useGravity
        {
            get => _useGravity;
            set => _useGravity = value;
        }

        public bool isKinematic
        {
            get => _isKinematic;
            set => _isKinematic = value;
        }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        // force in the body's own axes.
        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            Vector3 world = transform.rotation * force;
            switch (mode)
            {
                case ForceMode.VelocityChange:
                    velocity += world;
                    break;
                case ForceMode.Impulse:
                    velocity += world / _mass;
                    break;
                case ForceMode.Acceleration:
                    _acceleration += world;
                    break;
                default:
                    _acceleration += world / _mass;
                    break;
            }
        }

        // Physics.Simulate's step: first the forces and gravity change the velocity (then the joints hold it)...
        internal void Accelerate(float dt, Vector3 gravity)
        {
            Vector3 acceleration = _acceleration;
            _acceleration = Vector3.zero;
            if (_isKinematic)
            {
                return;
            }
            if (_useGravity)
            {
                acceleration += gravity;
            }
            velocity += acceleration * dt;
        }

        // ...then the body moves by its velocity and turns by its angular velocity.
        internal void Move(float dt)
        {
            if (_isKinematic)
            {
                return;
            }
            transform.position += velocity * dt;
            Vector3 w = angularVelocity;
            if (w.sqrMagnitude > 0f)
            {
                transform.rotation = Quaternion.Normalize(Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation);
            }
        }
    }
}
