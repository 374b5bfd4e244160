// Part of the plain stand-in of the Unity engine: renderers draw nothing; they keep their materials and settings.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        // With none set, a renderer starts with a blank material, so that .material always gives one.
        [SerializeField] Material[] m_Materials = { new Material() };
        [NonSerialized] readonly HashSet<Material> owned = new HashSet<Material>();
        [NonSerialized] readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        // The first read gives this renderer its own copy of a shared material; what is set here is its own.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; owned.Add(value); }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); owned.UnionWith(value); }
        }

        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m != null && !owned.Contains(m))
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                owned.Add(m);
                m_Materials[i] = m;
            }
            return m;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest) { Copy(block, dest); }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { Copy(properties, block); }

        static void Copy(MaterialPropertyBlock from, MaterialPropertyBlock to)
        {
            to.values.Clear();
            if (from != null) foreach (var v in from.values) to.values[v.Key] = v.Value;
        }

        // The world box around a unit cube placed by the transform.
        public Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                var size = new Vector3(Math.Abs(m.m00) + Math.Abs(m.m01) + Math.Abs(m.m02),
                    Math.Abs(m.m10) + Math.Abs(m.m11) + Math.Abs(m.m12), Math.Abs(m.m20) + Math.Abs(m.m21) + Math.Abs(m.m22));
                return new Bounds(transform.position, size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>
    /// Unity's SkinQuality also has Auto as 0, its default. This stub names no 0 member, so a
    /// quality that is never set matches no member here.
    /// </summary>
    public enum SkinQuality { Bone4 = 4 }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public SkinQuality quality { get; set; }
        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        internal Vector3[] positions = { Vector3.zero, Vector3.forward };
        internal float startWidth = 1f, endWidth = 1f;

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count) { Array.Resize(ref positions, Math.Max(count, 0)); }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < positions.Length) positions[index] = position;
            else Debug.LogError("LineRenderer.SetPosition index out of bounds!");
        }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }
}
