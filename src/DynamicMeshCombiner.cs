using System.Linq;
using UnityEngine;

/// <summary>
/// Joins the meshes of many scenery objects into a few combined objects under a parent. A
/// combined mesh holds world-space vertices and its object sits at the identity world pose.
/// Objects without a MeshFilter are skipped.
/// </summary>
public static class DynamicMeshCombiner
{
    /// <summary>
    /// One combined object, drawn with the first object's material.
    /// </summary>
    public static void combineObjects(GameObject[] objects, GameObject parent, bool destroyOriginals, bool flagB, bool flagC)
    {
        // flagB and flagC: the callers pass them, but no meaning of theirs is known; no effect
        MeshFilter[] filters = meshFilters(objects);
        if (filters.Length == 0)
            return;

        combine(filters, materialOf(filters[0]), parent);
        if (destroyOriginals)
            destroy(filters);
    }

    /// <summary>
    /// One combined object per distinct material.
    /// </summary>
    public static void combineObjectsComplex(GameObject[] objects, GameObject parent, bool destroyOriginals, bool flagB, bool flagC)
    {
        // flagB and flagC: the callers pass them, but no meaning of theirs is known; no effect
        MeshFilter[] filters = meshFilters(objects);
        foreach (IGrouping<Material, MeshFilter> group in filters.GroupBy(f => materialOf(f)))
            combine(group.ToArray(), group.Key, parent);
        if (destroyOriginals)
            destroy(filters);
    }

    /// <summary>
    /// Gives the parent one MeshCollider made of all the objects' meshes, in the parent's space.
    /// </summary>
    public static void combineMeshCollidersComplex(GameObject[] objects, GameObject parent)
    {
        MeshFilter[] filters = meshFilters(objects);
        if (filters.Length == 0)
            return;

        Mesh mesh = new Mesh();
        mesh.CombineMeshes(instances(filters, parent.transform.worldToLocalMatrix));
        parent.AddComponent<MeshCollider>().sharedMesh = mesh;
    }

    static void combine(MeshFilter[] filters, Material material, GameObject parent)
    {
        GameObject combined = new GameObject("CombinedMesh");
        Mesh mesh = new Mesh();
        mesh.CombineMeshes(instances(filters, Matrix4x4.identity));
        combined.AddComponent<MeshFilter>().sharedMesh = mesh;
        combined.AddComponent<MeshRenderer>().sharedMaterial = material;
        combined.transform.SetParent(parent.transform, true);
    }

    static CombineInstance[] instances(MeshFilter[] filters, Matrix4x4 space)
    {
        return filters.Select(f => new CombineInstance { mesh = f.sharedMesh, transform = space * f.transform.localToWorldMatrix }).ToArray();
    }

    static MeshFilter[] meshFilters(GameObject[] objects)
    {
        return objects.Select(o => o.GetComponent<MeshFilter>()).Where(f => f != null && f.sharedMesh != null).ToArray();
    }

    static Material materialOf(MeshFilter filter)
    {
        MeshRenderer renderer = filter.GetComponent<MeshRenderer>();
        return renderer != null ? renderer.sharedMaterial : null;
    }

    static void destroy(MeshFilter[] filters)
    {
        foreach (MeshFilter filter in filters)
            Object.Destroy(filter.gameObject);
    }
}
