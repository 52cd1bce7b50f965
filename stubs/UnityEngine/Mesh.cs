// Stand-in for the Unity engine (no rendering): mesh data, the mesh filter and mesh combining.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        int[] m_Triangles = new int[0];
        Bounds m_Bounds;

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        /// <summary>
        /// Indices are stored without any range check and the bounds stay as they were, whereas
        /// Unity rejects indices past the vertex count with an error and recalculates the bounds
        /// when triangles are assigned.
        /// </summary>
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds => m_Bounds;

        public void RecalculateBounds()
        {
            m_Bounds = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in m_Vertices) m_Bounds.Encapsulate(v);
        }

        // Joins the meshes into this one (a single sub-mesh), each transformed by its matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<int> t = new List<int>();
            bool anyNormals = false;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = v.Count, count = m.m_Vertices.Length;
                bool hasN = m.m_Normals.Length == count;
                anyNormals |= hasN && count > 0;
                for (int i = 0; i < count; i++)
                {
                    Vector3 p = m.m_Vertices[i], nn = hasN ? m.m_Normals[i] : Vector3.zero;
                    v.Add(ci.transform.MultiplyPoint3x4(p));
                    n.Add(ci.transform.MultiplyVector(nn).normalized);
                }
                foreach (int i in m.m_Triangles) t.Add(i + offset);
            }
            m_Vertices = v.ToArray();
            m_Normals = anyNormals ? n.ToArray() : new Vector3[0];
            m_Triangles = t.ToArray();
            RecalculateBounds();
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        /// <summary>
        /// This gives back the shared mesh itself, while Unity's mesh getter first gives the filter
        /// its own copy of a shared mesh.
        /// </summary>
        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
    }
}
