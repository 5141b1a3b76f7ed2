// Stand-in for Unity: 2D physics on axis-aligned boxes, with gravity, swept moves that stop at the
// first solid collider, and trigger messages. It does not push bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>Stand-in only: the project's layer names by index, set by the host.</summary>
        public static string[] layerNames = new string[32];
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(layerNames, layerName);
        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask, useTriggers;
        public LayerMask layerMask;

        internal bool Accepts(Collider2D c) => (useTriggers || !c.isTrigger) && (!useLayerMask || (layerMask & 1 << c.gameObject.layer) != 0);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    internal struct Box
    {
        public Vector2 min, max;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        public LayerMask excludeLayers;
        internal virtual Box Box => default;

        /// <summary>Fills results with the colliders of other objects that overlap this one and pass the filter.</summary>
        public int Overlap(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            results.Clear();
            results.AddRange(Physics2D.Colliders().Where(c => c.gameObject != gameObject && contactFilter.Accepts(c) && Physics2D.Overlaps(Box, c.Box)));
            return results.Count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1), offset;

        internal override Box Box
        {
            get
            {
                Vector2 center = (Vector2)transform.position + offset, half = size * 0.5f;
                return new Box { min = center - half, max = center + half };
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public float linearVelocityX, linearVelocityY, mass = 1f, gravityScale = 1f;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>The body's own colliders: the non-trigger ones on its object.</summary>
        internal IEnumerable<Collider2D> Own() => gameObject.components.OfType<Collider2D>().Where(c => !c.isTrigger && !c.Dead);

        /// <summary>Sweeps the body's colliders along an axis and lists what they would hit, nearest first.</summary>
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, List<RaycastHit2D> results, float distance)
        {
            results.Clear();
            foreach (var other in Physics2D.Colliders().Where(c => c.gameObject != gameObject && contactFilter.Accepts(c)))
            {
                float gap = Own().Min(own => Physics2D.Gap(own.Box, other.Box, direction));
                if (gap <= distance && gap < Mathf.Infinity) results.Add(new RaycastHit2D { collider = other, distance = gap });
            }
            results.Sort((a, b) => a.distance.CompareTo(b.distance));
            return results.Count;
        }
    }

    public static class Physics2D
    {
        const float Gravity = -9.81f, Epsilon = 1e-4f;
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignored.Add((layer1, layer2));
            ignored.Add((layer2, layer1));
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Colliders().FirstOrDefault(c =>
            {
                Box box = c.Box;
                Vector2 nearest = new Vector2(Math.Clamp(point.x, box.min.x, box.max.x), Math.Clamp(point.y, box.min.y, box.max.y));
                return (layerMask & 1 << c.gameObject.layer) != 0 && Vector2.Distance(point, nearest) < radius;
            });

        internal static IEnumerable<Collider2D> Colliders() => Engine.All<Collider2D>().Where(c => !c.Dead);

        /// <summary>Touching boxes do not overlap.</summary>
        internal static bool Overlaps(Box a, Box b) =>
            a.min.x < b.max.x - Epsilon && b.min.x < a.max.x - Epsilon && a.min.y < b.max.y - Epsilon && b.min.y < a.max.y - Epsilon;

        /// <summary>How far box a can move along an axis direction before it touches b; infinity when b is not in its way.</summary>
        internal static float Gap(Box a, Box b, Vector2 direction)
        {
            int axis = direction.x != 0 ? 0 : 1, across = 1 - axis;
            if (a.min[across] >= b.max[across] - Epsilon || b.min[across] >= a.max[across] - Epsilon) return Mathf.Infinity;
            float gap = direction[axis] > 0 ? b.min[axis] - a.max[axis] : a.min[axis] - b.max[axis];
            return gap < -Epsilon ? Mathf.Infinity : Math.Max(gap, 0f);
        }

        /// <summary>Gravity, then the moves along x and y, then the trigger messages.</summary>
        internal static void Step()
        {
            foreach (var body in Engine.All<Rigidbody2D>())
            {
                body.linearVelocityY += Gravity * body.gravityScale * Time.fixedDeltaTime;
                body.linearVelocityX = Move(body, Vector2.right, body.linearVelocityX);
                body.linearVelocityY = Move(body, Vector2.up, body.linearVelocityY);
            }

            var all = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var a in all)
                foreach (var b in all)
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlaps(a.Box, b.Box)) now.Add((a, b));
            foreach (var (a, b) in now) Engine.SendAll(a.gameObject, touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D", b);
            foreach (var (a, b) in touching.Where(pair => !now.Contains(pair)).ToList()) Engine.SendAll(a.gameObject, "OnTriggerExit2D", b);
            touching = now;
        }

        /// <summary>Moves the body as far as its velocity carries it in the step; a hit zeroes the velocity.</summary>
        static float Move(Rigidbody2D body, Vector2 axis, float velocity)
        {
            float step = Math.Abs(velocity * Time.fixedDeltaTime), free = step;
            Vector2 direction = axis * Math.Sign(velocity);
            if (step == 0f) return velocity;
            foreach (var own in body.Own())
                foreach (var other in Colliders().Where(c => Solid(own, c)))
                    free = Math.Min(free, Gap(own.Box, other.Box, direction));
            body.position += direction * free;
            return free < step ? 0f : velocity;
        }

        /// <summary>A non-trigger collider of another object whose layer the moving one neither excludes nor ignores.</summary>
        static bool Solid(Collider2D own, Collider2D other) =>
            !other.isTrigger && other.gameObject != own.gameObject && (own.excludeLayers & 1 << other.gameObject.layer) == 0
            && !ignored.Contains((own.gameObject.layer, other.gameObject.layer));
    }
}
