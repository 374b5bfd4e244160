// Part of the plain stand-in of the Unity engine: scene queries, tested against the world bounds of the enabled colliders of active objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Queries test the axis-aligned world boxes of colliders rather than their exact shapes, so a
    /// hit lands on the box, and OverlapSphere and CheckSphere measure the distance to that box.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.Body() : null; } }
        public Transform transform
        {
            get
            {
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        // Every layer but "Ignore Raycast" (2); every layer.
        const int DefaultRaycastLayers = -5, AllLayers = -1;

        internal static readonly HashSet<long> ignored = new HashSet<long>();

        /// <summary>
        /// Only stored: the stub's Rigidbody step never adds it, while Unity accelerates every body
        /// that uses gravity.
        /// </summary>
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            long key = EngineHost.PairKey(collider1, collider2);
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, 0f, maxDistance, layerMask, false);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layermask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, direction), 0f, maxDistance, layermask, false);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = Cast(ray, radius, maxDistance, layerMask, false);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray, radius, maxDistance, layerMask, true);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(new Ray(origin, direction), radius, maxDistance, layerMask, true);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Colliders(layerMask).Where(c => Distance(c.WorldBounds(), position) <= radius).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Colliders(layerMask).Any(c => Distance(c.WorldBounds(), position) <= radius);
        }

        internal static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject go in EngineHost.SceneObjects())
                if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                    foreach (Component c in go.components.ToArray())
                        if (c is Collider col && col.Live) yield return col;
        }

        static float Distance(Bounds b, Vector3 p) { return (p - Vector3.Min(Vector3.Max(p, b.min), b.max)).magnitude; }

        // Sweeps a sphere (a ray when the radius is 0) against the boxes grown by the radius, nearest first.
        // As in Unity, a collider the cast starts in is left out, except by the SphereCastAll calls, which give it
        // at distance 0 with a zero point and the normal against the sweep.
        static RaycastHit[] Cast(Ray ray, float radius, float maxDistance, int layerMask, bool initialOverlaps)
        {
            var hits = new List<RaycastHit>();
            Vector3 o = ray.origin, d = ray.direction;
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.WorldBounds();
                // Growing every axis by the radius leaves square corners, so a sphere cast can
                // report a hit near a box corner that a real swept sphere would pass.
                Vector3 lo = b.min - Vector3.one * radius, hi = b.max + Vector3.one * radius, n = Vector3.zero;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Math.Abs(d[i]) < 1E-9f) { miss = o[i] < lo[i] || o[i] > hi[i]; continue; }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); n = Vector3.zero; n[i] = d[i] > 0f ? -1f : 1f; }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (miss || near > far || far < 0f || near > maxDistance) continue;
                if (near < 0f)
                {
                    if (initialOverlaps) hits.Add(new RaycastHit { m_Collider = c, m_Normal = -d });
                    continue;
                }
                Vector3 center = o + d * near;
                // The point is the sphere's centre at impact clamped into the box, which for a
                // radius above 0 can differ from Unity's surface contact.
                hits.Add(new RaycastHit { m_Collider = c, m_Distance = near, m_Normal = n, m_Point = Vector3.Min(Vector3.Max(center, b.min), b.max) });
            }
            return hits.OrderBy(h => h.m_Distance).ToArray();
        }
    }
}
