// Stand-in for 2D physics: bodies keep their values and move by velocity and gravity each fixed step;
// a collision is delivered by the host's "hit", which also gives the contact's response; Raycast and
// Linecast test the enabled colliders' shapes, turned with their objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        public bool freezeRotation;
        public float mass = 1f;
        Vector2 m_Force;

        public float rotation
        {
            get => transform.eulerAngles.z;
            set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
        }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        public void AddForce(Vector2 force) => m_Force += force;

        internal void Step(float dt)
        {
            if (isKinematic) { m_Force = Vector2.zero; return; }
            velocity += (Physics2D.gravity * gravityScale + m_Force / mass) * dt;
            m_Force = Vector2.zero;
            var p = transform.position;
            transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
            if (!freezeRotation && angularVelocity != 0) transform.Rotate(0, 0, angularVelocity * dt);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal virtual bool Contains(Vector2 p) => false;
        protected Vector2 Center => new Vector2(transform.position.x + offset.x * transform.lossyScale.x, transform.position.y + offset.y * transform.lossyScale.y);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool Contains(Vector2 p)
        {
            var s = transform.lossyScale;
            return Vector2.Distance(p, Center) <= radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override bool Contains(Vector2 p)
        {
            // Tested in the box's own frame, so that a turned box is where it is turned to.
            var s = transform.lossyScale;
            Vector2 local = Quaternion.Inverse(transform.rotation) * (Vector3)(p - Center);
            return System.Math.Abs(local.x) <= size.x * System.Math.Abs(s.x) / 2 && System.Math.Abs(local.y) <= size.y * System.Math.Abs(s.y) / 2;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
        public ContactPoint2D[] contacts = new ContactPoint2D[0];
        public Transform transform => gameObject.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public static class Physics2D
    {
        static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();
        public static Vector2 gravity = new Vector2(0, -9.81f);

        internal static void Reset() { s_Ignored.Clear(); gravity = new Vector2(0, -9.81f); Physics.gravity = new Vector3(0, -9.81f, 0); }

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (ignore) { s_Ignored.Add((a, b)); s_Ignored.Add((b, a)); }
            else { s_Ignored.Remove((a, b)); s_Ignored.Remove((b, a)); }
        }
        public static bool GetIgnoreLayerCollision(int a, int b) => s_Ignored.Contains((a, b));

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                var body = go.GetComponent<Rigidbody2D>();
                body?.Step(dt);
            }
        }

        static IEnumerable<Collider2D> Colliders(int mask) =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy && ((1 << g.layer) & mask) != 0)
                  .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);

        /// <summary>
        /// The default ray stops at 100 units and tests every layer; Unity's defaults are an
        /// infinite distance and a mask that leaves out the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, 100f, ~0);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask = ~0)
        {
            if (direction == Vector2.zero) distance = 0;
            return Linecast(origin, origin + direction.normalized * distance, layerMask);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end) => Linecast(start, end, ~0);
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
        {
            var colliders = Colliders(layerMask).ToList();
            // The segment is sampled at 65 evenly spaced points, not intersected exactly as in
            // Unity, so the hit point is the first sample inside a collider, and a collider
            // thinner than the spacing (about 1.56 units on a 100-unit ray) can be missed.
            const int steps = 64;
            for (int i = 0; i <= steps; i++)
            {
                var p = Vector2.Lerp(start, end, i / (float)steps);
                foreach (var c in colliders)
                    if (c.Contains(p)) return new RaycastHit2D { collider = c, point = p };
            }
            return default;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }
}
