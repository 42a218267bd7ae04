// Stand-in for the Unity engine's physics queries (Physics.Raycast, OverlapSphere) against box colliders, with
// Collider, BoxCollider, Ray, RaycastHit and LayerMask, written for this project's scripts; not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 o, d;
        public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
        public Vector3 origin { get { return o; } set { o = value; } }
        public Vector3 direction { get { return d; } set { d = value.normalized; } }
        public override string ToString() { return "Origin: " + o + ", Dir: " + d; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// Always the collider's own transform in this stub; Unity gives the transform of the
        /// attached Rigidbody when there is one.
        /// </summary>
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "ColliderPlane" };
        /// <summary>
        /// Only the names in this fixed table resolve in this stub, unlike Unity, which reads the
        /// layer names set in the project.
        /// </summary>
        public static int NameToLayer(string name)
        {
            for (int i = 0; i < names.Length; i++) if (names[i] == name) return i;
            return -1;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        // The box in world space: centre, unit axes and half extents (no skew).
        internal virtual bool WorldBox(out Vector3 c, out Vector3[] axes, out Vector3 half)
        {
            // Any collider other than a BoxCollider is never hit or overlapped in this stub,
            // unlike Unity, which also tests spheres, capsules and meshes.
            c = Vector3.zero; axes = null; half = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool WorldBox(out Vector3 c, out Vector3[] axes, out Vector3 half)
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            c = t.TransformPoint(center);
            axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
            return half.x > 1e-6f && half.y > 1e-6f && half.z > 1e-6f;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static List<Collider> Colliders(int mask)
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || (mask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components)
                {
                    Collider col = c as Collider;
                    if (col != null && col.enabled && !col.destroyed) list.Add(col);
                }
            }
            return list;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool found = false;
            float best = maxDistance;
            foreach (Collider col in Colliders(layerMask))
            {
                Vector3 c, half; Vector3[] axes;
                if (!col.WorldBox(out c, out axes, out half)) continue;
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                Vector3 nmin = Vector3.zero;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float e = Vector3.Dot(axes[i], c - origin), f = Vector3.Dot(axes[i], dir), h = half[i];
                    if (Mathf.Abs(f) > 1e-9f)
                    {
                        float t1 = (e - h) / f, t2 = (e + h) / f;
                        Vector3 n = -axes[i] * Mathf.Sign(f);
                        if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                        if (t1 > tmin) { tmin = t1; nmin = n; }
                        if (t2 < tmax) tmax = t2;
                        if (tmin > tmax || tmax < 0f) miss = true;
                    }
                    else if (-e - h > 0f || -e + h < 0f) miss = true;
                }
                if (miss || tmin < 0f || tmin > best) continue;
                best = tmin;
                found = true;
                hitInfo = new RaycastHit { point = origin + dir * tmin, normal = nmin, distance = tmin, collider = col };
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider col in Colliders(layerMask))
            {
                Vector3 c, half; Vector3[] axes;
                if (!col.WorldBox(out c, out axes, out half)) continue;
                Vector3 d = position - c, closest = c;
                for (int i = 0; i < 3; i++) closest += axes[i] * Mathf.Clamp(Vector3.Dot(d, axes[i]), -half[i], half[i]);
                if ((closest - position).sqrMagnitude <= radius * radius) list.Add(col);
            }
            return list.ToArray();
        }
    }
}
