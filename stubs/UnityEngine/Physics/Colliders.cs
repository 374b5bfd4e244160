// Part of the plain stand-in of the Unity engine: colliders, whose world bounds (the box around the transformed shape) are what physics tests.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // The Rigidbody this collider belongs to: on its object or the nearest parent.
        internal Rigidbody Body()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                if (rb != null) return rb;
            }
            return null;
        }

        internal bool Live { get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; } }

        // The box around a local box (center, size) placed by the transform.
        internal static Bounds Box(Transform t, Vector3 center, Vector3 size)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            float x = Math.Abs(size.x), y = Math.Abs(size.y), z = Math.Abs(size.z);
            return new Bounds(m.MultiplyPoint3x4(center), new Vector3(
                Math.Abs(m.m00) * x + Math.Abs(m.m01) * y + Math.Abs(m.m02) * z,
                Math.Abs(m.m10) * x + Math.Abs(m.m11) * y + Math.Abs(m.m12) * z,
                Math.Abs(m.m20) * x + Math.Abs(m.m21) * y + Math.Abs(m.m22) * z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds() { return Box(transform, center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale, axis = Vector3.zero;
            axis[direction] = 1f;
            float r = 0f;
            for (int i = 0; i < 3; i++) if (i != direction) r = Math.Max(r, Math.Abs(s[i]));
            r *= Math.Abs(radius);
            float half = Math.Max(Math.Abs(height * s[direction]) / 2f - r, 0f);
            Vector3 a = transform.rotation * axis * half;
            return new Bounds(transform.TransformPoint(center), 2f * new Vector3(Math.Abs(a.x) + r, Math.Abs(a.y) + r, Math.Abs(a.z) + r));
        }
    }

    public class MeshCollider : Collider
    {
        // The meshes are blank: the collider is taken as the unit box of its object.
        internal override Bounds WorldBounds() { return Box(transform, Vector3.zero, Vector3.one); }
    }
}
