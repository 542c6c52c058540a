// Stand-in for Unity (UnityEngine): Collider, SphereCollider, BoxCollider, CapsuleCollider, MeshCollider - their shapes in the
// world, for the physics stand-in's queries and contacts. Written from what the game's scripts call.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField]
        private bool _enabled = true;

        [SerializeField]
        private bool _isTrigger;

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public bool isTrigger
        {
            get => _isTrigger;
            set => _isTrigger = value;
        }

        // The world-space box around the collider.
        public Bounds bounds => WorldShape().Bounds;

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // Enabled, on an object active in the scene, and not destroyed.
        internal bool IsLive => this != null && _enabled && gameObject.activeInHierarchy;

        internal abstract Shape WorldShape();

        // The largest of the scale's sizes (a sphere stays round).
        internal static float MaxAbs(float a, float b, float c) => Math.Max(Math.Abs(a), Math.Max(Math.Abs(b), Math.Abs(c)));

        internal Vector3 WorldCenter(Vector3 localCenter)
        {
            return transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, localCenter);
        }

        internal Shape WorldBox(Vector3 localCenter, Vector3 localSize)
        {
            Vector3 half = Vector3.Scale(transform.lossyScale, localSize * 0.5f);
            return Shape.Box(WorldCenter(localCenter), transform.rotation, new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 scale = transform.lossyScale;
            return Shape.Sphere(WorldCenter(center), radius * MaxAbs(scale.x, scale.y, scale.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Shape WorldShape() => WorldBox(center, size);
    }

    // Along the object's y axis.
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override Shape WorldShape()
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.z));
            float half = Math.Max(0f, height * Math.Abs(scale.y) * 0.5f - r);
            Vector3 up = transform.rotation * Vector3.up;
            Vector3 c = WorldCenter(center);
            return Shape.Capsule(c - up * half, c + up * half, r);
        }
    }

    // Stands as the box of its mesh's bounds (the MeshFilter's mesh when none is set, as the inspector does; a unit box
    // when there is no mesh at all).
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override Shape WorldShape()
        {
            Mesh mesh = sharedMesh;
            if (mesh == null)
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                mesh = filter != null ? filter.sharedMesh : null;
            }
            // Unity's MeshCollider with no mesh has no shape; here a unit box is used.
            Bounds bounds = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
            return WorldBox(bounds.center, bounds.size);
        }
    }
}
