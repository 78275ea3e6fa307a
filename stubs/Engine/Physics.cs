// Stand-in for the Unity engine: 2D colliders in world space, overlap/raycast queries and contact messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }

        internal Vector2 Center
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return transform.position + transform.rotation * new Vector3(offset.x * s.x, offset.y * s.y, 0f);
            }
        }
        // World-space shape: a circle (radius > 0) or an axis-aligned box (half extents).
        internal virtual float Radius { get { return 0f; } }
        /// <summary>
        /// A box ignores the transform's rotation here (only the offset turns), unlike Unity, where
        /// a BoxCollider2D turns with its transform.
        /// </summary>
        internal virtual Vector2 Half { get { return Vector2.zero; } }
        internal bool Contains(Vector2 p) { return DistanceTo(p) <= 0f; }
        // Distance from the shape's edge to a point (negative inside).
        internal float DistanceTo(Vector2 p)
        {
            Vector2 d = p - Center;
            if (Radius > 0f) return d.magnitude - Radius;
            float dx = Math.Abs(d.x) - Half.x, dy = Math.Abs(d.y) - Half.y;
            if (dx <= 0f && dy <= 0f) return Math.Max(dx, dy);
            return new Vector2(Math.Max(dx, 0f), Math.Max(dy, 0f)).magnitude;
        }
        internal bool Overlaps(Collider2D o)
        {
            if (Radius > 0f) return o.DistanceTo(Center) <= Radius;
            if (o.Radius > 0f) return DistanceTo(o.Center) <= o.Radius;
            Vector2 d = o.Center - Center;
            return Math.Abs(d.x) <= Half.x + o.Half.x && Math.Abs(d.y) <= Half.y + o.Half.y;
        }
        internal bool InBox(Vector2 min, Vector2 max)
        {
            Vector2 c = Center;
            Vector2 h = Radius > 0f ? new Vector2(Radius, Radius) : Half;
            return c.x + h.x >= min.x && c.x - h.x <= max.x && c.y + h.y >= min.y && c.y - h.y <= max.y;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override float Radius
        {
            get { Vector3 s = transform.lossyScale; return Math.Max(radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), 1e-6f); }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        internal override Vector2 Half
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f); }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        /// <summary>
        /// Move never reads constraints, so a frozen axis still moves under gravity and velocity,
        /// unlike Unity.
        /// </summary>
        public RigidbodyConstraints2D constraints { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        internal static readonly HashSet<Tuple<Collider2D, Collider2D>> contacts = new HashSet<Tuple<Collider2D, Collider2D>>();

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            foreach (GameObject g in EngineHost.LiveObjects())
                if (g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                    foreach (Component c in g.components)
                        if (c is Collider2D col && col.enabled && !col.destroyed) yield return col;
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            return Colliders(layerMask).FirstOrDefault(c => c.Contains(point));
        }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c => c.DistanceTo(point) <= radius).ToArray();
        }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            var min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y));
            var max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            return Colliders(layerMask).Where(c => c.InBox(min, max)).ToArray();
        }

        /// <summary>First collider along the ray (marched in small steps), within distance.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return hit;
            var cols = Colliders(layerMask).ToList();
            // An infinite distance is capped at 1000 units, unlike Unity; the hit is the first
            // marched sample inside a shape, so point can lie up to 0.001 past the edge, where
            // Unity gives the exact surface point.
            float limit = float.IsInfinity(distance) ? 1000f : distance;
            for (float t = 0f; t <= limit && cols.Count > 0; )
            {
                Vector2 p = origin + dir * t;
                float step = float.MaxValue;
                foreach (Collider2D c in cols)
                {
                    float d = c.DistanceTo(p);
                    if (d <= 0f) { hit.collider = c; hit.point = p; hit.distance = t; return hit; }
                    step = Math.Min(step, d);
                }
                t += Math.Max(step, 0.001f);
            }
            return hit;
        }

        // Once a frame after FixedUpdate: a body that is not kinematic falls by its gravityScale and moves by its
        // velocity (there is no collision response).
        internal static void Move(float dt)
        {
            foreach (GameObject g in EngineHost.LiveObjects())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is Rigidbody2D rb && !rb.isKinematic && !rb.destroyed)
                        {
                            rb.velocity += new Vector2(0f, -9.81f) * (rb.gravityScale * dt);
                            g.transform.position += (Vector3)(rb.velocity * dt);
                        }
        }

        // Once a frame: OnCollisionEnter2D (OnTriggerEnter2D for triggers) when two colliders start to overlap
        // and one of them has a Rigidbody2D.
        internal static void Contacts()
        {
            var cols = Colliders(-1).ToList();
            var current = new HashSet<Tuple<Collider2D, Collider2D>>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // isKinematic is not checked, so a kinematic body meeting a static collider
                    // gets OnCollisionEnter2D here, unlike Unity, which by default reports such
                    // contacts only for triggers.
                    if ((ra == null && rb == null) || ra == rb || !a.Overlaps(b)) continue;
                    var key = Tuple.Create(a, b);
                    current.Add(key);
                    if (contacts.Contains(key)) continue;
                    Vector2 rel = (ra != null ? ra.velocity : Vector2.zero) - (rb != null ? rb.velocity : Vector2.zero);
                    Send(a, b, rel * -1f);
                    Send(b, a, rel);
                }
            contacts.Clear();
            contacts.UnionWith(current);
        }

        static void Send(Collider2D self, Collider2D other, Vector2 rel)
        {
            if (self.destroyed || other.destroyed) return;
            bool trigger = self.isTrigger || other.isTrigger;
            object arg = trigger ? (object)other : new Collision2D { collider = other, relativeVelocity = rel };
            // Messages go only to enabled behaviours on the collider's own GameObject, unlike
            // Unity, which also sends them to disabled behaviours and to the GameObject of the
            // attached Rigidbody2D.
            foreach (MonoBehaviour mb in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                if (mb.enabled && !mb.destroyed) EngineHost.Call(mb, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", arg, true);
        }
    }
}
