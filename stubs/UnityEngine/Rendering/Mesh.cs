// Part of the plain stand-in of the Unity engine: meshes are blank art (of their vertices only the count is kept).
using System;
using System.Linq;

namespace UnityEngine
{
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        int m_VertexCount;

        public Mesh() { }

        public int vertexCount { get { return m_VertexCount; } }
        public Vector3[] vertices { get { return new Vector3[m_VertexCount]; } set { m_VertexCount = value.Length; } }
        public int subMeshCount { get; set; } = 1;
        public Vector2[] uv { get; set; } = new Vector2[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];

        /// <summary>
        /// Ignores useMatrices and each instance's transform, which Unity applies to the vertices
        /// when useMatrices is true.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            m_VertexCount = combine.Sum(c => c.mesh.vertexCount);
            uv = combine.SelectMany(c => c.mesh.uv).ToArray();
            boneWeights = combine.SelectMany(c => c.mesh.boneWeights).ToArray();
            subMeshCount = mergeSubMeshes ? 1 : combine.Sum(c => c.mesh.subMeshCount);
        }

        /// <summary>
        /// Does nothing here, while Unity recomputes the bounds from the vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public sealed class MeshFilter : Component
    {
        [NonSerialized] Mesh owned;

        public Mesh sharedMesh { get; set; }

        // As with Renderer.material: the first read gives this filter its own copy of a shared mesh.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh();
                else if (!ReferenceEquals(sharedMesh, owned))
                {
                    Mesh copy = Instantiate(sharedMesh);
                    copy.name = sharedMesh.name + " Instance";
                    sharedMesh = copy;
                }
                return owned = sharedMesh;
            }
            set { owned = sharedMesh = value; }
        }
    }
}
