// Stand-in for the game engine's 2D physics, kept plain: bodies integrate gravity, velocity and
// impulses in the fixed step; box and circle colliders that start to overlap send
// OnTriggerEnter2D or OnCollisionEnter2D once; a moving body is kept out of solid colliders;
// raycasts and circle overlaps test the colliders. The engine itself is not on this machine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Impulse
    }

    public enum RigidbodyInterpolation2D
    {
        Interpolate
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_Simulated = true;

        Vector2? _movePosition;
        float? _moveRotation;

        public Vector2 velocity { get; set; }

        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }
        public RigidbodyInterpolation2D interpolation { get; set; }

        public Vector2 position { get { return transform.position; } }

        /// <summary>
        /// This gives the transform position even when colliders are offset, whereas the engine
        /// gives the centroid of the attached colliders' mass.
        /// </summary>
        public Vector2 worldCenterOfMass { get { return transform.position; } }

        /// <summary>An impulse on a body of the engine's default mass, 1.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_IsKinematic) return;
            velocity += force;
        }

        /// <summary>
        /// Here the target is applied as an instant jump at the start of the next step, and that
        /// step adds no gravity or velocity motion.
        /// </summary>
        public void MovePosition(Vector2 target) { _movePosition = target; }

        public void MoveRotation(float angle) { _moveRotation = angle; }

        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (_movePosition.HasValue)
            {
                t.position = new Vector3(_movePosition.Value.x, _movePosition.Value.y, t.position.z);
                _movePosition = null;
            }
            else
            {
                if (!m_IsKinematic) velocity += Physics2D.gravity * m_GravityScale * dt;
                if (velocity.sqrMagnitude > 0)
                {
                    Vector3 p = t.position;
                    t.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
                }
            }
            if (_moveRotation.HasValue)
            {
                t.rotation = Quaternion.Euler(0, 0, _moveRotation.Value);
                _moveRotation = null;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] public Vector2 offset;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>World-space box around the shape.</summary>
        internal virtual Rect Bounds
        {
            get
            {
                Vector3 c = Center;
                return new Rect(c.x, c.y, 0, 0);
            }
        }

        internal Vector2 Center { get { return transform.TransformPoint(new Vector3(offset.x, offset.y, 0)); } }

        internal virtual bool Overlaps(Collider2D other)
        {
            Rect a = Bounds, b = other.Bounds;
            return a.x < b.x + b.width && b.x < a.x + a.width && a.y < b.y + b.height && b.y < a.y + a.height;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Rect Bounds
        {
            get
            {
                // The box stays axis-aligned and ignores the transform's rotation, whereas the
                // engine's BoxCollider2D turns with its object.
                Vector3 s = transform.lossyScale;
                float w = Math.Abs(size.x * s.x), h = Math.Abs(size.y * s.y);
                Vector2 c = Center;
                return new Rect(c.x - w / 2, c.y - h / 2, w, h);
            }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        internal override Rect Bounds
        {
            get
            {
                float r = WorldRadius;
                Vector2 c = Center;
                return new Rect(c.x - r, c.y - r, 2 * r, 2 * r);
            }
        }

        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D circle)
            {
                float r = WorldRadius + circle.WorldRadius;
                return (Center - circle.Center).sqrMagnitude < r * r;
            }
            Rect b = other.Bounds;
            Vector2 c = Center;
            float nx = Mathf.Clamp(c.x, b.x, b.x + b.width), ny = Mathf.Clamp(c.y, b.y, b.y + b.height);
            float rr = WorldRadius;
            return (c - new Vector2(nx, ny)).sqrMagnitude < rr * rr;
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 point { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void ResetContacts() { _contacts = new HashSet<(Collider2D, Collider2D)>(); }

        static bool Live(Collider2D c) { return Live(c, out _); }

        static bool Live(Collider2D c, out Rigidbody2D body)
        {
            body = null;
            if (c._destroyed || !c.enabled || c._go._isAsset || !c._go.activeInHierarchy) return false;
            body = c.attachedRigidbody;
            return body == null || body.simulated;
        }

        internal static void Simulate(float dt)
        {
            foreach (var body in Engine._bodies.ToArray())
            {
                if (!body._destroyed && body.simulated && !body._go._isAsset && body._go.activeInHierarchy) body.Integrate(dt);
            }

            // Each live collider with its body (null for a static one), read once a step.
            var bodyOf = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (var c in Engine._colliders)
            {
                if (Live(c, out var body)) bodyOf[c] = body;
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            var started = new List<(Collider2D, Collider2D)>();
            foreach (var pairA in bodyOf)
            {
                var a = pairA.Key;
                var bodyA = pairA.Value;
                if (bodyA == null) continue;
                foreach (var pairB in bodyOf)
                {
                    var b = pairB.Key;
                    if (a == b) continue;
                    var bodyB = pairB.Value;
                    if (bodyA == bodyB) continue;
                    // A pair of two bodies is looked at once, from the collider that sorts first.
                    if (bodyB != null && a.GetHashCode() > b.GetHashCode()) continue;
                    if (!a.Overlaps(b)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool aDynamic = !bodyA.isKinematic;
                    bool bDynamic = bodyB != null && !bodyB.isKinematic;
                    if (!trigger && !aDynamic && !bDynamic) continue;
                    var key = (a, b);
                    now.Add(key);
                    if (!_contacts.Contains(key)) started.Add(key);
                    // Only a dynamic body against a static or kinematic collider is pushed out.
                    // Two dynamic bodies overlap freely here, whereas the engine resolves contacts
                    // between them.
                    if (!trigger)
                    {
                        if (aDynamic && !bDynamic) Separate(bodyA, a, b);
                        else if (bDynamic && !aDynamic) Separate(bodyB, b, a);
                    }
                }
            }
            _contacts = now;
            // Only the enter messages are sent. The engine also sends OnTriggerStay2D,
            // OnTriggerExit2D, OnCollisionStay2D and OnCollisionExit2D, which this stub never
            // does.
            foreach (var (a, b) in started)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Notify(a, "OnTriggerEnter2D", b);
                    Notify(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Notify(a, "OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a });
                    Notify(b, "OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b });
                }
            }
        }

        static void Notify(Collider2D c, string message, object arg)
        {
            if (c._destroyed || !c._go.activeInHierarchy) return;
            Engine.SendMessage(c._go, message, arg, true, false);
            var body = c.attachedRigidbody;
            if (body != null && body._go != c._go && !body._destroyed) Engine.SendMessage(body._go, message, arg, true, false);
        }

        /// <summary>Pushes the moving body out along the shallower axis and stops it on that axis.</summary>
        static void Separate(Rigidbody2D body, Collider2D mine, Collider2D solid)
        {
            Rect a = mine.Bounds, b = solid.Bounds;
            float pushLeft = a.x + a.width - b.x, pushRight = b.x + b.width - a.x;
            float pushDown = a.y + a.height - b.y, pushUp = b.y + b.height - a.y;
            float dx = pushLeft < pushRight ? -pushLeft : pushRight;
            float dy = pushDown < pushUp ? -pushDown : pushUp;
            Transform t = body.transform;
            Vector2 v = body.velocity;
            if (Math.Abs(dx) < Math.Abs(dy))
            {
                t.position += new Vector3(dx, 0, 0);
                if (v.x * dx < 0) v.x = 0;
            }
            else
            {
                t.position += new Vector3(0, dy, 0);
                if (v.y * dy < 0) v.y = 0;
            }
            body.velocity = v;
        }

        static bool InMask(Collider2D c, int layerMask) { return (layerMask & (1 << c._go.layer)) != 0; }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            Vector2 d = direction.normalized;
            foreach (var c in Engine._colliders.Where(Live))
            {
                if (!InMask(c, layerMask)) continue;
                // The ray is tested against the collider's axis-aligned bounds, so a circle is
                // treated as its enclosing square. The engine tests the real shape and also fills
                // in fields such as the normal, which stay unset here.
                Rect r = c.Bounds;
                float tmin = 0, tmax = distance;
                if (!Slab(origin.x, d.x, r.x, r.x + r.width, ref tmin, ref tmax)) continue;
                if (!Slab(origin.y, d.y, r.y, r.y + r.height, ref tmin, ref tmax)) continue;
                if (tmin < bestDistance)
                {
                    bestDistance = tmin;
                    best = new RaycastHit2D { collider = c, distance = tmin, point = origin + d * tmin };
                }
            }
            return best;
        }

        static bool Slab(float o, float d, float min, float max, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
            tmin = Math.Max(tmin, t1);
            tmax = Math.Min(tmax, t2);
            return tmin <= tmax;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            var result = new List<Collider2D>();
            foreach (var c in Engine._colliders.Where(Live))
            {
                if (!InMask(c, layerMask)) continue;
                // The distance is measured to the collider's bounding box, so circles count as
                // squares here, unlike in the engine.
                Rect b = c.Bounds;
                float nx = Mathf.Clamp(point.x, b.x, b.x + b.width), ny = Mathf.Clamp(point.y, b.y, b.y + b.height);
                if ((point - new Vector2(nx, ny)).sqrMagnitude <= radius * radius) result.Add(c);
            }
            return result.ToArray();
        }
    }
}
