// Stand-in for UnityEngine.Physics2D queries, Collider2D (circle, box), RaycastHit2D, LayerMask and Ray2D (Unity engine): real ray and circle casts over the enabled colliders of active objects, no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only the conversion to int is kept: unlike Unity's LayerMask, this one has no value
    /// property, no conversion from int and no GetMask, so a mask can be set only through its
    /// serialized field.
    /// </summary>
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
    }

    public struct Ray2D
    {
        private Vector2 m_Origin;

        /// <summary>
        /// The direction argument is dropped and the struct has no direction property, unlike
        /// Unity's Ray2D, which stores the direction normalized.
        /// </summary>
        public Ray2D(Vector2 origin, Vector2 direction)
        {
            m_Origin = origin;
        }

        public Vector2 origin { get { return m_Origin; } set { m_Origin = value; } }
    }

    /// <summary>
    /// Holds only distance and collider, unlike Unity's RaycastHit2D, which also gives point,
    /// normal and fraction and converts to bool; here a miss is a default value whose collider is
    /// null.
    /// </summary>
    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;

        public float distance { get; set; }
        public Collider2D collider { get { return m_Collider; } }
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        // World-space axis-aligned bounds of the shape.
        public Bounds bounds
        {
            get
            {
                Physics2D.Shape s = GetWorldShape();
                float z = transform.position.z;
                if (s.Points == null)
                {
                    return new Bounds(new Vector3(s.Center.x, s.Center.y, z), new Vector3(s.Radius * 2f, s.Radius * 2f, 0f));
                }
                Vector2 min = s.Points[0], max = s.Points[0];
                foreach (Vector2 p in s.Points)
                {
                    min = Vector2.Min(min, p);
                    max = Vector2.Max(max, p);
                }
                var b = new Bounds();
                b.SetMinMax(new Vector3(min.x, min.y, z), new Vector3(max.x, max.y, z));
                return b;
            }
        }

        internal abstract Physics2D.Shape GetWorldShape();
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        // Scaled by the larger of the object's x/y scale, as Unity does.
        internal override Physics2D.Shape GetWorldShape()
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            float s = Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            Vector3 c = t.TransformPoint(new Vector3(offset.x, offset.y, 0f));
            return new Physics2D.Shape { Center = new Vector2(c.x, c.y), Radius = m_Radius * s };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;
        [SerializeField] private float m_EdgeRadius;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        // The box's corners through the object's transform (rotation and scale), counter-clockwise.
        internal override Physics2D.Shape GetWorldShape()
        {
            Transform t = transform;
            float hx = m_Size.x * 0.5f, hy = m_Size.y * 0.5f;
            Vector2 o = offset;
            var local = new[]
            {
                new Vector3(o.x - hx, o.y - hy, 0f), new Vector3(o.x + hx, o.y - hy, 0f),
                new Vector3(o.x + hx, o.y + hy, 0f), new Vector3(o.x - hx, o.y + hy, 0f)
            };
            var points = new Vector2[4];
            for (int i = 0; i < 4; i++)
            {
                Vector3 w = t.TransformPoint(local[i]);
                points[i] = new Vector2(w.x, w.y);
            }
            // A mirrored transform flips the winding; keep counter-clockwise.
            if (Physics2D.SignedArea(points) < 0f) Array.Reverse(points);
            return new Physics2D.Shape { Points = points, Radius = m_EdgeRadius };
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // A circle (Points == null) or a convex polygon, counter-clockwise, with a rounding radius.
        internal struct Shape
        {
            public Vector2 Center;
            public float Radius;
            public Vector2[] Points;
        }

        // ---- queries ----

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            List<RaycastHit2D> hits = Cast(origin, 0f, direction, distance, layerMask, minDepth, maxDepth);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Cast(origin, 0f, direction, distance, layerMask, minDepth, maxDepth).ToArray();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            List<RaycastHit2D> hits = Cast(origin, radius, direction, distance, layerMask, minDepth, maxDepth);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            return Cast(origin, radius, direction, distance, layerMask, minDepth, maxDepth).ToArray();
        }

        // ---- the cast ----

        // Sweeps a circle of `radius` (0 = a ray) from origin along direction. A zero direction tests
        // overlap at the origin. Hits are sorted by distance; equal distances keep hierarchy order.
        private static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance,
            int layerMask, float minDepth, float maxDepth)
        {
            if (radius < 0f) radius = 0f;
            if (float.IsNaN(distance) || distance < 0f) distance = 0f;
            Vector2 dir = direction.sqrMagnitude > 1e-12f ? direction.normalized : Vector2.zero;
            float maxDistance = dir == Vector2.zero ? 0f : distance;
            var found = new List<KeyValuePair<float, RaycastHit2D>>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled) continue;
                GameObject go = c.gameObject;
                if ((layerMask & (1 << go.layer)) == 0) continue;
                float z = c.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                RaycastHit2D hit;
                if (CastShape(c.GetWorldShape(), origin, radius, dir, maxDistance, out hit))
                {
                    hit.m_Collider = c;
                    found.Add(new KeyValuePair<float, RaycastHit2D>(hit.distance, hit));
                }
            }
            var result = new List<RaycastHit2D>(found.Count);
            // Stable sort by distance.
            var indexed = new List<KeyValuePair<int, KeyValuePair<float, RaycastHit2D>>>();
            for (int i = 0; i < found.Count; i++) indexed.Add(new KeyValuePair<int, KeyValuePair<float, RaycastHit2D>>(i, found[i]));
            indexed.Sort((a, b) =>
            {
                int cmp = a.Value.Key.CompareTo(b.Value.Key);
                return cmp != 0 ? cmp : a.Key.CompareTo(b.Key);
            });
            foreach (var e in indexed) result.Add(e.Value.Value);
            return result;
        }

        private static bool CastShape(Shape s, Vector2 origin, float radius, Vector2 dir, float maxDistance, out RaycastHit2D hit)
        {
            hit = new RaycastHit2D();
            // Start inside (or touching).
            if (Overlaps(s, origin, radius))
            {
                hit.distance = 0f;
                return true;
            }
            if (dir == Vector2.zero) return false;

            float best = float.PositiveInfinity;
            float inflate = radius + s.Radius;
            if (s.Points == null)
            {
                float t;
                if (RayCircle(origin, dir, s.Center, s.Radius + radius, out t))
                {
                    best = t;
                }
            }
            else
            {
                Vector2[] p = s.Points;
                for (int i = 0; i < p.Length; i++)
                {
                    Vector2 a = p[i], b = p[(i + 1) % p.Length];
                    Vector2 edge = b - a;
                    if (edge.sqrMagnitude < 1e-12f) continue;
                    // Outward normal of a counter-clockwise polygon.
                    Vector2 n = new Vector2(edge.y, -edge.x).normalized;
                    float t;
                    if (RaySegment(origin, dir, a + n * inflate, b + n * inflate, out t) && t < best)
                    {
                        best = t;
                    }
                    if (inflate > 0f && RayCircle(origin, dir, a, inflate, out t) && t < best)
                    {
                        best = t;
                    }
                }
            }
            if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
            hit.distance = best;
            return true;
        }

        // Whether a circle of `radius` at `point` touches the shape.
        internal static bool Overlaps(Shape s, Vector2 point, float radius)
        {
            if (s.Points == null) return (point - s.Center).sqrMagnitude <= (s.Radius + radius) * (s.Radius + radius);
            if (InsideConvex(s.Points, point)) return true;
            float r = radius + s.Radius;
            return (ClosestPointOnOutline(s.Points, point) - point).sqrMagnitude <= r * r;
        }

        private static bool InsideConvex(Vector2[] p, Vector2 point)
        {
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[i], b = p[(i + 1) % p.Length];
                float cross = (b.x - a.x) * (point.y - a.y) - (b.y - a.y) * (point.x - a.x);
                if (cross < -1e-6f) return false;
            }
            return true;
        }

        private static Vector2 ClosestPointOnOutline(Vector2[] p, Vector2 point)
        {
            Vector2 best = p[0];
            float bestSq = float.PositiveInfinity;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[i], b = p[(i + 1) % p.Length];
                Vector2 ab = b - a;
                float len = ab.sqrMagnitude;
                float t = len > 0f ? Mathf.Clamp01(Vector2.Dot(point - a, ab) / len) : 0f;
                Vector2 q = a + ab * t;
                float d = (q - point).sqrMagnitude;
                if (d < bestSq)
                {
                    bestSq = d;
                    best = q;
                }
            }
            return best;
        }

        // First t >= 0 where origin + dir * t is on the circle (dir normalized).
        private static bool RayCircle(Vector2 origin, Vector2 dir, Vector2 center, float r, out float t)
        {
            t = 0f;
            Vector2 m = origin - center;
            float b = Vector2.Dot(m, dir);
            float c = m.sqrMagnitude - r * r;
            if (c > 0f && b > 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) t = 0f;
            return true;
        }

        private static bool RaySegment(Vector2 origin, Vector2 dir, Vector2 a, Vector2 b, out float t)
        {
            t = 0f;
            Vector2 e = b - a;
            float denom = dir.x * e.y - dir.y * e.x;
            if (Math.Abs(denom) < 1e-12f) return false;
            Vector2 ao = a - origin;
            float tt = (ao.x * e.y - ao.y * e.x) / denom;
            float u = (ao.x * dir.y - ao.y * dir.x) / denom;
            if (tt < 0f || u < -1e-6f || u > 1f + 1e-6f) return false;
            t = tt;
            return true;
        }

        internal static float SignedArea(Vector2[] p)
        {
            float area = 0f;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[i], b = p[(i + 1) % p.Length];
                area += a.x * b.y - b.x * a.y;
            }
            return area * 0.5f;
        }
    }
}
