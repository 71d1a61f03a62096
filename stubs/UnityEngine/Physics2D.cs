// Stand-in for Unity's 2D physics queries: Collider2D, BoxCollider2D, Rigidbody2D, RaycastHit2D, Physics2D.Raycast/Linecast
// (a zero direction asks for the collider holding the origin) against oriented boxes in the xy plane, IsTouchingLayers, and the 2D trigger events (run from Physics.cs). Bodies are not simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset = Vector2.zero;
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();
        /// <summary>
        /// Shapes other than boxes are single points here (zero extents), where Unity tests the
        /// real circle, polygon or edge.
        /// </summary>
        internal virtual Box2 Box => new Box2 { c = transform.TransformPoint(offset), u0 = Vector2.right, u1 = Vector2.up };
        internal bool Live => enabled && gameObject != null && gameObject.activeInHierarchy;

        // The xy box holding the collider, at the object's depth.
        public Bounds bounds
        {
            get
            {
                Box2 b = Box;
                Vector2 ext = new Vector2(Math.Abs(b.u0.x), Math.Abs(b.u0.y)) * b.e0 + new Vector2(Math.Abs(b.u1.x), Math.Abs(b.u1.y)) * b.e1;
                return new Bounds(new Vector3(b.c.x, b.c.y, transform.position.z), new Vector3(ext.x * 2, ext.y * 2, 0));
            }
        }

        // Touching counts (no strict overlap needed); as in Unity, a contact needs a Rigidbody2D on one side.
        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
            => Live && Host.SceneComponents<Collider2D>().Any(o => (layerMask & (1 << o.gameObject.layer)) != 0 && Physics2D.Touching(this, o));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Box2 Box
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector2 a = ((Vector2)(r * Vector3.right)).normalized, b = ((Vector2)(r * Vector3.up)).normalized;
                Vector3 s = transform.lossyScale;
                return new Box2 { c = transform.TransformPoint(offset), u0 = a, u1 = b, e0 = Math.Abs(size.x * s.x) / 2, e1 = Math.Abs(size.y * s.y) / 2 };
            }
        }
    }

    internal struct Box2 { public Vector2 c, u0, u1; public float e0, e1; }

    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public bool freezeRotation;
        public bool fixedAngle { get => freezeRotation; set => freezeRotation = value; }
    }

    public struct RaycastHit2D
    {
        public Vector2 point, normal;
        public float distance;
        public Collider2D collider;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~4, AllLayers = -1;
        public static bool queriesStartInColliders = true, queriesHitTriggers = true;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            RaycastHit2D best = default(RaycastHit2D);
            // A zero direction is a point query: the collider holding the origin, at distance 0.
            Vector2 d = direction.sqrMagnitude < 1e-12f ? Vector2.zero : direction.normalized;
            foreach (Collider2D c in Host.SceneComponents<Collider2D>().ToList())
            {
                if (!c.enabled || (c.isTrigger && !queriesHitTriggers) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float z = c.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                float t; Vector2 n;
                if (!RayBox(origin, d, c.Box, out t, out n) || t > distance) continue;
                if (best.collider == null || t < best.distance)
                    best = new RaycastHit2D { collider = c, distance = t, point = origin + d * t, normal = n };
            }
            return best;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            Vector2 v = end - start;
            RaycastHit2D h = Raycast(start, v, v.magnitude, layerMask, minDepth, maxDepth);
            return h;
        }

        static float Along(Vector2 v, Vector2 u) => v.x * u.x + v.y * u.y;

        internal static bool Inside(Box2 b, Vector2 p)
        {
            Vector2 r = p - b.c;
            return Math.Abs(Along(r, b.u0)) <= b.e0 && Math.Abs(Along(r, b.u1)) <= b.e1;
        }

        // An origin inside (or on) a box hits it at distance 0, the normal facing back along the ray.
        static bool RayBox(Vector2 o, Vector2 d, Box2 b, out float dist, out Vector2 normal)
        {
            dist = 0; normal = -d + Vector2.zero; // + zero turns -0 into 0
            if (Inside(b, o)) return queriesStartInColliders;
            Vector2 rel = o - b.c;
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            Vector2 best = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                Vector2 u = i == 0 ? b.u0 : b.u1;
                double e = i == 0 ? b.e0 : b.e1, p = Along(rel, u), v = Along(d, u);
                if (Math.Abs(v) < 1e-12) { if (p < -e || p > e) return false; continue; }
                double t1 = (-e - p) / v, t2 = (e - p) / v;
                if (t1 > t2) { double s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; best = v > 0 ? -u : u; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (tmin < 0) return false;
            dist = (float)tmin; normal = best + Vector2.zero;
            return true;
        }

        // Separating axis test in 2D: the smallest overlap depth (negative when apart).
        internal static float Penetration(Box2 a, Box2 b)
        {
            float depth = float.PositiveInfinity;
            Vector2 t = b.c - a.c;
            foreach (Vector2 l in new[] { a.u0, a.u1, b.u0, b.u1 })
            {
                float ra = a.e0 * Math.Abs(Along(a.u0, l)) + a.e1 * Math.Abs(Along(a.u1, l));
                float rb = b.e0 * Math.Abs(Along(b.u0, l)) + b.e1 * Math.Abs(Along(b.u1, l));
                depth = Math.Min(depth, ra + rb - Math.Abs(Along(t, l)));
            }
            return depth;
        }

        static bool CanContact(Collider2D a, Collider2D b)
        {
            Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            return !ReferenceEquals(a, b) && (ra != null || rb != null) && !(ra != null && ra == rb);
        }

        internal static bool Touching(Collider2D a, Collider2D b)
            => b.Live && CanContact(a, b) && Penetration(a.Box, b.Box) >= -Physics.Slop;

        static readonly Dictionary<(int, int), (Collider2D, Collider2D)> pairs = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        internal static void Reset() { pairs.Clear(); queriesStartInColliders = queriesHitTriggers = true; }

        internal static void Step()
        {
            var cols = Host.SceneComponents<Collider2D>().Where(c => c.enabled).ToList();
            var boxes = cols.Select(c => c.Box).ToList();
            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                    if ((cols[i].isTrigger || cols[j].isTrigger) && CanContact(cols[i], cols[j]) && Penetration(boxes[i], boxes[j]) > Physics.Slop)
                        now.Add((cols[i], cols[j]));
            TriggerEvents.Update(pairs, now, "OnTriggerEnter2D", "OnTriggerStay2D", "OnTriggerExit2D");
        }
    }
}
