// Stand-in for Unity's 2D physics (Rigidbody2D, Collider2D and its shapes, the 2D joints,
// Physics2D queries and contact messages), plus the 3D Rigidbody that Touchpad and Trackball
// use. Written for this project from the calls the game's scripts make; it is not Unity's code.
// The physics is plain: no motion is integrated. Bodies stay where code or the host puts them
// (PhysicsHost.Place), forces and torques only change velocities, joints only hold their
// values. Each fixed step finds the collider pairs that begin to overlap and sends
// OnTriggerEnter2D or OnCollisionEnter2D to both objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get; set; }

        public float mass { get; set; } = 1f;
        public float inertia { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool fixedAngle { get; set; }
        public float angularDrag { get; set; } = 0.05f;

        internal bool sleeping;

        /// <summary>Changes the velocity by one fixed step of the force; kinematic bodies
        /// ignore forces.</summary>
        public void AddForce(Vector2 force)
        {
            if (isKinematic || mass <= 0f)
                return;
            velocity += force / mass * Time.fixedDeltaTime;
            sleeping = false;
        }

        /// <summary>Changes the angular velocity (degrees per second) by one fixed step of the
        /// torque; kinematic bodies and bodies with a fixed angle ignore torques.</summary>
        public void AddTorque(float torque)
        {
            if (isKinematic || fixedAngle || inertia <= 0f)
                return;
            angularVelocity += torque / inertia * Time.fixedDeltaTime * Mathf.Rad2Deg;
            sleeping = false;
        }

        /// <summary>The force, plus the torque it makes about the body's position.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            Vector2 arm = position - (Vector2)transform.position;
            AddForce(force);
            AddTorque(arm.x * force.y - arm.y * force.x);
        }

        public void WakeUp()
        {
            sleeping = false;
        }
    }

    /// <summary>The 3D body: only its angular velocity (radians per second, inertia 1).</summary>
    public class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }

        public void AddTorque(Vector3 torque)
        {
            angularVelocity += torque * Time.fixedDeltaTime;
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D(string name)
        {
            this.name = name;
        }
    }

    /// <summary>A collider's outline in world space: a polygon, or a circle (with a 16-gon for
    /// its outline).</summary>
    internal sealed class Shape2D
    {
        public Vector2[] points;
        public bool isCircle;
        public Vector2 center;
        public float radius;
        public float minX, minY, maxX, maxY;

        public static Shape2D Polygon(Vector2[] points)
        {
            var s = new Shape2D { points = points };
            s.minX = s.minY = float.MaxValue;
            s.maxX = s.maxY = float.MinValue;
            foreach (Vector2 p in points)
            {
                s.minX = Math.Min(s.minX, p.x);
                s.minY = Math.Min(s.minY, p.y);
                s.maxX = Math.Max(s.maxX, p.x);
                s.maxY = Math.Max(s.maxY, p.y);
            }
            return s;
        }

        public static Shape2D Circle(Vector2 center, float radius)
        {
            var pts = new Vector2[16];
            for (int i = 0; i < pts.Length; i++)
            {
                double a = i * Math.PI * 2.0 / pts.Length;
                pts[i] = new Vector2(center.x + radius * (float)Math.Cos(a), center.y + radius * (float)Math.Sin(a));
            }
            return new Shape2D
            {
                points = pts,
                isCircle = true,
                center = center,
                radius = radius,
                minX = center.x - radius,
                minY = center.y - radius,
                maxX = center.x + radius,
                maxY = center.y + radius,
            };
        }

        public bool AabbOverlaps(Shape2D o)
        {
            return minX <= o.maxX && o.minX <= maxX && minY <= o.maxY && o.minY <= maxY;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }

        /// <summary>Shift of the shape in the object's local space.</summary>
        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D on this object or its nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        // The object's world placement, read once per shape.
        internal struct Placement
        {
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 scale;
            public Vector2 offset;

            public Vector2 ToWorld(Vector2 local)
            {
                var v = new Vector3((local.x + offset.x) * scale.x, (local.y + offset.y) * scale.y, 0f);
                Vector3 w = position + rotation * v;
                return new Vector2(w.x, w.y);
            }

            public bool Same(Placement o)
            {
                return position.Equals(o.position) && rotation.Equals(o.rotation) && scale.Equals(o.scale) && offset.Equals(o.offset);
            }
        }

        internal Placement CurrentPlacement()
        {
            Transform t = transform;
            return new Placement { position = t.position, rotation = t.rotation, scale = t.lossyScale, offset = offset };
        }

        /// <summary>The shape in world space, or null when it has none.</summary>
        internal abstract Shape2D WorldShape();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Shape2D WorldShape()
        {
            float hx = size.x / 2f, hy = size.y / 2f;
            Placement p = CurrentPlacement();
            return Shape2D.Polygon(new[]
            {
                p.ToWorld(new Vector2(-hx, -hy)),
                p.ToWorld(new Vector2(hx, -hy)),
                p.ToWorld(new Vector2(hx, hy)),
                p.ToWorld(new Vector2(-hx, hy)),
            });
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape2D WorldShape()
        {
            Placement p = CurrentPlacement();
            float scale = Math.Max(Math.Abs(p.scale.x), Math.Abs(p.scale.y));
            return Shape2D.Circle(p.ToWorld(Vector2.zero), radius * scale);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] _points =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f),
        };

        /// <summary>The outline in the object's local space (a copy each way, as in Unity).</summary>
        public Vector2[] points
        {
            get { return (Vector2[])_points.Clone(); }
            set
            {
                _points = value == null ? new Vector2[0] : (Vector2[])value.Clone();
                cached = null;
            }
        }

        // The last world shape and the placement it was made for (terrain outlines are long
        // and rarely move).
        private Shape2D cached;
        private Placement cachedFor;

        internal override Shape2D WorldShape()
        {
            if (_points.Length == 0)
                return null;
            Placement p = CurrentPlacement();
            if (cached != null && cachedFor.Same(p))
                return cached;
            var world = new Vector2[_points.Length];
            for (int i = 0; i < world.Length; i++)
                world[i] = p.ToWorld(_points[i]);
            cached = Shape2D.Polygon(world);
            cachedFor = p;
            return cached;
        }
    }

    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
        public float maxMotorTorque { get; set; }
    }

    public struct JointTranslationLimits2D
    {
        public float min { get; set; }
        public float max { get; set; }
    }

    public abstract class Joint2D : Behaviour
    {
        /// <summary>The other body, or null for a joint to a fixed point in the world.</summary>
        public Rigidbody2D connectedBody { get; set; }
    }

    public abstract class AnchoredJoint2D : Joint2D
    {
        /// <summary>In this body's local space.</summary>
        public Vector2 anchor { get; set; }

        /// <summary>In the connected body's local space, or in the world with no connected body.</summary>
        public Vector2 connectedAnchor { get; set; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
        public bool useMotor { get; set; }
        public JointMotor2D motor { get; set; }
    }

    public class SliderJoint2D : AnchoredJoint2D
    {
        /// <summary>Direction of travel in degrees.</summary>
        public float angle { get; set; }

        public bool useMotor { get; set; }
        public JointMotor2D motor { get; set; }
        public bool useLimits { get; set; }
        public JointTranslationLimits2D limits { get; set; }
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D other, Vector2 relativeVelocity)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
        }

        /// <summary>The other collider.</summary>
        public Collider2D collider { get; private set; }

        public GameObject gameObject
        {
            get { return collider == null ? null : collider.gameObject; }
        }

        /// <summary>This body's velocity minus the other's (zero for a missing body).</summary>
        public Vector2 relativeVelocity { get; private set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>The nearest hit within the distance among enabled colliders (triggers too)
        /// whose layer is in the mask. A ray that starts inside a collider hits it at the
        /// origin, distance 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            double dx = direction.x, dy = direction.y;
            double len = Math.Sqrt(dx * dx + dy * dy);
            if (len < 1e-12 || distance < 0f)
                return best;
            dx /= len;
            dy /= len;
            double bestT = double.MaxValue;
            foreach (Collider2D col in Colliders())
            {
                if ((layerMask & (1 << col.gameObject.layer)) == 0)
                    continue;
                Shape2D shape = col.WorldShape();
                if (shape == null)
                    continue;
                double t, nx, ny;
                if (!Geometry.RayHit(shape, origin.x, origin.y, dx, dy, out t, out nx, out ny))
                    continue;
                if (t > distance || t >= bestT)
                    continue;
                bestT = t;
                best.collider = col;
                best.distance = (float)t;
                best.point = new Vector2((float)(origin.x + dx * t), (float)(origin.y + dy * t));
                best.normal = new Vector2((float)nx, (float)ny);
            }
            return best;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return OverlapCircleAll(point, radius, DefaultRaycastLayers);
        }

        /// <summary>The enabled colliders (triggers too) on layers in the mask that touch the
        /// circle, in the order their objects were made.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            Shape2D circle = Shape2D.Circle(point, Math.Abs(radius));
            var found = new List<Collider2D>();
            foreach (Collider2D col in Colliders())
            {
                if ((layerMask & (1 << col.gameObject.layer)) == 0)
                    continue;
                Shape2D shape = col.WorldShape();
                if (shape != null && shape.AabbOverlaps(circle) && Geometry.Overlap(shape, circle))
                    found.Add(col);
            }
            return found.ToArray();
        }

        /// <summary>Enabled colliders on live active objects, in the order the objects were made.</summary>
        internal static List<Collider2D> Colliders()
        {
            return Engine.LiveEnabled<Collider2D>();
        }
    }

    /// <summary>Plane geometry on world-space shapes, in doubles. Touching counts as overlapping.</summary>
    internal static class Geometry
    {
        const double Eps = 1e-9;

        static double Cross(double ax, double ay, double bx, double by)
        {
            return ax * by - ay * bx;
        }

        public static bool Overlap(Shape2D a, Shape2D b)
        {
            if (a.isCircle && b.isCircle)
            {
                double dx = a.center.x - b.center.x, dy = a.center.y - b.center.y;
                double r = (double)a.radius + b.radius;
                return dx * dx + dy * dy <= r * r + Eps;
            }
            if (a.isCircle)
                return CirclePolygon(a, b.points);
            if (b.isCircle)
                return CirclePolygon(b, a.points);
            return PolygonPolygon(a, b);
        }

        static bool CirclePolygon(Shape2D circle, Vector2[] poly)
        {
            double cx = circle.center.x, cy = circle.center.y, r = circle.radius;
            if (Inside(poly, cx, cy))
                return true;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 p = poly[i], q = poly[(i + 1) % poly.Length];
                if (!EdgeNear(p, q, circle.minX, circle.minY, circle.maxX, circle.maxY))
                    continue;
                if (SegmentDistanceSq(cx, cy, p.x, p.y, q.x, q.y) <= r * r + Eps)
                    return true;
            }
            return false;
        }

        static bool PolygonPolygon(Shape2D sa, Shape2D sb)
        {
            Vector2[] a = sa.points, b = sb.points;
            // Only edges that reach into the common box of the two outlines can cross.
            double minX = Math.Max(sa.minX, sb.minX), minY = Math.Max(sa.minY, sb.minY);
            double maxX = Math.Min(sa.maxX, sb.maxX), maxY = Math.Min(sa.maxY, sb.maxY);
            List<int> edgesA = EdgesNear(a, minX, minY, maxX, maxY);
            List<int> edgesB = EdgesNear(b, minX, minY, maxX, maxY);
            foreach (int i in edgesA)
            {
                Vector2 p1 = a[i], p2 = a[(i + 1) % a.Length];
                foreach (int j in edgesB)
                {
                    Vector2 q1 = b[j], q2 = b[(j + 1) % b.Length];
                    if (SegmentsCross(p1, p2, q1, q2))
                        return true;
                }
            }
            return (b.Length > 0 && Inside(a, b[0].x, b[0].y)) || (a.Length > 0 && Inside(b, a[0].x, a[0].y));
        }

        static bool EdgeNear(Vector2 p, Vector2 q, double minX, double minY, double maxX, double maxY)
        {
            const double e = 1e-6;
            return Math.Min(p.x, q.x) <= maxX + e && Math.Max(p.x, q.x) >= minX - e
                && Math.Min(p.y, q.y) <= maxY + e && Math.Max(p.y, q.y) >= minY - e;
        }

        static List<int> EdgesNear(Vector2[] poly, double minX, double minY, double maxX, double maxY)
        {
            var list = new List<int>();
            for (int i = 0; i < poly.Length; i++)
            {
                if (EdgeNear(poly[i], poly[(i + 1) % poly.Length], minX, minY, maxX, maxY))
                    list.Add(i);
            }
            return list;
        }

        static int Side(double ax, double ay, double bx, double by, double px, double py)
        {
            double c = Cross(bx - ax, by - ay, px - ax, py - ay);
            return c > Eps ? 1 : (c < -Eps ? -1 : 0);
        }

        static bool OnSegment(double ax, double ay, double bx, double by, double px, double py)
        {
            return Math.Min(ax, bx) - Eps <= px && px <= Math.Max(ax, bx) + Eps
                && Math.Min(ay, by) - Eps <= py && py <= Math.Max(ay, by) + Eps;
        }

        static bool SegmentsCross(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
        {
            int d1 = Side(q1.x, q1.y, q2.x, q2.y, p1.x, p1.y);
            int d2 = Side(q1.x, q1.y, q2.x, q2.y, p2.x, p2.y);
            int d3 = Side(p1.x, p1.y, p2.x, p2.y, q1.x, q1.y);
            int d4 = Side(p1.x, p1.y, p2.x, p2.y, q2.x, q2.y);
            if (d1 * d2 < 0 && d3 * d4 < 0)
                return true;
            return (d1 == 0 && OnSegment(q1.x, q1.y, q2.x, q2.y, p1.x, p1.y))
                || (d2 == 0 && OnSegment(q1.x, q1.y, q2.x, q2.y, p2.x, p2.y))
                || (d3 == 0 && OnSegment(p1.x, p1.y, p2.x, p2.y, q1.x, q1.y))
                || (d4 == 0 && OnSegment(p1.x, p1.y, p2.x, p2.y, q2.x, q2.y));
        }

        static double SegmentDistanceSq(double px, double py, double ax, double ay, double bx, double by)
        {
            double ex = bx - ax, ey = by - ay;
            double len2 = ex * ex + ey * ey;
            double s = len2 <= 0 ? 0 : ((px - ax) * ex + (py - ay) * ey) / len2;
            s = Math.Max(0, Math.Min(1, s));
            double dx = ax + ex * s - px, dy = ay + ey * s - py;
            return dx * dx + dy * dy;
        }

        /// <summary>Even-odd rule, so concave outlines work; points on an edge are inside.</summary>
        public static bool Inside(Vector2[] poly, double x, double y)
        {
            if (poly.Length < 3)
                return false;
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                double xi = poly[i].x, yi = poly[i].y, xj = poly[j].x, yj = poly[j].y;
                if (SegmentDistanceSq(x, y, xi, yi, xj, yj) <= Eps)
                    return true;
                if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi)
                    inside = !inside;
            }
            return inside;
        }

        // Slab test of the ray against the shape's bounding box (touching counts).
        static bool RayMeetsBox(Shape2D shape, double ox, double oy, double dx, double dy)
        {
            const double e = 1e-6;
            double tMin = 0, tMax = double.MaxValue;
            if (!Slab(ox, dx, shape.minX - e, shape.maxX + e, ref tMin, ref tMax))
                return false;
            return Slab(oy, dy, shape.minY - e, shape.maxY + e, ref tMin, ref tMax);
        }

        static bool Slab(double o, double d, double min, double max, ref double tMin, ref double tMax)
        {
            if (Math.Abs(d) < 1e-15)
                return o >= min && o <= max;
            double t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2)
            {
                double tmp = t1;
                t1 = t2;
                t2 = tmp;
            }
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }

        /// <summary>Where a ray (unit direction) first meets the shape: distance t along it and
        /// the surface normal facing the ray. Starting inside gives t = 0 and the normal
        /// against the ray.</summary>
        public static bool RayHit(Shape2D shape, double ox, double oy, double dx, double dy, out double t, out double nx, out double ny)
        {
            t = 0;
            nx = -dx;
            ny = -dy;
            if (!RayMeetsBox(shape, ox, oy, dx, dy))
                return false;
            if (shape.isCircle)
            {
                double cx = ox - shape.center.x, cy = oy - shape.center.y, r = shape.radius;
                double c = cx * cx + cy * cy - r * r;
                if (c <= Eps)
                    return true;
                double b = cx * dx + cy * dy;
                double disc = b * b - c;
                if (b > 0 || disc < 0)
                    return false;
                t = -b - Math.Sqrt(disc);
                double hx = cx + dx * t, hy = cy + dy * t, hl = Math.Sqrt(hx * hx + hy * hy);
                nx = hl > 0 ? hx / hl : -dx;
                ny = hl > 0 ? hy / hl : -dy;
                return true;
            }
            Vector2[] poly = shape.points;
            if (Inside(poly, ox, oy))
                return true;
            bool hit = false;
            t = double.MaxValue;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 a = poly[i], b = poly[(i + 1) % poly.Length];
                double ex = b.x - a.x, ey = b.y - a.y;
                double denom = Cross(dx, dy, ex, ey);
                if (Math.Abs(denom) < 1e-15)
                    continue;
                double ax = a.x - ox, ay = a.y - oy;
                double ti = Cross(ax, ay, ex, ey) / denom;
                double si = Cross(ax, ay, dx, dy) / denom;
                if (ti < 0 || si < -Eps || si > 1 + Eps || ti >= t)
                    continue;
                hit = true;
                t = ti;
                double el = Math.Sqrt(ex * ex + ey * ey);
                nx = -ey / el;
                ny = ex / el;
                if (nx * dx + ny * dy > 0)
                {
                    nx = -nx;
                    ny = -ny;
                }
            }
            if (!hit)
                t = 0;
            return hit;
        }
    }

    public static partial class Engine
    {
        sealed class PhysicsPairComparer : IEqualityComparer<KeyValuePair<Collider2D, Collider2D>>
        {
            public bool Equals(KeyValuePair<Collider2D, Collider2D> a, KeyValuePair<Collider2D, Collider2D> b)
            {
                return (ReferenceEquals(a.Key, b.Key) && ReferenceEquals(a.Value, b.Value))
                    || (ReferenceEquals(a.Key, b.Value) && ReferenceEquals(a.Value, b.Key));
            }

            public int GetHashCode(KeyValuePair<Collider2D, Collider2D> p)
            {
                return RuntimeHelpers.GetHashCode(p.Key) ^ RuntimeHelpers.GetHashCode(p.Value);
            }
        }

        sealed class PhysicsContact
        {
            public Collider2D collider;
            public Rigidbody2D body;
            public Shape2D shape;
            public int index;
        }

        // The pairs that overlapped at the last fixed step.
        static HashSet<KeyValuePair<Collider2D, Collider2D>> physicsTouching =
            new HashSet<KeyValuePair<Collider2D, Collider2D>>(new PhysicsPairComparer());

        /// <summary>Finds the collider pairs that begin to overlap this step and sends each
        /// object OnTriggerEnter2D (either is a trigger) or OnCollisionEnter2D. As in Unity,
        /// two colliders with no Rigidbody2D between them never touch, nor do two bodies held
        /// together by an enabled joint.</summary>
        static partial void PhysicsStep()
        {
            var entries = new List<PhysicsContact>();
            foreach (Collider2D col in Physics2D.Colliders())
            {
                Shape2D shape = col.WorldShape();
                if (shape != null)
                    entries.Add(new PhysicsContact { collider = col, body = col.attachedRigidbody, shape = shape, index = entries.Count });
            }
            HashSet<(Rigidbody2D, Rigidbody2D)> jointed = PhysicsJointedBodies();

            var now = new HashSet<KeyValuePair<Collider2D, Collider2D>>(new PhysicsPairComparer());
            var begun = new List<KeyValuePair<PhysicsContact, PhysicsContact>>();
            List<PhysicsContact> sweep = entries.OrderBy(e => e.shape.minX).ThenBy(e => e.index).ToList();
            for (int i = 0; i < sweep.Count; i++)
            {
                PhysicsContact a = sweep[i];
                for (int j = i + 1; j < sweep.Count && sweep[j].shape.minX <= a.shape.maxX; j++)
                {
                    PhysicsContact b = sweep[j];
                    if (!a.shape.AabbOverlaps(b.shape) || !PhysicsCanTouch(a, b, jointed))
                        continue;
                    if (!Geometry.Overlap(a.shape, b.shape))
                        continue;
                    PhysicsContact first = a.index < b.index ? a : b, second = a.index < b.index ? b : a;
                    var pair = new KeyValuePair<Collider2D, Collider2D>(first.collider, second.collider);
                    now.Add(pair);
                    if (!physicsTouching.Contains(pair))
                        begun.Add(new KeyValuePair<PhysicsContact, PhysicsContact>(first, second));
                }
            }
            physicsTouching = now;

            foreach (var pair in begun.OrderBy(p => p.Key.index).ThenBy(p => p.Value.index))
            {
                PhysicsContact a = pair.Key, b = pair.Value;
                if (a.collider.isTrigger || b.collider.isTrigger)
                {
                    SendMessage(a.collider.gameObject, "OnTriggerEnter2D", b.collider);
                    SendMessage(b.collider.gameObject, "OnTriggerEnter2D", a.collider);
                }
                else
                {
                    Vector2 va = a.body == null ? Vector2.zero : a.body.velocity;
                    Vector2 vb = b.body == null ? Vector2.zero : b.body.velocity;
                    SendMessage(a.collider.gameObject, "OnCollisionEnter2D", new Collision2D(b.collider, va - vb));
                    SendMessage(b.collider.gameObject, "OnCollisionEnter2D", new Collision2D(a.collider, vb - va));
                }
            }
        }

        static bool PhysicsCanTouch(PhysicsContact a, PhysicsContact b, HashSet<(Rigidbody2D, Rigidbody2D)> jointed)
        {
            if (ReferenceEquals(a.collider.gameObject, b.collider.gameObject))
                return false;
            if (a.body == null && b.body == null)
                return false;
            if (ReferenceEquals(a.body, b.body))
                return false;
            return a.body == null || b.body == null
                || !jointed.Contains((a.body, b.body));
        }

        // Body pairs (both orders) held by an enabled joint that does not let them collide.
        static HashSet<(Rigidbody2D, Rigidbody2D)> PhysicsJointedBodies()
        {
            var set = new HashSet<(Rigidbody2D, Rigidbody2D)>();
            foreach (Joint2D joint in LiveEnabled<Joint2D>())
            {
                Rigidbody2D own = joint.gameObject.GetComponent<Rigidbody2D>();
                if (own == null || joint.connectedBody == null)
                    continue;
                set.Add((own, joint.connectedBody));
                set.Add((joint.connectedBody, own));
            }
            return set;
        }

        /// <summary>Enabled components of type T (joints, colliders) on live active objects.</summary>
        internal static List<T> LiveEnabled<T>() where T : Behaviour
        {
            var list = new List<T>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (T component in go.GetComponents<T>())
                {
                    if (component.enabled)
                        list.Add(component);
                }
            }
            return list;
        }
    }

    /// <summary>The host's side of the physics: the player's place command.</summary>
    public static class PhysicsHost
    {
        static readonly Dictionary<GameObject, float> lastPlaced = new Dictionary<GameObject, float>();

        /// <summary>Puts a body, found by name or else by tag among live active objects, at a
        /// world position (keeping its z), with its z rotation set when an angle is given. Its
        /// children move with it, and so do the bodies jointed to it (through enabled joints,
        /// and on through their joints, except bodies held to a fixed point in the world),
        /// turned about the placed point. Every moved Rigidbody2D gets the velocity of the
        /// move: its displacement over the time since this object was last placed (one fixed
        /// step the first time). Returns the object, or null when none is found.</summary>
        public static GameObject Place(string nameOrTag, float x, float y, float? angleDegrees)
        {
            List<GameObject> live = Engine.LiveObjects().Where(g => g.activeInHierarchy).ToList();
            GameObject target = live.FirstOrDefault(g => g.name == nameOrTag) ?? live.FirstOrDefault(g => g.tag == nameOrTag);
            if (target == null)
                return null;

            Transform tt = target.transform;
            Vector3 oldPos = tt.position;
            Quaternion oldRot = tt.rotation;
            var newPos = new Vector3(x, y, oldPos.z);
            Quaternion newRot = oldRot;
            if (angleDegrees.HasValue)
            {
                Vector3 e = oldRot.eulerAngles;
                newRot = Quaternion.Euler(e.x, e.y, angleDegrees.Value);
            }
            Quaternion turn = newRot * Quaternion.Inverse(oldRot);

            List<GameObject> moved = JointedObjects(target);
            var before = new Dictionary<Rigidbody2D, Vector3>();
            foreach (GameObject go in new[] { target }.Concat(moved))
            {
                foreach (Rigidbody2D body in go.GetComponentsInChildren<Rigidbody2D>(true))
                    before[body] = body.transform.position;
            }

            foreach (GameObject go in moved)
            {
                Transform t = go.transform;
                Vector3 p = t.position;
                Vector3 q = newPos + turn * (p - oldPos);
                t.position = new Vector3(q.x, q.y, p.z);
                t.rotation = turn * t.rotation;
            }
            tt.position = newPos;
            tt.rotation = newRot;

            float now = Time.time;
            float last;
            float dt = lastPlaced.TryGetValue(target, out last) && now > last ? now - last : Time.fixedDeltaTime;
            lastPlaced[target] = now;
            foreach (GameObject gone in lastPlaced.Keys.Where(g => g.destroyed).ToList())
                lastPlaced.Remove(gone);
            foreach (var pair in before)
            {
                Vector3 d = pair.Key.transform.position - pair.Value;
                pair.Key.velocity = new Vector2(d.x / dt, d.y / dt);
            }
            return target;
        }

        // The top objects of the bodies reached from the target through enabled joints, apart
        // from the target's own hierarchy, its parents, and bodies held to the world.
        static List<GameObject> JointedObjects(GameObject target)
        {
            List<Joint2D> joints = Engine.LiveEnabled<Joint2D>();
            var bodies = new List<Rigidbody2D>();
            var queue = new Queue<GameObject>();
            var seen = new HashSet<GameObject> { target };
            queue.Enqueue(target);
            while (queue.Count > 0)
            {
                GameObject go = queue.Dequeue();
                Rigidbody2D own = go.GetComponent<Rigidbody2D>();
                foreach (Joint2D joint in joints)
                {
                    GameObject other = null;
                    if (ReferenceEquals(joint.gameObject, go) && joint.connectedBody != null)
                        other = joint.connectedBody.gameObject;
                    else if (own != null && ReferenceEquals(joint.connectedBody, own))
                        other = joint.gameObject;
                    if (other == null || !seen.Add(other) || HeldToWorld(other, joints))
                        continue;
                    queue.Enqueue(other);
                }
            }
            seen.Remove(target);
            List<GameObject> candidates = seen.Where(go => !HeldToWorld(go, joints)
                && !IsUnder(go.transform, target.transform) && !IsUnder(target.transform, go.transform)).ToList();
            return candidates.Where(go => !candidates.Any(c => !ReferenceEquals(c, go) && IsUnder(go.transform, c.transform))).ToList();
        }

        static bool HeldToWorld(GameObject go, List<Joint2D> joints)
        {
            return joints.Any(j => ReferenceEquals(j.gameObject, go) && j.connectedBody == null);
        }

        // True when t is at or below ancestor.
        static bool IsUnder(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent)
            {
                if (ReferenceEquals(t, ancestor))
                    return true;
            }
            return false;
        }
    }
}
