// Stand-in for Unity's 2D physics: bodies fall under gravity and move by their velocity, triggers
// report when a body's box starts to overlap them, and a point test finds the collider under a
// point. There is no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        RigidbodyType2D type;
        Vector2 speed;
        internal Vector2 lastPosition;

        /// <summary>A Static body has no velocity: making it Static wipes what it had.</summary>
        public RigidbodyType2D bodyType
        {
            get { return type; }
            set
            {
                type = value;
                if (value == RigidbodyType2D.Static) speed = Vector2.zero;
            }
        }

        public Vector2 velocity
        {
            get { return speed; }
            set { if (type != RigidbodyType2D.Static) speed = value; }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal abstract bool Contains(Vector2 point);
    }

    /// <summary>A box of the given size centred on the transform.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Rect Box(Vector2 centre)
        {
            return new Rect(centre.x - size.x / 2, centre.y - size.y / 2, size.x, size.y);
        }

        internal override bool Contains(Vector2 point) { return Box(transform.position).Contains(point); }
    }

    /// <summary>
    /// Segments between its points, each widened by edgeRadius: a point closer than that to one is
    /// on the edge. With no radius an edge has no area, and no point is on it.
    /// </summary>
    public class EdgeCollider2D : Collider2D
    {
        public float edgeRadius;
        public Vector2[] points = new Vector2[0];

        internal override bool Contains(Vector2 point)
        {
            Vector2 origin = transform.position;
            for (int i = 1; i < points.Length; i++)
            {
                Vector2 a = origin + points[i - 1], ab = points[i] - points[i - 1];
                float lengthSquared = ab.x * ab.x + ab.y * ab.y;
                float t = lengthSquared == 0 ? 0 : ((point.x - a.x) * ab.x + (point.y - a.y) * ab.y) / lengthSquared;
                t = t < 0 ? 0 : t > 1 ? 1 : t;
                if (Vector2.Distance(point, a + ab * t) < edgeRadius) return true;
            }
            return false;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>With the zero direction that the scripts give it: the collider under the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D hit = Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.enabled && c.Contains(origin));
            return new RaycastHit2D { collider = hit };
        }

        /// <summary>
        /// Moves the bodies, then sends OnTriggerEnter2D to both objects when a body's box, swept
        /// from where it was to where it is, starts to overlap a trigger box.
        /// </summary>
        internal static void Step(float deltaTime)
        {
            Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
            foreach (Rigidbody2D body in bodies)
            {
                body.lastPosition = body.transform.position;
                if (body.bodyType == RigidbodyType2D.Dynamic) body.velocity += gravity * deltaTime;
                if (body.bodyType != RigidbodyType2D.Static) body.transform.position += (Vector3)(body.velocity * deltaTime);
            }
            var triggers = Object.FindObjectsOfType<BoxCollider2D>().Where(c => c.enabled && c.isTrigger).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Rigidbody2D body in bodies)
            {
                foreach (BoxCollider2D box in body.gameObject.GetComponentsInChildren<BoxCollider2D>().Where(c => c.enabled))
                {
                    Rect from = box.Box(body.lastPosition), to = box.Box(body.transform.position);
                    Rect swept = Rect.MinMaxRect(System.Math.Min(from.x, to.x), System.Math.Min(from.y, to.y),
                        System.Math.Max(from.xMax, to.xMax), System.Math.Max(from.yMax, to.yMax));
                    foreach (BoxCollider2D trigger in triggers)
                    {
                        if (trigger != box && swept.Overlaps(trigger.Box(trigger.transform.position))) now.Add((box, trigger));
                    }
                }
            }
            foreach ((Collider2D box, Collider2D trigger) in now.Where(pair => !touching.Contains(pair)).ToList())
            {
                Engine.Send(trigger.gameObject, "OnTriggerEnter2D", box);
                Engine.Send(box.gameObject, "OnTriggerEnter2D", trigger);
            }
            touching = now;
        }
    }
}
