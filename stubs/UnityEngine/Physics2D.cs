// A stand-in for the game engine, written for this project from its callers: not the engine's code.
// Plain box physics: axis-aligned boxes, gravity, push-out from solid boxes, trigger enter messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum CapsuleDirection2D { Vertical, Horizontal }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        /// <summary>
        /// The base collider reports a zero-size box at its position plus offset, whereas Unity
        /// gives the world-space bounds of the collider's actual shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, Vector3.zero); } }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.localScale;
                // Only the object's own localScale is applied and rotation is ignored, unlike
                // Unity, whose box bounds follow the full world transform, including rotation and
                // parent scale.
                return new Bounds(transform.position + (Vector3)offset, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0));
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float mass = 1f;
        public float gravityScale = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        static List<Collider2D> Colliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;
        }

        // The first solid collider on the mask that meets the box of size swept along the direction.
        public static RaycastHit2D CapsuleCast(Vector2 origin, Vector2 size, CapsuleDirection2D capsuleDirection, float angle, Vector2 direction, float distance, int layerMask)
        {
            Vector2 end = origin + direction.normalized * distance;
            Vector2 min = new Vector2(Mathf.Min(origin.x, end.x), Mathf.Min(origin.y, end.y)) - size / 2;
            Vector2 max = new Vector2(Mathf.Max(origin.x, end.x), Mathf.Max(origin.y, end.y)) + size / 2;
            Bounds swept = new Bounds((min + max) / 2, max - min);
            foreach (Collider2D c in Colliders())
            {
                // Angle and capsule direction are ignored, so the shape is always treated as the
                // swept rectangle. The first match in object order is returned rather than the
                // nearest hit. Triggers are always skipped, whereas Unity hits them by default
                // (queriesHitTriggers).
                if (!c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(swept, c.bounds))
                {
                    return new RaycastHit2D { collider = c };
                }
            }
            return new RaycastHit2D();
        }

        internal static void Simulate(float step)
        {
            List<Collider2D> colliders = Colliders();
            List<Collider2D> solids = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToList();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                // Kinematic bodies are not moved at all here, whereas Unity moves a kinematic
                // Rigidbody2D by its velocity.
                if (body.isKinematic) { continue; }
                body.velocity += gravity * body.gravityScale * step;
                body.transform.position += (Vector3)(body.velocity * step);
                foreach (Collider2D own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body))
                {
                    foreach (Collider2D solid in solids) { PushOut(body, own, solid); }
                }
            }
            HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    bool pair = (a.isTrigger && b.attachedRigidbody != null) || (b.isTrigger && a.attachedRigidbody != null);
                    if (pair && Overlap(a.bounds, b.bounds)) { now.Add(new KeyValuePair<Collider2D, Collider2D>(a, b)); }
                }
            }
            // Only enter messages are produced, with no OnTriggerStay2D or OnTriggerExit2D as in
            // Unity.
            foreach (KeyValuePair<Collider2D, Collider2D> pair in now)
            {
                if (touching.Contains(pair)) { continue; }
                SendTrigger(pair.Key, pair.Value);
                SendTrigger(pair.Value, pair.Key);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void SendTrigger(Collider2D to, Collider2D other)
        {
            if (to.destroyed) { return; }
            // The message reaches only the collider's own GameObject, whereas Unity also sends it
            // to the attached Rigidbody2D's GameObject.
            foreach (MonoBehaviour b in to.gameObject.GetComponents<MonoBehaviour>())
            {
                if (b.awoken) { Engine.Send(b, "OnTriggerEnter2D", other); }
            }
        }

        // Along the axis of least overlap, with the body's velocity on that axis set to 0.
        static void PushOut(Rigidbody2D body, Collider2D own, Collider2D solid)
        {
            Bounds a = own.bounds, b = solid.bounds;
            if (!Overlap(a, b)) { return; }
            float right = b.max.x - a.min.x, left = a.max.x - b.min.x;
            float up = b.max.y - a.min.y, down = a.max.y - b.min.y;
            float pushX = right < left ? right : -left;
            float pushY = up < down ? up : -down;
            Vector2 v = body.velocity;
            if (Mathf.Abs(pushX) < Mathf.Abs(pushY))
            {
                body.transform.position += new Vector3(pushX, 0, 0);
                v.x = 0;
            }
            else
            {
                body.transform.position += new Vector3(0, pushY, 0);
                v.y = 0;
            }
            body.velocity = v;
        }

        internal static void Reset()
        {
            touching.Clear();
            gravity = new Vector2(0, -9.81f);
        }
    }
}
