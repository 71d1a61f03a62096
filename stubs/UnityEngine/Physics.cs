// Stand-in for Unity's 3D physics queries: Collider, BoxCollider, Rigidbody, RaycastHit, LayerMask, Physics.Raycast
// against oriented boxes, and the per-step trigger events (3D here, 2D in Physics2D.cs). Bodies are not simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal virtual Box3 Box => new Box3 { c = transform.position, u = new[] { Vector3.right, Vector3.up, Vector3.forward }, e = new float[3] };
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center = Vector3.zero;
        internal override Box3 Box
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
                return new Box3 { c = transform.TransformPoint(center), u = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward }, e = new[] { Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z) } };
            }
        }
        // The world-space box that holds the oriented box.
        public override Bounds bounds
        {
            get
            {
                Box3 b = Box;
                Vector3 ext = Vector3.zero;
                for (int i = 0; i < 3; i++) ext += new Vector3(Math.Abs(b.u[i].x), Math.Abs(b.u[i].y), Math.Abs(b.u[i].z)) * b.e[i];
                return new Bounds(b.c, ext * 2);
            }
        }
    }

    internal struct Box3 { public Vector3 c; public Vector3[] u; public float[] e; }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Only constraints is kept; there is no velocity, mass, AddForce or MovePosition, all of
        /// which Unity's Rigidbody has.
        /// </summary>
        public RigidbodyConstraints constraints;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct LayerMask
    {
        int m_Mask;
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        static string[] layers = NewTable();
        static string[] NewTable() { string[] t = new string[32]; builtIn.CopyTo(t, 0); return t; }
        internal static void Reset() { layers = NewTable(); }

        // A name not yet known takes the next free user layer (8..31), as the project's layer settings hold it.
        public static int NameToLayer(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int i = Array.IndexOf(layers, name);
            if (i >= 0) return i;
            for (i = 8; i < 32; i++) if (layers[i] == null) { layers[i] = name; return i; }
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
        public override string ToString() => m_Mask.ToString();
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static bool queriesHitTriggers = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Cast(ray.origin, ray.direction, maxDistance, layerMask, q, out hitInfo);

        static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            if (direction.sqrMagnitude < 1e-12f) yield break;
            Vector3 d = direction.normalized;
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            // A Collider that is not a BoxCollider is never hit, unlike Unity's Raycast, which
            // tests every collider shape.
            foreach (BoxCollider c in Host.SceneComponents<BoxCollider>().ToList())
            {
                if (!c.enabled || (c.isTrigger && !triggers) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t; Vector3 n;
                if (RayBox(origin, d, c.Box, out t, out n) && t <= maxDistance)
                    yield return new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
            }
        }

        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            bool any = false;
            foreach (RaycastHit h in Hits(origin, direction, maxDistance, layerMask, q))
                if (!any || h.distance < hit.distance) { hit = h; any = true; }
            return any;
        }

        // Slab test in the box's frame; a ray starting inside the box does not hit it (as Unity's).
        internal static bool RayBox(Vector3 o, Vector3 d, Box3 b, out float dist, out Vector3 normal)
        {
            dist = 0; normal = Vector3.zero;
            double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
            int axis = -1; double sign = 0;
            Vector3 rel = o - b.c;
            for (int i = 0; i < 3; i++)
            {
                double p = Vector3.Dot(rel, b.u[i]), v = Vector3.Dot(d, b.u[i]), e = b.e[i];
                if (Math.Abs(v) < 1e-12) { if (p < -e || p > e) return false; continue; }
                double t1 = (-e - p) / v, t2 = (e - p) / v;
                if (t1 > t2) { double s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = v > 0 ? -1 : 1; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0) return false;
            dist = (float)tmin;
            normal = b.u[axis] * (float)sign + Vector3.zero; // + zero turns -0 into 0
            return true;
        }

        // Separating axis test of two oriented boxes; returns the smallest overlap depth (negative when apart).
        internal static float Penetration(Box3 a, Box3 b)
        {
            float depth = float.PositiveInfinity;
            Vector3 t = b.c - a.c;
            var axes = new List<Vector3>(15);
            axes.AddRange(a.u); axes.AddRange(b.u);
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) axes.Add(Vector3.Cross(a.u[i], b.u[j]));
            foreach (Vector3 ax in axes)
            {
                float len = ax.magnitude;
                if (len < 1e-5f) continue;
                Vector3 l = ax / len;
                float ra = 0, rb = 0;
                for (int i = 0; i < 3; i++) { ra += a.e[i] * Math.Abs(Vector3.Dot(a.u[i], l)); rb += b.e[i] * Math.Abs(Vector3.Dot(b.u[i], l)); }
                depth = Math.Min(depth, ra + rb - Math.Abs(Vector3.Dot(t, l)));
            }
            return depth;
        }

        internal const float Slop = 1e-4f; // float noise allowed when telling touching from overlapping

        static readonly Dictionary<(int, int), (Collider, Collider)> pairs = new Dictionary<(int, int), (Collider, Collider)>();
        internal static void Reset() { pairs.Clear(); queriesHitTriggers = true; }

        /// <summary>
        /// Only BoxCollider pairs with at least one trigger produce events; two solid colliders
        /// that touch send no OnCollisionEnter, OnCollisionStay or OnCollisionExit, unlike Unity.
        /// </summary>
        internal static void Step()
        {
            var cols = Host.SceneComponents<BoxCollider>().Where(c => c.enabled).ToList();
            var boxes = cols.Select(c => c.Box).ToList();
            var bodies = cols.Select(c => c.attachedRigidbody).ToList();
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    if (!cols[i].isTrigger && !cols[j].isTrigger) continue;
                    if ((bodies[i] == null && bodies[j] == null) || (bodies[i] != null && bodies[i] == bodies[j])) continue;
                    if (Penetration(boxes[i], boxes[j]) > Slop) now.Add((cols[i], cols[j]));
                }
            TriggerEvents.Update(pairs, now, "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit");
        }
    }

    internal static class TriggerEvents
    {
        // Enter for new pairs, Stay for kept ones, Exit for pairs gone (moved apart, disabled or destroyed).
        internal static void Update<C>(Dictionary<(int, int), (C, C)> pairs, List<(C, C)> now, string enter, string stay, string exit) where C : Component
        {
            var current = now.ToDictionary(p => Key(p.Item1, p.Item2));
            foreach (var k in pairs.Keys.Where(k => !current.ContainsKey(k)).ToList()) { var p = pairs[k]; pairs.Remove(k); Send(p, exit); }
            foreach (var kv in current)
            {
                bool had = pairs.ContainsKey(kv.Key);
                pairs[kv.Key] = kv.Value;
                Send(kv.Value, had ? stay : enter);
            }
        }

        static (int, int) Key(Component a, Component b) { int x = a.GetInstanceID(), y = b.GetInstanceID(); return x < y ? (x, y) : (y, x); }

        static void Send<C>((C, C) p, string message) where C : Component
        {
            Deliver(p.Item1, message, p.Item2);
            Deliver(p.Item2, message, p.Item1);
        }

        // To the scripts on the collider's object and, if elsewhere, on its rigidbody's object.
        static void Deliver(Component self, string message, Component other)
        {
            if (ReferenceEquals(self.gameObject, null)) return;
            var targets = new List<GameObject> { self.gameObject };
            Component body = self is Collider c ? (Component)c.attachedRigidbody : self is Collider2D c2 ? c2.attachedRigidbody : null;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject g in targets)
                foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>())
                    Host.Invoke(m, message, other);
        }
    }

    public static partial class Host
    {
        static partial void OnPhysicsStep() { Physics.Step(); Physics2D.Step(); }
        static partial void OnReset() { LayerMask.Reset(); Physics.Reset(); Physics2D.Reset(); }
    }
}
