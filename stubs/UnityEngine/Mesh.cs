// Stand-in for the Unity engine (no rendering): mesh data, the mesh filter and mesh combining.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[] m_Triangles = new int[0];
        Bounds m_Bounds;

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Triangles = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            m_Bounds = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in m_Vertices) m_Bounds.Encapsulate(v);
        }

        // Each vertex normal is the normalized sum of its triangles' (area-weighted) face normals.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        // Joins the meshes into this one (a single sub-mesh), each transformed by its matrix.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            bool anyNormals = false, anyUv = false;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = v.Count, count = m.m_Vertices.Length;
                bool hasN = m.m_Normals.Length == count, hasUv = m.m_Uv.Length == count;
                anyNormals |= hasN && count > 0;
                anyUv |= hasUv && count > 0;
                for (int i = 0; i < count; i++)
                {
                    Vector3 p = m.m_Vertices[i], nn = hasN ? m.m_Normals[i] : Vector3.zero;
                    v.Add(useMatrices ? ci.transform.MultiplyPoint3x4(p) : p);
                    n.Add(useMatrices ? ci.transform.MultiplyVector(nn).normalized : nn);
                    uv.Add(hasUv ? m.m_Uv[i] : Vector2.zero);
                }
                foreach (int i in m.m_Triangles) t.Add(i + offset);
            }
            m_Vertices = v.ToArray();
            m_Normals = anyNormals ? n.ToArray() : new Vector3[0];
            m_Uv = anyUv ? uv.ToArray() : new Vector2[0];
            m_Triangles = t.ToArray();
            RecalculateBounds();
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
    }
}
