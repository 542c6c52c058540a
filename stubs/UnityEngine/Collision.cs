// Stand-in for Unity (UnityEngine): Collision and ContactPoint, handed to OnCollisionEnter/Exit by the physics stand-in.
// Written from what the game's scripts call.
namespace UnityEngine
{
    public class Collision
    {
        internal Collision(Collider other, ContactPoint[] contacts)
        {
            collider = other;
            this.contacts = contacts;
        }

        // The other collider.
        public Collider collider { get; }

        public GameObject gameObject => collider.gameObject;

        // Empty in OnCollisionExit.
        public ContactPoint[] contacts { get; }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }

        // Points away from the other collider.
        public Vector3 normal { get; }

        public Collider otherCollider { get; }
    }
}
