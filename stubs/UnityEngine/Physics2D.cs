// Plain stand-in for the Unity engine: 2D colliders, raycasts and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public abstract Bounds bounds { get; }

        /// <summary>
        /// The offset is added as it is, and the shape is never scaled or rotated; in Unity the
        /// transform's scale and rotation apply to both, and so to bounds and raycasts.
        /// </summary>
        internal Vector3 Origin => transform.position + (Vector3)offset;

        public bool IsTouchingLayers(int layerMask = -1) => Engine.Touching(this, layerMask);

        // Distance along the ray (unit direction) to the shape, 0 from inside or on it, -1 for a miss.
        internal abstract float Cast(Vector2 origin, Vector2 direction);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        public override Bounds bounds => new Bounds(Origin, new Vector3(size.x, size.y, 0));

        internal override float Cast(Vector2 o, Vector2 d)
        {
            Bounds b = bounds;
            float near = 0, far = float.PositiveInfinity;
            bool hit = Slab(o.x, d.x, b.min.x, b.max.x, ref near, ref far) && Slab(o.y, d.y, b.min.y, b.max.y, ref near, ref far);
            return hit ? near : -1;
        }

        static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (d == 0)
                return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new();

        public int pathCount => paths.Count;

        public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();

        public void SetPath(int index, Vector2[] points)
        {
            while (paths.Count <= index)
                paths.Add(new Vector2[0]);
            paths[index] = (Vector2[])points.Clone();
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 at = Origin;
                Vector2[] all = paths.SelectMany(p => p).ToArray();
                if (all.Length == 0)
                    return new Bounds(at, Vector3.zero);
                Vector2 min = new Vector2(all.Min(p => p.x), all.Min(p => p.y));
                Vector2 max = new Vector2(all.Max(p => p.x), all.Max(p => p.y));
                Vector3 center = (min + max) / 2;
                return new Bounds(at + center, new Vector3(max.x - min.x, max.y - min.y, 0));
            }
        }

        internal override void Cloned()
        {
            paths = new List<Vector2[]>(paths);
        }

        internal override float Cast(Vector2 o, Vector2 d)
        {
            Vector2 at = Origin;
            float best = -1;
            foreach (Vector2[] path in paths)
            {
                if (Inside(path, o - at))
                    return 0;
                for (int i = 0; i < path.Length; i++)
                {
                    float t = Edge(o, d, path[i] + at, path[(i + 1) % path.Length] + at);
                    if (t >= 0 && (best < 0 || t < best))
                        best = t;
                }
            }
            return best;
        }

        // Inside the polygon or on one of its edges.
        static bool Inside(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                Vector2 a = poly[i], b = poly[j];
                float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                if (Math.Abs(cross) < 1e-4f && p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x)
                    && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y))
                    return true;
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }

        // Distance along the ray to the segment a-b, or -1.
        static float Edge(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a, w = a - o;
            float den = d.x * e.y - d.y * e.x;
            if (den == 0)
                return -1;
            float t = (w.x * e.y - w.y * e.x) / den;
            float s = (w.x * d.y - w.y * d.x) / den;
            return t >= 0 && s >= 0 && s <= 1 ? t : -1;
        }
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, float distance, Vector2 point)
        {
            this.collider = collider;
            this.distance = distance;
            this.point = point;
        }

        public Collider2D collider { get; }
        public float distance { get; }
        public Vector2 point { get; }
        public Transform transform => collider ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public static class Physics2D
    {
        // Defaults as Unity's: no length limit, every layer but Ignore Raycast.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~4)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~4)
        {
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            Vector2 d = length > 0 ? direction / length : Vector2.zero;
            List<RaycastHit2D> hits = new();
            foreach (Collider2D col in Engine.components.OfType<Collider2D>())
            {
                float t = Engine.Live(col) && (layerMask & (1 << col.gameObject.layer)) != 0 ? col.Cast(origin, d) : -1;
                if (t >= 0 && t <= distance)
                    hits.Add(new RaycastHit2D(col, t, origin + d * t));
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5,
        };

        int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask mask) => mask.mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };

        // The project's layer settings are not here: any other name gets the next free layer from 8.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            // Unity returns -1 for a name no layer has; here the name gets a layer of its own, so
            // GetMask also sets a bit for it.
            if (!layers.TryGetValue(layerName, out int layer))
                layers[layerName] = layer = Math.Max(8, layers.Values.Max() + 1);
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (int layer in layerNames.Select(NameToLayer))
            {
                if (layer >= 0)
                    result |= 1 << layer;
            }
            return result;
        }
    }
}
