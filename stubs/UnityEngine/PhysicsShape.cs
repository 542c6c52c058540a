// Stand-in for Unity (UnityEngine): the geometry behind the physics stand-in (not Unity API). A shape is a core (a point, a
// segment or an oriented box) grown by a radius: a sphere, a capsule, a box.
using System;

namespace UnityEngine
{
    internal enum ShapeCore
    {
        Point,
        Segment,
        Box,
    }

    internal struct Shape
    {
        public ShapeCore Core;
        public Vector3 A;           // the point, the segment's first end, or the box's centre
        public Vector3 B;           // the segment's other end
        public Quaternion Rotation; // the box's axes
        public Vector3 Extents;     // the box's half sizes along its axes
        public float Radius;

        public static Shape Sphere(Vector3 center, float radius)
        {
            return new Shape { Core = ShapeCore.Point, A = center, B = center, Rotation = Quaternion.identity, Radius = radius };
        }

        public static Shape Capsule(Vector3 a, Vector3 b, float radius)
        {
            return new Shape { Core = ShapeCore.Segment, A = a, B = b, Rotation = Quaternion.identity, Radius = radius };
        }

        public static Shape Box(Vector3 center, Quaternion rotation, Vector3 extents)
        {
            return new Shape { Core = ShapeCore.Box, A = center, B = center, Rotation = rotation, Extents = extents };
        }

        public Vector3 Center => Core == ShapeCore.Segment ? (A + B) * 0.5f : A;

        // The world box around the shape.
        public Bounds Bounds
        {
            get
            {
                var bounds = new Bounds(A, Vector3.zero);
                if (Core == ShapeCore.Segment)
                {
                    bounds.Encapsulate(B);
                }
                else if (Core == ShapeCore.Box)
                {
                    (Vector3 x, Vector3 y, Vector3 z) = HalfAxes;
                    bounds.extents = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                        Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
                }
                bounds.extents += Vector3.one * Radius;
                return bounds;
            }
        }

        // The point of the core nearest to p.
        public Vector3 CoreClosest(Vector3 p)
        {
            switch (Core)
            {
                case ShapeCore.Segment:
                    Vector3 ab = B - A;
                    float len = ab.sqrMagnitude;
                    return len < 1e-12f ? A : A + ab * Mathf.Clamp01(Vector3.Dot(p - A, ab) / len);
                case ShapeCore.Box:
                    Vector3 local = Quaternion.Inverse(Rotation) * (p - A);
                    local = new Vector3(Mathf.Clamp(local.x, -Extents.x, Extents.x), Mathf.Clamp(local.y, -Extents.y, Extents.y),
                        Mathf.Clamp(local.z, -Extents.z, Extents.z));
                    return A + Rotation * local;
                default:
                    return A;
            }
        }

        public bool Contains(Vector3 p) => (p - CoreClosest(p)).sqrMagnitude <= Radius * Radius;

