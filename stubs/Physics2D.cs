// Stand-in for the Unity engine's 2D physics, kept plain: circle and edge colliders, bodies that
// move each frame and bounce off edge colliders, area overlaps (circles) and ray casts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Component
    {
        internal abstract bool Raycast(Vector2 origin, Vector2 direction, float distance, out RaycastHit2D hit);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Raycast(Vector2 origin, Vector2 direction, float distance, out RaycastHit2D hit)
        {
            hit = new RaycastHit2D { collider = this };
            Vector2 toCentre = (Vector2)transform.position - origin;
            float along = Mathf.Max(0, Mathf.Min(distance, Vector2.Dot(toCentre, direction)));
            Vector2 closest = origin + direction * along;
            if ((closest - (Vector2)transform.position).magnitude > radius) return false;
            hit.point = closest;
            hit.distance = along;
            hit.normal = (closest - (Vector2)transform.position).normalized;
            return true;
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal IEnumerable<Vector2[]> Segments()
        {
            Vector2 offset = transform.position;
            for (int i = 1; i < points.Length; i++) yield return new[] { points[i - 1] + offset, points[i] + offset };
        }

        internal override bool Raycast(Vector2 origin, Vector2 direction, float distance, out RaycastHit2D hit)
        {
            hit = new RaycastHit2D { distance = float.MaxValue };
            foreach (var s in Segments())
            {
                Vector2 edge = s[1] - s[0], start = s[0] - origin;
                float denominator = Cross(direction, edge);
                if (Mathf.Abs(denominator) < 1e-7f) continue;
                float t = Cross(start, edge) / denominator, u = Cross(start, direction) / denominator;
                if (t < 0 || t > distance || u < 0 || u > 1 || t >= hit.distance) continue;
                // The point is taken on the edge itself, so it lies exactly on an axis-aligned edge.
                hit = new RaycastHit2D { collider = this, point = s[0] + edge * u, distance = t, normal = new Vector2(-edge.y, edge.x).normalized };
            }
            return hit.collider != null;
        }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>A force over one physics step on a body of mass 1.</summary>
        public void AddForce(Vector2 force) { velocity = velocity + force * Time.fixedDeltaTime; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        /// <summary>Circle colliders that reach into the box with corners a and b.</summary>
        public static Collider2D[] OverlapAreaAll(Vector2 a, Vector2 b)
        {
            Vector2 min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y)), max = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
            return Object.FindObjectsOfType<CircleCollider2D>().Where(c =>
            {
                Vector2 p = c.transform.position;
                Vector2 closest = new Vector2(Mathf.Max(min.x, Mathf.Min(max.x, p.x)), Mathf.Max(min.y, Mathf.Min(max.y, p.y)));
                return (closest - p).magnitude <= c.radius;
            }).ToArray();
        }

        /// <summary>Hits along the ray, nearest first; a zero direction gives the colliders under the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.MaxValue)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                RaycastHit2D hit;
                if (c.Raycast(origin, direction.normalized, distance, out hit)) hits.Add(hit);
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>Moves each body by its velocity for one frame and bounces it off the edge colliders it reaches.</summary>
        internal static void Simulate()
        {
            var edges = Object.FindObjectsOfType<EdgeCollider2D>().SelectMany(e => e.Segments()).ToList();
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                var circle = body.GetComponent<CircleCollider2D>();
                float radius = circle ? circle.radius : 0;
                Vector2 p = (Vector2)body.transform.position + body.velocity * Time.deltaTime;
                foreach (var s in edges)
                {
                    Vector2 edge = s[1] - s[0];
                    float u = Mathf.Max(0, Mathf.Min(1, Vector2.Dot(p - s[0], edge) / Vector2.Dot(edge, edge)));
                    Vector2 closest = s[0] + edge * u, away = p - closest;
                    if (away.magnitude >= radius) continue;
                    // The field's outline is clockwise, so the inside of an edge lies on its right.
                    Vector2 n = away.magnitude > 1e-5f ? away.normalized : new Vector2(edge.y, -edge.x).normalized;
                    if (Vector2.Dot(body.velocity, n) < 0) body.velocity = body.velocity - n * (2 * Vector2.Dot(body.velocity, n));
                    p = closest + n * radius;
                }
                body.transform.position = new Vector3(p.x, p.y, body.transform.position.z);
            }
        }
    }
}
