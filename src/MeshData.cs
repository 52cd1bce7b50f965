using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mesh data gathered in lists, turned into a Mesh once complete.
/// </summary>
public class MeshData
{
    public List<Vector3> vertices = new List<Vector3>();
    public List<Vector3> normals = new List<Vector3>();
    public List<int> triangles = new List<int>();

    public Mesh ToMesh()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.triangles = triangles.ToArray();
        return mesh;
    }
}
