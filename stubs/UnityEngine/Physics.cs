// Stand-in for the Unity engine (not Unity's code): plain 2D physics with boxes, gravity, landing on
// static colliders and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RigidbodyConstraints2D also has None, FreezePositionX, FreezePosition and FreezeAll;
    /// this stub has only the two flags shown.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints2D
    {
        FreezePositionY = 2,
        FreezeRotation = 4
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;

        public void AddForce(Vector2 force) => velocity += force * Time.deltaTime;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 Size => Vector2.zero;

        internal Vector2 Min => Center - Half;

        internal Vector2 Max => Center + Half;

        private Vector2 Center => (Vector2)transform.position + new Vector2(offset.x * transform.localScale.x, offset.y * transform.localScale.y);

        private Vector2 Half => new Vector2(Math.Abs(Size.x * transform.localScale.x), Math.Abs(Size.y * transform.localScale.y)) * 0.5f;

        internal bool Overlaps(Collider2D other) => Min.x < other.Max.x && other.Min.x < Max.x && Min.y < other.Max.y && other.Min.y < Max.y;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Size => size;
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && Distance(c, point) <= radius).ToArray();
        }

        private static float Distance(Collider2D c, Vector2 p)
        {
            float dx = Math.Max(Math.Max(c.Min.x - p.x, p.x - c.Max.x), 0);
            float dy = Math.Max(Math.Max(c.Min.y - p.y, p.y - c.Max.y), 0);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Moves every body by its velocity, stops a falling one on top of a static collider, then
        /// sends OnTriggerEnter2D for each trigger pair that has just begun to overlap.
        /// </summary>
        internal static void Step()
        {
            var colliders = Object.FindObjectsOfType<Collider2D>();
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                bool frozen = (body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0;
                body.velocity.y = frozen ? 0 : body.velocity.y - 9.81f * body.gravityScale * Time.deltaTime;
                var own = body.GetComponent<Collider2D>();
                float bottom = own?.Min.y ?? 0;
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                if (own == null || own.isTrigger || body.velocity.y >= 0)
                {
                    continue;
                }
                // Unlike Unity, which settles contacts between solid colliders from every side,
                // this stub only stops a falling body on top of colliders that have no
                // Rigidbody2D, and bodies never collide with each other.
                foreach (var ground in colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody2D>() == null))
                {
                    float top = ground.Max.y;
                    if (bottom >= top - 0.001f && own.Min.y < top && own.Min.x < ground.Max.x && ground.Min.x < own.Max.x)
                    {
                        body.transform.position += new Vector3(0, top - own.Min.y, 0);
                        body.velocity.y = 0;
                    }
                }
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    bool moving = a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null;
                    if ((a.isTrigger || b.isTrigger) && moving && a.Overlaps(b) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        Message(a, b);
                        Message(b, a);
                    }
                }
            }
            touching = now;
        }

        private static void Message(Collider2D to, Collider2D other)
        {
            foreach (var script in to.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Engine.Send(script, "OnTriggerEnter2D", other);
            }
        }
    }
}