        // The point of the surface nearest to p, and the outward normal there.
        public Vector3 Surface(Vector3 p, out Vector3 normal)
        {
            if (Core == ShapeCore.Box && Radius == 0f)
            {
                Vector3 local = Quaternion.Inverse(Rotation) * (p - A);
                Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -Extents.x, Extents.x),
                    Mathf.Clamp(local.y, -Extents.y, Extents.y), Mathf.Clamp(local.z, -Extents.z, Extents.z));
                if (clamped != local)
                {
                    normal = Rotation * (local - clamped).normalized;
                    return A + Rotation * clamped;
                }
                // Inside: out through the nearest face.
                int axis = 0;
                float best = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    float gap = Get(Extents, i) - Math.Abs(Get(local, i));
                    if (gap < best)
                    {
                        best = gap;
                        axis = i;
                    }
                }
                float sign = Get(local, axis) < 0f ? -1f : 1f;
                Vector3 n = Set(Vector3.zero, axis, sign);
                normal = Rotation * n;
                return A + Rotation * Set(local, axis, sign * Get(Extents, axis));
            }
            Vector3 q = CoreClosest(p);
            Vector3 d = p - q;
            if (d.sqrMagnitude < 1e-12f)
            {
                // On the core: any direction across it.
                d = Core == ShapeCore.Segment ? Vector3.Cross(B - A, Math.Abs((B - A).normalized.y) < 0.9f ? Vector3.up : Vector3.right) : Vector3.up;
            }
            normal = d.normalized;
            return q + normal * Radius;
        }

        // Where a ray from outside first enters the shape (t along the unit direction d, at most maxDistance).
        public bool Raycast(Vector3 origin, Vector3 d, float maxDistance, out float t, out Vector3 normal)
        {
            t = float.MaxValue;
            normal = Vector3.zero;
            switch (Core)
            {
                case ShapeCore.Box:
                    RayBox(origin, d, ref t, ref normal);
                    break;
                case ShapeCore.Segment:
                    RaySphere(origin, d, A, ref t, ref normal);
                    RaySphere(origin, d, B, ref t, ref normal);
                    RayCylinder(origin, d, ref t, ref normal);
                    break;
                default:
                    RaySphere(origin, d, A, ref t, ref normal);
                    break;
            }
            return t <= maxDistance;
        }

        private void RaySphere(Vector3 o, Vector3 d, Vector3 center, ref float t, ref Vector3 normal)
        {
            Vector3 oc = o - center;
            float b = Vector3.Dot(oc, d);
            float h = b * b - (oc.sqrMagnitude - Radius * Radius);
            if (h < 0f)
            {
                return;
            }
            float hit = -b - (float)Math.Sqrt(h);
            if (hit >= 0f && hit < t)
            {
                t = hit;
                normal = (o + d * hit - center).normalized;
            }
        }

        // The side of the capsule between its two end spheres.
        private void RayCylinder(Vector3 o, Vector3 d, ref float t, ref Vector3 normal)
        {
            Vector3 ba = B - A;
            Vector3 oa = o - A;
            float baba = ba.sqrMagnitude;
            float bard = Vector3.Dot(ba, d);
            float baoa = Vector3.Dot(ba, oa);
            float a = baba - bard * bard;
            if (baba < 1e-12f || a < 1e-9f)
            {
                return;
            }
            float b = baba * Vector3.Dot(d, oa) - baoa * bard;
            float c = baba * oa.sqrMagnitude - baoa * baoa - Radius * Radius * baba;
            float h = b * b - a * c;
            if (h < 0f)
            {
                return;
            }
            float hit = (-b - (float)Math.Sqrt(h)) / a;
            float y = baoa + hit * bard;
            if (hit >= 0f && hit < t && y > 0f && y < baba)
            {
                t = hit;
                normal = (oa + d * hit - ba * (y / baba)).normalized;
            }
        }

        private void RayBox(Vector3 o, Vector3 d, ref float t, ref Vector3 normal)
        {
            Quaternion inverse = Quaternion.Inverse(Rotation);
            Vector3 lo = inverse * (o - A);
            Vector3 ld = inverse * d;
            float enter = float.MinValue;
            float exit = float.MaxValue;
            int enterAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                float p = Get(lo, i), v = Get(ld, i), e = Get(Extents, i);
                if (Math.Abs(v) < 1e-9f)
                {
                    if (Math.Abs(p) > e)
                    {
                        return;
                    }
                    continue;
                }
                float t1 = (-e - p) / v;
                float t2 = (e - p) / v;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > enter)
                {
                    enter = t1;
                    enterAxis = i;
                }
                exit = Math.Min(exit, t2);
            }
            if (enterAxis < 0 || enter > exit || enter < 0f || enter >= t)
            {
                return;
            }
            t = enter;
            normal = Rotation * Set(Vector3.zero, enterAxis, Get(ld, enterAxis) > 0f ? -1f : 1f);
        }

        // The distance between the two cores and the nearest points on each (alternate projections: exact for a point,
        // converging for the rest; stops early once closer than stopAt).
        public static float CoreDistance(Shape a, Shape b, float stopAt, out Vector3 onA, out Vector3 onB)
        {
            onA = a.CoreClosest(b.Center);
            onB = b.CoreClosest(onA);
            float distance = (onA - onB).magnitude;
            for (int i = 0; i < 48 && distance > stopAt; i++)
            {
                Vector3 nextA = a.CoreClosest(onB);
                Vector3 nextB = b.CoreClosest(nextA);
                float next = (nextA - nextB).magnitude;
                onA = nextA;
                onB = nextB;
                if (distance - next < 1e-7f)
                {
                    distance = next;
                    break;
                }
                distance = next;
            }
            // Where a face meets the other core at a slant, the projections crawl and stop short. If the cores' shadows on the
            // line between the two points found are still within stopAt, a segment is searched along its length, and two
            // boxes edge by edge.
            if (distance > stopAt && a.Core != ShapeCore.Point && b.Core != ShapeCore.Point)
            {
                Vector3 n = (onA - onB) / distance;
                if (Vector3.Dot(n, a.Center - b.Center) - a.HalfWidth(n) - b.HalfWidth(n) <= stopAt)
                {
                    return a.Core == ShapeCore.Segment ? SegmentDistance(a, b, stopAt, out onA, out onB)
                        : b.Core == ShapeCore.Segment ? SegmentDistance(b, a, stopAt, out onB, out onA)
                        : BoxDistance(a, b, stopAt, out onA, out onB);
                }
            }
            return distance;
        }

        // Half the length of a segment's or a box's shadow on the unit direction n.
        private float HalfWidth(Vector3 n)
        {
            if (Core == ShapeCore.Segment)
            {
                return Math.Abs(Vector3.Dot(n, B - A)) * 0.5f;
            }
            (Vector3 x, Vector3 y, Vector3 z) = HalfAxes;
            return Math.Abs(Vector3.Dot(n, x)) + Math.Abs(Vector3.Dot(n, y)) + Math.Abs(Vector3.Dot(n, z));
        }

        // The box's half sizes along its axes, in the world.
        private (Vector3, Vector3, Vector3) HalfAxes => (Rotation * new Vector3(Extents.x, 0f, 0f),
            Rotation * new Vector3(0f, Extents.y, 0f), Rotation * new Vector3(0f, 0f, Extents.z));

        // The distance from a point running along a's segment to b's core is convex in where the point is: the third of the
        // segment past the farther of two inner points is cut off, again and again, down to the nearest point.
        private static float SegmentDistance(Shape a, Shape b, float stopAt, out Vector3 onA, out Vector3 onB)
        {
            float lo = 0f;
            float hi = 1f;
            float distance = float.MaxValue;
            onA = onB = a.A;
            for (int i = 0; i < 40 && distance > stopAt; i++)
            {
                Vector3 p1 = Vector3.Lerp(a.A, a.B, lo + (hi - lo) / 3f);
                Vector3 p2 = Vector3.Lerp(a.A, a.B, hi - (hi - lo) / 3f);
                Vector3 q1 = b.CoreClosest(p1);
                Vector3 q2 = b.CoreClosest(p2);
                float d1 = (p1 - q1).magnitude;
                float d2 = (p2 - q2).magnitude;
                if (d1 < d2)
                {
                    hi -= (hi - lo) / 3f;
                    (distance, onA, onB) = (d1, p1, q1);
                }
                else
                {
                    lo += (hi - lo) / 3f;
                    (distance, onA, onB) = (d2, p2, q2);
                }
            }
            return distance;
        }

        // Two boxes' nearest points: one of them lies on an edge of one box (if the boxes meet, an edge of one meets the
        // other, or one holds the other and its edges are inside).
        private static float BoxDistance(Shape a, Shape b, float stopAt, out Vector3 onA, out Vector3 onB)
        {
            float distance = float.MaxValue;
            onA = a.A;
            onB = b.A;
            for (int side = 0; side < 2 && distance > stopAt; side++)
            {
                Shape from = side == 0 ? a : b;
                Shape to = side == 0 ? b : a;
                (Vector3 x, Vector3 y, Vector3 z) = from.HalfAxes;
                Vector3[] axes = { x, y, z };
                for (int edge = 0; edge < 12 && distance > stopAt; edge++)
                {
                    int axis = edge / 4;
                    Vector3 middle = from.A + axes[(axis + 1) % 3] * (edge % 2 == 0 ? 1f : -1f)
                        + axes[(axis + 2) % 3] * (edge % 4 < 2 ? 1f : -1f);
                    Shape line = Capsule(middle - axes[axis], middle + axes[axis], 0f);
                    float d = SegmentDistance(line, to, stopAt, out Vector3 onEdge, out Vector3 onTo);
                    if (d < distance)
                    {
                        distance = d;
                        (onA, onB) = side == 0 ? (onEdge, onTo) : (onTo, onEdge);
                    }
                }
            }
            return distance;
        }

        public static bool Overlap(Shape a, Shape b, float margin = 0f)
        {
            if (!a.Bounds.Intersects(Grow(b.Bounds, margin)))
            {
                return false;
            }
            float reach = a.Radius + b.Radius + margin + 1e-5f;
            return CoreDistance(a, b, reach, out _, out _) <= reach;
        }

        // Where two touching shapes meet: the nearest points of each surface to the other, and the normal pointing from b
        // towards a.
        public static void Contact(Shape a, Shape b, out Vector3 onA, out Vector3 onB, out Vector3 normal)
        {
            float distance = CoreDistance(a, b, 0f, out Vector3 coreA, out Vector3 coreB);
            if (distance > 1e-4f)
            {
                normal = (coreA - coreB) / distance;
                onA = coreA - normal * a.Radius;
                onB = coreB + normal * b.Radius;
                return;
            }
            // The cores meet: out of b through its surface nearest to a's centre.
            onB = b.Surface(a.Center, out normal);
            onA = onB;
        }

        // A sphere or a box moved along the unit direction d for the whole of [0, distance]: exact for the sphere and for a box
        // moved along one of its axes, the box around the sweep otherwise.
        public Shape Swept(Vector3 d, float distance)
        {
            Vector3 move = d * distance;
            if (Core == ShapeCore.Point)
            {
                return Capsule(A, A + move, Radius);
            }
            Vector3 local = Quaternion.Inverse(Rotation) * move * 0.5f;
            Shape swept = Moved(move * 0.5f);
            swept.Extents += new Vector3(Math.Abs(local.x), Math.Abs(local.y), Math.Abs(local.z));
            return swept;
        }

        public Shape Moved(Vector3 offset)
        {
            Shape s = this;
            s.A += offset;
            s.B += offset;
            return s;
        }

        private static Bounds Grow(Bounds b, float margin)
        {
            b.extents += Vector3.one * margin;
            return b;
        }

        private static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        private static Vector3 Set(Vector3 v, int i, float value)
        {
            if (i == 0)
            {
                v.x = value;
            }
            else if (i == 1)
            {
                v.y = value;
            }
            else
            {
                v.z = value;
            }
            return v;
        }
    }
}
