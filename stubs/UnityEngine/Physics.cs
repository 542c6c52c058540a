// Stand-in for Unity (UnityEngine): Physics, RaycastHit, QueryTriggerInteraction - ray, sphere and box casts against the live
// colliders' shapes (layer masks and triggers honoured, nearest first); Simulate moves the Rigidbodies by their velocity, holds
// and breaks joints, and sends OnTriggerEnter/Exit and OnCollisionEnter/Exit by overlap. No collision response, but for
// moving bodies stopping at the colliders that don't move in the step (static ones, without a Rigidbody, and those of
// kinematic or still bodies), and falling bodies coming to rest on a static collider under them.
// Written from what the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2,
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }

        // The hit Rigidbody's transform, else the collider's.
        public Transform transform
        {
            get
            {
                if (collider == null)
                {
                    return null;
                }
                Rigidbody body = collider.attachedRigidbody;
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        // Every layer but "Ignore Raycast".
        private const int DefaultRaycastLayers = ~(1 << 2);

        // Unity's default contact offset: touching colliders stay in contact within it.
        private const float ContactOffset = 0.01f;

        // Sweeps longer than this are cut short (a cast "to infinity").
        private const float MaxSweep = 10000f;

        private static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        // The pairs touching after the last step: true for a trigger pair, false for a collision.
        private static readonly Dictionary<(Collider, Collider), bool> _touching = new Dictionary<(Collider, Collider), bool>();

        private static readonly HashSet<(Collider, Collider)> _ignored = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        // The nearest hits that fit in results; returns how many were stored.
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = RayHits(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            int count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return SweepHits(Shape.Sphere(origin, radius), direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation,
            float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var box = Shape.Box(center, orientation, new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z)));
            return SweepHits(box, direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        // The two colliders no longer touch each other (no contacts, no messages).
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
            {
                _ignored.Add((collider1, collider2));
            }
            else
            {
                _ignored.Remove((collider1, collider2));
                _ignored.Remove((collider2, collider1));
            }
        }

        // One physics step: forces and gravity, joints, movement, then the contacts' enter and exit messages.
        public static void Simulate(float step)
        {
            if (step <= 0f)
            {
                return;
            }
            var bodies = new List<Rigidbody>();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body.gameObject.activeInHierarchy)
                {
                    bodies.Add(body);
                    body.Accelerate(step, Gravity);
                }
            }
            UpdateJoints(step);
            // A body under gravity on a collider without a Rigidbody (the ground) rests on it: it doesn't fall into it, and
            // friction stops it once it has moved.
            var resting = new HashSet<Rigidbody>();
            var moving = new HashSet<Rigidbody>();
            foreach (Rigidbody body in bodies)
            {
                if (body == null)
                {
                    continue;
                }
                if (body.useGravity && RestsOnStatic(body))
                {
                    resting.Add(body);
                    if (body.velocity.y < 0f)
                    {
                        body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
                    }
                }
                if (!body.isKinematic && (body.velocity != Vector3.zero || body.angularVelocity != Vector3.zero))
                {
                    moving.Add(body);
                }
            }
            List<(Collider, Shape)> statics = null;
            foreach (Rigidbody body in moving)
            {
                MoveToStatics(body, step, moving, ref statics);
                if (resting.Contains(body))
                {
                    body.velocity = Vector3.zero;
                }
            }
            UpdateContacts();
        }

        // The body moves by its velocity, but it stops where one of its colliders first meets a collider that doesn't move in
        // this step (static, or on a kinematic or still body), and only slides along one that it touches, losing its velocity
        // either way.
        private static void MoveToStatics(Rigidbody body, float step, HashSet<Rigidbody> moving, ref List<(Collider, Shape)> statics)
        {
            Vector3 move = body.velocity * step;
            if (move == Vector3.zero)
            {
                body.Move(step);
                return;
            }
            if (statics == null)
            {
                // Found once a step (they don't move), when the first body moves.
                statics = new List<(Collider, Shape)>();
                foreach (Collider collider in Object.FindObjectsOfType<Collider>())
                {
                    if (collider.IsLive && !collider.isTrigger && !moving.Contains(collider.attachedRigidbody))
                    {
                        statics.Add((collider, collider.WorldShape()));
                    }
                }
            }
            var shapes = new List<(Collider, Shape)>();
            foreach (Collider collider in body.GetComponentsInChildren<Collider>())
            {
                if (collider.IsLive && !collider.isTrigger && collider.attachedRigidbody == body)
                {
                    shapes.Add((collider, collider.WorldShape()));
                }
            }
            var ahead = new List<(Shape, Shape)>();
            bool halted = false;
            foreach ((Collider own, Shape shape) in shapes)
            {
                foreach ((Collider other, Shape target) in statics)
                {
                    if (_ignored.Contains((own, other)) || _ignored.Contains((other, own)))
                    {
                        continue;
                    }
                    if (Shape.Overlap(shape, target))
                    {
                        Shape.Contact(shape, target, out _, out _, out Vector3 normal);
                        if (Vector3.Dot(move, normal) < 0f)
                        {
                            move -= normal * Vector3.Dot(move, normal);
                            halted = true;
                        }
                    }
                    else
                    {
                        ahead.Add((shape, target));
                    }
                }
            }
            float length = move.magnitude;
            float stop = length;
            foreach ((Shape shape, Shape target) in ahead)
            {
                Bounds sweep = shape.Bounds;
                Bounds moved = shape.Moved(move).Bounds;
                sweep.Encapsulate(moved.min);
                sweep.Encapsulate(moved.max);
                if (stop > 0f && sweep.Intersects(target.Bounds))
                {
                    stop = Math.Min(stop, FirstTouch(shape, move / length, stop, target));
                }
            }
            if (halted || stop < length)
            {
                body.velocity = length > 0f ? move * (stop / length / step) : Vector3.zero;
                body.Move(step);
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
                return;
            }
            body.Move(step);
        }

        // How far the shape goes along the unit direction d, at most length, until it touches target: tried every 2 cm (a
        // thinner collider may be passed), then halved down to the touch. length if it doesn't touch it.
        private static float FirstTouch(Shape shape, Vector3 d, float length, Shape target)
        {
            float lo = 0f;
            for (float hi = Math.Min(0.02f, length); ; hi = Math.Min(hi + 0.02f, length))
            {
                if (Shape.Overlap(shape.Moved(d * hi), target))
                {
                    return Halve(lo, hi, mid => Shape.Overlap(shape.Moved(d * mid), target));
                }
                if (hi >= length)
                {
                    return length;
                }
                lo = hi;
            }
        }

        // The least distance in (lo, hi] at which touches holds, given that it holds at hi and not at lo.
        private static float Halve(float lo, float hi, Func<float, bool> touches)
        {
            for (int i = 0; i < 24 && hi - lo > 1e-5f; i++)
            {
                float mid = (lo + hi) * 0.5f;
                if (touches(mid))
                {
                    hi = mid;
                }
                else
                {
                    lo = mid;
                }
            }
            return hi;
        }

        // Whether one of the body's colliders touched a collider without a Rigidbody under it after the last step (the
        // contact's normal pointing up; one at its side doesn't hold it).
        private static bool RestsOnStatic(Rigidbody body)
        {
            foreach (KeyValuePair<(Collider, Collider), bool> pair in _touching)
            {
                (Collider a, Collider b) = pair.Key;
                if (!pair.Value && a != null && b != null && a.IsLive && b.IsLive
                    && (a.attachedRigidbody == null) != (b.attachedRigidbody == null))
                {
                    (Collider own, Collider other) = a.attachedRigidbody == null ? (b, a) : (a, b);
                    if (own.attachedRigidbody == body)
                    {
                        Shape.Contact(own.WorldShape(), other.WorldShape(), out _, out _, out Vector3 normal);
                        if (normal.y > 0.5f)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        // Clears what the physics keeps between steps (Engine.Reset).
        internal static void Reset()
        {
            _touching.Clear();
            _ignored.Clear();
        }

        private static bool Accepts(Collider collider, int layerMask, QueryTriggerInteraction query)
        {
            return collider.IsLive && (layerMask & (1 << collider.gameObject.layer)) != 0
                && !(collider.isTrigger && query == QueryTriggerInteraction.Ignore);
        }

        private static List<RaycastHit> RayHits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction query)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
            {
                return hits;
            }
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!Accepts(collider, layerMask, query))
                {
                    continue;
                }
                Shape shape = collider.WorldShape();
                // As in Unity, a ray that starts inside a collider doesn't hit it.
                if (!shape.Contains(origin) && shape.Raycast(origin, d, maxDistance, out float t, out Vector3 normal))
                {
                    hits.Add(new RaycastHit { point = origin + d * t, normal = normal, distance = t, collider = collider });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // The shape moved along direction: each collider it meets, where it first touches it. Colliders it overlaps at the
        // start are hit at distance 0, with point zero and the normal against the direction, as in Unity.
        private static RaycastHit[] SweepHits(Shape shape, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction query)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            if (d == Vector3.zero)
            {
                return hits.ToArray();
            }
            float length = Math.Min(maxDistance, MaxSweep);
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!Accepts(collider, layerMask, query))
                {
                    continue;
                }
                Shape target = collider.WorldShape();
                if (Shape.Overlap(shape, target))
                {
                    hits.Add(new RaycastHit { point = Vector3.zero, normal = -d, distance = 0f, collider = collider });
                    continue;
                }
                if (!Shape.Overlap(shape.Swept(d, length), target))
                {
                    continue;
                }
                // The sweep only grows with its length: halve towards the first touch.
                float hi = Halve(0f, length, mid => Shape.Overlap(shape.Swept(d, mid), target));
                Shape.Contact(shape.Moved(d * hi), target, out _, out Vector3 point, out Vector3 normal);
                hits.Add(new RaycastHit { point = point, normal = normal, distance = hi, collider = collider });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // A joint holds its body to the connected body's velocity; the pull on it is the velocity change per step, times the
        // mass, of its body and the bodies hanging from it through other joints.
        private static void UpdateJoints(float step)
        {
            var joints = new List<Joint>();
            foreach (Joint joint in Object.FindObjectsOfType<Joint>())
            {
                Rigidbody body = joint.GetComponent<Rigidbody>();
                if (joint.gameObject.activeInHierarchy && body != null && !body.isKinematic)
                {
                    joints.Add(joint);
                }
            }
            var forces = new float[joints.Count];
            for (int i = 0; i < joints.Count; i++)
            {
                Rigidbody connected = joints[i].connectedBody;
                Vector3 held = connected != null ? connected.velocity : Vector3.zero;
                var hanging = new List<Rigidbody> { joints[i].GetComponent<Rigidbody>() };
                for (int k = 0; k < hanging.Count; k++)
                {
                    foreach (Joint other in joints)
                    {
                        Rigidbody body = other.GetComponent<Rigidbody>();
                        if (other.connectedBody == hanging[k] && !hanging.Contains(body))
                        {
                            hanging.Add(body);
                        }
                    }
                }
                foreach (Rigidbody body in hanging)
                {
                    forces[i] += body.mass * (body.velocity - held).magnitude / step;
                }
            }
            for (int i = 0; i < joints.Count; i++)
            {
                Joint joint = joints[i];
                if (forces[i] > joint.breakForce)
                {
                    GameObject owner = joint.gameObject;
                    Object.Destroy(joint);
                    Engine.SendMessageTo(owner, "OnJointBreak", forces[i]);
                    continue;
                }
                Rigidbody body = joint.GetComponent<Rigidbody>();
                Rigidbody connected = joint.connectedBody;
                body.velocity = connected != null ? connected.velocity : Vector3.zero;
                body.angularVelocity = connected != null ? connected.angularVelocity : Vector3.zero;
            }
        }

        // Pairs with at least one Rigidbody: a trigger pair touches while the shapes overlap; a collision starts when a
        // moving (non-kinematic) body meets a collider and lasts while they stay within the contact offset.
        private static void UpdateContacts()
        {
            var colliders = new List<Collider>();
            var shapes = new List<Shape>();
            var bodies = new List<Rigidbody>();
            var boxes = new List<Bounds>();
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider.IsLive)
                {
                    colliders.Add(collider);
                    Shape shape = collider.WorldShape();
                    shapes.Add(shape);
                    Rigidbody body = collider.attachedRigidbody;
                    bodies.Add(body == null ? null : body);
                    Bounds box = shape.Bounds;
                    box.extents += Vector3.one * ContactOffset;
                    boxes.Add(box);
                }
            }
            var now = new Dictionary<(Collider, Collider), bool>();
            var contacts = new Dictionary<(Collider, Collider), ContactPoint>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if (ReferenceEquals(bodies[i], bodies[j]) || !boxes[i].Intersects(boxes[j])
                        || (_ignored.Count > 0 && (_ignored.Contains((a, b)) || _ignored.Contains((b, a)))))
                    {
                        continue;
                    }
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool was = _touching.TryGetValue((a, b), out bool wasTrigger) && wasTrigger == trigger;
                    (Collider, Collider) key = (a, b);
                    if (!was && _touching.TryGetValue((b, a), out wasTrigger) && wasTrigger == trigger)
                    {
                        was = true;
                        key = (b, a);
                    }
                    bool touching;
                    if (trigger)
                    {
                        touching = Shape.Overlap(shapes[i], shapes[j]);
                    }
                    else
                    {
                        bool moving = (bodies[i] is object && !bodies[i].isKinematic) || (bodies[j] is object && !bodies[j].isKinematic);
                        touching = (was || moving) && Shape.Overlap(shapes[i], shapes[j], was ? ContactOffset : 0f);
                    }
                    if (touching)
                    {
                        now[key] = trigger;
                        if (!was && !trigger)
                        {
                            // Seen from a: the normal points from b towards a; the point is on the surface of the one
                            // that doesn't move, else midway.
                            Shape.Contact(shapes[i], shapes[j], out Vector3 onA, out Vector3 onB, out Vector3 normal);
                            bool aMoves = bodies[i] is object && !bodies[i].isKinematic;
                            bool bMoves = bodies[j] is object && !bodies[j].isKinematic;
                            Vector3 point = aMoves == bMoves ? (onA + onB) * 0.5f : aMoves ? onB : onA;
                            contacts[key] = new ContactPoint(point, normal, b);
                        }
                    }
                }
            }
            var exits = new List<KeyValuePair<(Collider, Collider), bool>>();
            foreach (KeyValuePair<(Collider, Collider), bool> pair in _touching)
            {
                if (!now.ContainsKey(pair.Key))
                {
                    exits.Add(pair);
                }
            }
            var enters = new List<KeyValuePair<(Collider, Collider), bool>>();
            foreach (KeyValuePair<(Collider, Collider), bool> pair in now)
            {
                if (!_touching.ContainsKey(pair.Key))
                {
                    enters.Add(pair);
                }
            }
            _touching.Clear();
            foreach (KeyValuePair<(Collider, Collider), bool> pair in now)
            {
                _touching.Add(pair.Key, pair.Value);
            }
            foreach (KeyValuePair<(Collider, Collider), bool> pair in exits)
            {
                (Collider a, Collider b) = pair.Key;
                if (pair.Value)
                {
                    // As in Unity, a trigger that is disabled, deactivated or destroyed sends no exit.
                    if (a.IsLive && b.IsLive)
                    {
                        SendBoth(a, b, "OnTriggerExit", b, a);
                    }
                }
                else if (a != null && b != null)
                {
                    // A collider disabled or deactivated ends its collisions; a destroyed one ends them silently.
                    SendBoth(a, b, "OnCollisionExit", new Collision(b, new ContactPoint[0]), new Collision(a, new ContactPoint[0]));
                }
            }
            foreach (KeyValuePair<(Collider, Collider), bool> pair in enters)
            {
                (Collider a, Collider b) = pair.Key;
                if (pair.Value)
                {
                    SendBoth(a, b, "OnTriggerEnter", b, a);
                }
                else
                {
                    ContactPoint contact = contacts[pair.Key];
                    SendBoth(a, b, "OnCollisionEnter", new Collision(b, new[] { contact }),
                        new Collision(a, new[] { new ContactPoint(contact.point, -contact.normal, a) }));
                }
            }
        }

        // toA goes to a's object (and its Rigidbody's, if elsewhere), toB to b's.
        private static void SendBoth(Collider a, Collider b, string message, object toA, object toB)
        {
            SendFrom(a, message, toA);
            SendFrom(b, message, toB);
        }

        private static void SendFrom(Collider collider, string message, object argument)
        {
            if (collider == null || !collider.gameObject.activeInHierarchy)
            {
                return;
            }
            Engine.SendMessageTo(collider.gameObject, message, argument);
            Rigidbody body = collider.attachedRigidbody;
            if (body != null && body.gameObject != collider.gameObject)
            {
                Engine.SendMessageTo(body.gameObject, message, argument);
            }
        }
    }
}
