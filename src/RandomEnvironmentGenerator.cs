/*
 * Builds a seeded battle terrain. createEnvironment makes a 100 × 100 vertex height-mapped mesh,
 * gives it a material and a collider on the TerrainPlane layer, then optionally calls createGrass,
 * createSmallStones and createTrees and adds weather particles. The placement methods drop
 * instances at random x/z positions and find their height by raycasting down onto that collider,
 * so the terrain must exist first. Each method reseeds UnityEngine.Random, and createEnvironment
 * passes seed, seed + 1 and seed + 2, so the same seed and the same inspector lists give the same
 * layout. Per-type choices come from the built-in material fields and replacement arrays, and a
 * matching EnvironmentSet in otherEnvironments overrides them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RandomEnvironmentGenerator : MonoBehaviour
{
    /// <summary>
    /// Shared pool of prefabs; each placement method keeps only the entries whose type matches what
    /// it places (Grass, SmallStone or Tree).
    /// </summary>
    public EnvironmentObject[] environmentObjects;
    public Material grasslandTerrainMaterial;
    public Material desertTerrainMaterial;
    public Material snowTerrainMaterial;
    public Material redKingdomTerrainMaterial;
    public Material grasslandGrassMaterial;
    public Material desertGrassMaterial;
    public Material snowGrassMaterial;
    public Material redKingdomGrassMaterial;
    public Material snowTreeMaterial;
    /// <summary>
    /// Desert and RedKingdom trees and small stones come from these arrays instead of
    /// environmentObjects; grass always comes from environmentObjects.
    /// </summary>
    public EnvironmentObject[] desertObjectReplacement;
    public EnvironmentObject[] redKingdomObjectReplacement;
    public GameObject rainPrefab;
    public GameObject sandStormPrefab;
    public GameObject snowPrefab;
    public GameObject dustPrefab;

    /// <summary>
    /// Looked up by type with FirstOrDefault, so only the first set for each terrain type is used.
    /// </summary>
    public EnvironmentSet[] otherEnvironments;

    /// <summary>
    /// Vertices per side of the terrain grid; with planeScale 3 the mesh spans 99 × 3 = 297 world
    /// units in x and z.
    /// </summary>
    public const int size = 100;
    /// <summary>
    /// Multiplier on the noise sample coordinates; for x = 2, z = 5 and seed = 0 the sample point
    /// is (484.2, 1210.5).
    /// </summary>
    public const float scale = 242.1f;
    /// <summary>
    /// Perlin noise is mostly between 0 and 1, so heights span roughly 0 to 3 units; planeScale
    /// leaves y unscaled.
    /// </summary>
    public const float amplitude = 3.0f;
    /// <summary>
    /// Applied to the terrain object, so the grid's 1-unit spacing becomes 3 world units in x and
    /// z; the placement ranges multiply by it too.
    /// </summary>
    public readonly Vector3 planeScale = new Vector3(3, 1, 3);

    [HideInInspector]
    public int grassAmount = 2500;
    [HideInInspector]
    public int treeAmount = 100;
    [HideInInspector]
    public int smallStoneAmount = 200;

    // Use this for initialization
    void Start ()
    {
		
	}

    /// <summary>
    /// Returns the root "Terrain" object; every grass mesh, stone, tree and weather object made
    /// here is parented to it.
    /// </summary>
    public GameObject createEnvironment(bool flat, bool placeGrass, bool placeRocks, bool placeTrees, CustomBattleData.CustomTerrainData.TerrainType type, int seed, bool weather)
    {
        UnityEngine.Random.seed = seed;

        MeshData meshData = new MeshData();
        for (int x = 0; x < size; x++)
        {
            for (int z = 0; z < size; z++)
            {
                if (flat)
                {
                    // Vertex index is x * size + z, so i + 1 is the next z on the same row and i +
                    // size is the same z on the next x; the triangle loop relies on this order.
                    meshData.vertices.Add(new Vector3(x, 0, z));
                }
                else
                {
                    meshData.vertices.Add(new Vector3(x, Mathf.PerlinNoise((x + seed) * scale, (z + seed) * scale) * amplitude, z));
                }
                // Every normal points straight up, even where noise raises the surface.
                meshData.normals.Add(Vector3.up);
            }
        }

        // Each index i is the corner of one quad, split into two triangles. The last vertex of
        // every row starts no quad.
        for (int i = 0; i < (meshData.vertices.Count - size - 1); i++)
        {
            // The upper bound is 10000 - 100 - 1 = 9899, which stops before the last row so i +
            // size stays in range; with the z = 99 skip this gives 99 × 99 = 9801 quads and 58806
            // indices.
            if ((i + 1) % size == 0)
                continue;

            // The first triangle is (i, i + 1, i + size) and the second (i + 1 + size, i + size, i
            // + 1); both share the edge from i + 1 to i + size.
            meshData.triangles.Add(i);

            meshData.triangles.Add(i + 1);

            meshData.triangles.Add(i + size);

            meshData.triangles.Add(i + 1 + size);

            meshData.triangles.Add(i + size);

            meshData.triangles.Add(i + 1);
        }

        GameObject plane = new GameObject("Terrain");
        // Scale is set on the object, not baked into the vertices, so children's local positions
        // are in grid units (see the weather offset below).
        plane.transform.localScale = planeScale;
        plane.transform.position = new Vector3(0, 0, 0);

        Mesh mesh = meshData.ToMesh();
        plane.AddComponent<MeshFilter>().mesh = mesh;
        // A type outside these four cases gets no MeshRenderer here; the otherEnvironments block
        // below then adds one.
        switch (type)
        {
            case CustomBattleData.CustomTerrainData.TerrainType.Grassland:
                plane.AddComponent<MeshRenderer>().sharedMaterial = grasslandTerrainMaterial;
                break;
            case CustomBattleData.CustomTerrainData.TerrainType.Desert:
                plane.AddComponent<MeshRenderer>().sharedMaterial = desertTerrainMaterial;
                break;
            case CustomBattleData.CustomTerrainData.TerrainType.Snow:
                plane.AddComponent<MeshRenderer>().sharedMaterial = snowTerrainMaterial;
                break;
            case CustomBattleData.CustomTerrainData.TerrainType.RedKingdom:
                plane.AddComponent<MeshRenderer>().sharedMaterial = redKingdomTerrainMaterial;
                break;
        }

        // An entry in otherEnvironments overrides the built-in material on the renderer that is
        // already there.
        if(otherEnvironments.FirstOrDefault(n => n.type == type) != null)
        {
            EnvironmentSet newEnv = otherEnvironments.FirstOrDefault(n => n.type == type);
            (plane.GetComponent<MeshRenderer>() ? plane.GetComponent<MeshRenderer>() : plane.AddComponent<MeshRenderer>()).sharedMaterial = newEnv.terrainMaterial;
        }

        // The collider and layer must be in place before the placement calls, because their
        // raycasts only hit the TerrainPlane layer.
        plane.AddComponent<MeshCollider>().sharedMesh = mesh;
        plane.layer = LayerMask.NameToLayer("TerrainPlane");

        if (placeGrass)
        {
            // Grass is split into combined meshes of up to 1000 instances each; stones and trees
            // get their own seeds so each layer follows a separate random sequence.
            createGrass(plane, seed, flat, type, RandomEnvironmentGenerator.size, RandomEnvironmentGenerator.size, 1000);
        }
        if(placeRocks)
        {
            createSmallStones(plane, seed + 1, flat, type, RandomEnvironmentGenerator.size, RandomEnvironmentGenerator.size, 200);
        }
        if (placeTrees)
        {
            createTrees(plane, seed + 2, flat, type, 20);
        }

        if (weather)
        {
            // Only Grassland (rain) and Snow (snow) get a built-in effect; Desert and RedKingdom
            // add none here.
            switch (type)
            {
                case CustomBattleData.CustomTerrainData.TerrainType.Grassland:
                    GameObject rainParticle = Instantiate(rainPrefab);
                    rainParticle.transform.SetParent(plane.transform);
                    // SetParent keeps the world transform, which would leave a local scale of 1/3
                    // in x and z; resetting it to 1 gives a world scale of (3, 1, 3) like the
                    // terrain.
                    rainParticle.transform.localScale = new Vector3(1f, 1f, 1f);
                    // Through the parent's scale this lands at world (150, 100, 150), above the
                    // middle of the 297-unit terrain.
                    rainParticle.transform.localPosition = new Vector3(50, 100, 50);
                    break;
                case CustomBattleData.CustomTerrainData.TerrainType.Desert:
                    break;
                case CustomBattleData.CustomTerrainData.TerrainType.Snow:
                    GameObject snowParticle = Instantiate(snowPrefab);
                    snowParticle.transform.SetParent(plane.transform);
                    snowParticle.transform.localScale = new Vector3(1f, 1f, 1f);
                    snowParticle.transform.localPosition = new Vector3(50, 100, 50);
                    break;
                case CustomBattleData.CustomTerrainData.TerrainType.RedKingdom:
                    break;
            }

            if(otherEnvironments.FirstOrDefault(n => n.type == type) != null)
            {
                EnvironmentSet newEnv = otherEnvironments.FirstOrDefault(n => n.type == type);
                // An EnvironmentSet's weather is added on top of any built-in effect, and only
                // when its prefab is set.
                if(newEnv.weatherPrefab != null)
                {
                    GameObject envParticle = Instantiate(newEnv.weatherPrefab);
                    envParticle.transform.SetParent(plane.transform);
                    envParticle.transform.localScale = new Vector3(1f, 1f, 1f);
                    envParticle.transform.localPosition = new Vector3(50, 100, 50);
                }
            }
        }

        return plane;
    }

	/// <summary>
	/// Instantiates grassAmount blade prefabs at random spots, bakes each one's mesh and world
	/// matrix into a CombineInstance, destroys the instance, then merges the instances into one or
	/// more child meshes of plane. sizeX and sizeZ are in grid units and are multiplied by
	/// planeScale. When the first midPointTerrain flag is true, the area is centred on the origin
	/// instead of starting at it.
	/// </summary>
	public void createGrass(GameObject plane, int seed, bool flat, CustomBattleData.CustomTerrainData.TerrainType type, int sizeX, int sizeZ, int combinedMeshSplitLimit = 1000, params bool[] midPointTerrain)
    {
        UnityEngine.Random.seed = seed;

        List<EnvironmentObject> grassList = new List<EnvironmentObject>();
        for(int i = 0; i < environmentObjects.Length; i++)
        {
            if (environmentObjects[i].type == EnvironmentObject.EnvironmentObjectType.Grass)
                grassList.Add(environmentObjects[i]);
        }

        List<CombineInstance> combineInstances = new List<CombineInstance>();
        for (int i = 0; i < grassAmount; i++)
        {
            // Needs at least one Grass entry in environmentObjects; with none, Random.Range(0, 0)
            // returns 0 and the index is out of range.
            GameObject grass = Instantiate(grassList[UnityEngine.Random.Range(0, grassList.Count)].prefab);
            float x = 0.0f;
            float z = 0.0f;
            
            if(midPointTerrain == null || midPointTerrain.Length == 0)
            {
                // With sizeX = 100 the range is 0 to 300, slightly past the 297-unit mesh; points
                // beyond it miss the raycast and keep y = 0.
                x = UnityEngine.Random.Range(0f, sizeX * planeScale.x);
                z = UnityEngine.Random.Range(0f, sizeZ * planeScale.z);
			}
            else if(midPointTerrain[0] == false)
            {
                x = UnityEngine.Random.Range(0f, sizeX * planeScale.x);
                z = UnityEngine.Random.Range(0f, sizeZ * planeScale.z);
            }
			else
			{
				// For sizeX = 100 this gives -150 to 150 instead of 0 to 300.
				x = UnityEngine.Random.Range(-(sizeX * planeScale.x) * 0.5f, (sizeX * planeScale.x) * 0.5f);
                z = UnityEngine.Random.Range(-(sizeZ * planeScale.z) * 0.5f, (sizeZ * planeScale.z) * 0.5f);
            }


            float y = 0;
			
            if (flat)
			{
				grass.transform.position = new Vector3(x, 0, z);
            }
			else
			{
				RaycastHit hit;
				// The ray starts at height 1000 and has no length limit, so any terrain point
				// below 1000 is found; on a miss y stays 0.
				bool bHit = Physics.Raycast(new Vector3(x, 1000, z), Vector3.down, out hit, Mathf.Infinity, LayerMask.GetMask("TerrainPlane"));
				if (bHit)
				{
					y = hit.point.y;
				}
				grass.transform.position = new Vector3(x, y, z);
            }
            // Only the yaw is randomised; the prefab's own x and z rotation are kept.
            grass.transform.rotation = Quaternion.Euler(grass.transform.rotation.eulerAngles.x, UnityEngine.Random.Range(0.0f, 360.0f), grass.transform.rotation.eulerAngles.z);

			CombineInstance c = new CombineInstance();
			c.mesh = grass.GetComponent<MeshFilter>().sharedMesh;
			// The world matrix is captured before Destroy, so the combined mesh keeps each blade's
			// placement after the blade objects are gone.
			c.transform = grass.transform.localToWorldMatrix;
			combineInstances.Add(c);
			Destroy(grass);
		}

		List<List<CombineInstance>> splitCombineInstances = new List<List<CombineInstance>>();
		// Chunks of exactly combinedMeshSplitLimit are taken from the end of the list until no
		// more than that remains; 2500 instances with a limit of 1000 give 1000, 1000 and a final
		// 500, so three objects CombinedGrassMesh_0 to CombinedGrassMesh_2.
		while (combineInstances.Count > combinedMeshSplitLimit)
		{
			int taken = 0;
			List<CombineInstance> newSplitCombineInstances = new List<CombineInstance>();
			for (int i = combineInstances.Count - 1; i >= 0; i--)
			{
				newSplitCombineInstances.Add(combineInstances[i]);
				combineInstances.RemoveAt(i);
				taken++;
				if (taken == combinedMeshSplitLimit)
				{
					break;
				}
			}
			splitCombineInstances.Add(newSplitCombineInstances);
		}
		// The remainder becomes the last chunk; it is empty only when no grass was placed.
		splitCombineInstances.Add(combineInstances);

		for (int i = 0; i < splitCombineInstances.Count; i++)
		{
			GameObject g = new GameObject("CombinedGrassMesh_" + i.ToString());

			g.AddComponent<MeshFilter>().mesh = new Mesh();
			g.GetComponent<MeshFilter>().mesh.CombineMeshes(splitCombineInstances[i].ToArray());

			// The same material choice and otherEnvironments override as for the terrain, using
			// the grass materials.
			switch (type)
			{
				case CustomBattleData.CustomTerrainData.TerrainType.Grassland:
					g.AddComponent<MeshRenderer>().sharedMaterial = grasslandGrassMaterial;
					break;
				case CustomBattleData.CustomTerrainData.TerrainType.Desert:
					g.AddComponent<MeshRenderer>().sharedMaterial = desertGrassMaterial;
					break;
				case CustomBattleData.CustomTerrainData.TerrainType.Snow:
					g.AddComponent<MeshRenderer>().sharedMaterial = snowGrassMaterial;
					break;
				case CustomBattleData.CustomTerrainData.TerrainType.RedKingdom:
					g.AddComponent<MeshRenderer>().sharedMaterial = redKingdomGrassMaterial;
					break;
			}

            if(otherEnvironments.FirstOrDefault(n => n.type == type) != null)
            {
                EnvironmentSet newEnv = otherEnvironments.FirstOrDefault(n => n.type == type);
                (g.GetComponent<MeshRenderer>() ? g.GetComponent<MeshRenderer>() : g.AddComponent<MeshRenderer>()).sharedMaterial = newEnv.grassMaterial;
            }

			// The combined vertices are already in world space from the captured matrices, and
			// SetParent keeps this object's world transform, so the grass stays where it was
			// placed.
			g.transform.SetParent(plane.transform);
		}
	}

	/// <summary>
	/// Places treeAmount trees at random over the whole terrain, scales, tags and parents them to
	/// plane, keeps only parts more than 75 units from every castle, and passes those to
	/// DynamicMeshCombiner.
	/// </summary>
	public void createTrees(GameObject plane, int seed, bool flat, CustomBattleData.CustomTerrainData.TerrainType type, int combinedMeshSplitLimit = 20)
    {
        UnityEngine.Random.seed = seed;

		List<EnvironmentObject> treeList = new List<EnvironmentObject>();
        // Grassland, Snow and any other type read environmentObjects; RedKingdom and Desert read
        // their replacement arrays.
        if(type != CustomBattleData.CustomTerrainData.TerrainType.Desert && type != CustomBattleData.CustomTerrainData.TerrainType.RedKingdom)
        {
            for (int i = 0; i < environmentObjects.Length; i++)
            {
                if (environmentObjects[i].type == EnvironmentObject.EnvironmentObjectType.Tree)
                    treeList.Add(environmentObjects[i]);
            }
        }
        else if(type == CustomBattleData.CustomTerrainData.TerrainType.RedKingdom)
        {
            for (int i = 0; i < redKingdomObjectReplacement.Length; i++)
            {
                if (redKingdomObjectReplacement[i].type == EnvironmentObject.EnvironmentObjectType.Tree)
                    treeList.Add(redKingdomObjectReplacement[i]);
            }
        }
        else
        {
            for (int i = 0; i < desertObjectReplacement.Length; i++)
            {
                if (desertObjectReplacement[i].type == EnvironmentObject.EnvironmentObjectType.Tree)
                    treeList.Add(desertObjectReplacement[i]);
            }
        }

        EnvironmentSet newEnv = otherEnvironments.FirstOrDefault(n => n.type == type);
        // A matching EnvironmentSet with useDefaultTrees false replaces the list with its own Tree
        // objects; with useDefaultTrees true the default list stays and only the material changes
        // below.
        if(newEnv != null && newEnv.useDefaultTrees == false)
        {
            treeList = new List<EnvironmentObject>();
            for (int i = 0; i < newEnv.objects.Length; i++)
            {
                if (newEnv.objects[i].type == EnvironmentObject.EnvironmentObjectType.Tree)
                    treeList.Add(newEnv.objects[i]);
            }
        }

        List<MeshFilter> treeMeshes = new List<MeshFilter>();
		for (int i = 0; i < treeAmount; i++)
        {
            // The chosen list must hold at least one Tree entry, or the index is out of range.
            EnvironmentObject tree = treeList[UnityEngine.Random.Range(0, treeList.Count)];
            GameObject prefab = Instantiate(tree.prefab);
            // x and z always span 0 to 300 world units; this method takes no size arguments.
            float x = UnityEngine.Random.Range(0f, size * planeScale.x); //world width
            float y = 0;
            float z = UnityEngine.Random.Range(0f, size * planeScale.z); //world height
            if (flat)
            {
                // Lifting by the renderer's y extent puts the bottom of the bounds at ground level
                // for a mesh centred on its pivot; the bounds are read before the new scale below
                // is applied.
                prefab.transform.position = new Vector3(x, prefab.GetComponent<MeshRenderer>().bounds.extents.y, z);
            }
            else
            {
                RaycastHit hit;
                // Unlike grass, the ray starts at 100 and reaches 300 units, down to y = -200.
                bool bHit = Physics.Raycast(new Vector3(x, 100, z), Vector3.down, out hit, 300, LayerMask.GetMask("TerrainPlane"));
                if (bHit)
                {
                    y = hit.point.y;
                }
                prefab.transform.position = new Vector3(x, y + prefab.GetComponent<MeshRenderer>().bounds.extents.y, z);
            }
            prefab.transform.rotation = Quaternion.Euler(prefab.transform.rotation.eulerAngles.x, UnityEngine.Random.Range(0.0f, 360.0f), prefab.transform.rotation.eulerAngles.z);
            Vector3 newScale = new Vector3(0, 0, 0);
            // Each axis is drawn separately, so trees are not scaled uniformly; a scaleMin.x of
            // 0.01 and a scaleMax.x of 0.02 give a localScale.x between 1 and 2.
            newScale.x = UnityEngine.Random.Range(tree.scaleMin.x, tree.scaleMax.x) * 100;
            newScale.y = UnityEngine.Random.Range(tree.scaleMin.y, tree.scaleMax.y) * 100;
            newScale.z = UnityEngine.Random.Range(tree.scaleMin.z, tree.scaleMax.z) * 100;
            prefab.transform.localScale = newScale;
            // SetParent keeps the world transform, so after parenting the local scale is divided
            // by the terrain's (3, 1, 3).
            prefab.transform.SetParent(plane.transform);

            prefab.tag = "Tree";

            switch (type)
            {
                case CustomBattleData.CustomTerrainData.TerrainType.Grassland:
                    break;
                case CustomBattleData.CustomTerrainData.TerrainType.Desert:
                    break;
                case CustomBattleData.CustomTerrainData.TerrainType.Snow:
                    // Snow keeps the chosen tree prefabs but swaps in snowTreeMaterial; an
                    // EnvironmentSet tree material applied next takes precedence.
                    prefab.GetComponent<MeshRenderer>().sharedMaterial = snowTreeMaterial;
                    break;
                case CustomBattleData.CustomTerrainData.TerrainType.RedKingdom:
                    break;
            }

            if(newEnv != null && newEnv.useDefaultTrees == true)
            {
                prefab.GetComponent<MeshRenderer>().sharedMaterial = newEnv.treeMaterial;
            }

            // Every tree prefab needs a MeshFilter and a MeshRenderer on its root object.
            treeMeshes.Add(prefab.GetComponent<MeshFilter>());
        }

        List<GameObject> treeObjects = new List<GameObject>();
        for (int i = 0; i < treeMeshes.Count; i++)
        {
            // Each tree's children and its root all go to the castle filter and the combiner as
            // separate objects.
            for (int j = 0; j < treeMeshes[i].transform.childCount; j++)
            {
                treeObjects.Add(treeMeshes[i].transform.GetChild(j).gameObject);
            }
            treeObjects.Add(treeMeshes[i].gameObject);
        }

        List<GameObject> objectsThatAreValid = new List<GameObject>();
        Castle[] castles = FindObjectsOfType<Castle>();
        // An object is kept once when it is more than 75 units from every castle. With no castles,
        // the list ends up empty.
        for(int i = 0; i < castles.Length; i++)
        {
            for(int j = 0; j < treeObjects.Count; j++)
            {
                // Distance is measured from each object's own position, so a tree's child can be
                // dropped while its root is kept.
                if(Vector3.Distance(castles[i].transform.position, treeObjects[j].transform.position) > 75)
                {
                    if(i == 0)
                        objectsThatAreValid.Add(treeObjects[j]);
                }
                else
                {
                    objectsThatAreValid.Remove(treeObjects[j]);
                }
            }
        }
        treeObjects = objectsThatAreValid;

        // Outside the CustomBattleRuntime scene only combineObjects is called; inside that scene,
        // or when no SceneTimeFix exists, colliders are combined first and the Complex variants
        // are used.
        if (FindObjectOfType<SceneTimeFix>() != null)
        {
            if (FindObjectOfType<SceneTimeFix>().IsCustomBattleRuntime)
            {
                DynamicMeshCombiner.combineMeshCollidersComplex(treeObjects.ToArray(), plane);
                DynamicMeshCombiner.combineObjectsComplex(treeObjects.ToArray(), plane, true, false, false);
            }
            else
            {
                DynamicMeshCombiner.combineObjects(treeObjects.ToArray(), plane, true, false, false);
            }
        }
        else
        {
            DynamicMeshCombiner.combineMeshCollidersComplex(treeObjects.ToArray(), plane);
            DynamicMeshCombiner.combineObjectsComplex(treeObjects.ToArray(), plane, true, false, false);
        }
        
    }

    /// <summary>
    /// Places smallStoneAmount stones over the same area rules as grass, lifts each by its bounds,
    /// parents it to plane and hands them all to DynamicMeshCombiner.combineObjectsComplex.
    /// </summary>
    public void createSmallStones(GameObject plane, int seed, bool flat, CustomBattleData.CustomTerrainData.TerrainType type, int sizeX, int sizeZ, int combinedMeshSplitLimit = 200, params bool[] midPointTerrain)
    {
        UnityEngine.Random.seed = seed;

        List<EnvironmentObject> smallStones = new List<EnvironmentObject>();
        if (type != CustomBattleData.CustomTerrainData.TerrainType.Desert && type != CustomBattleData.CustomTerrainData.TerrainType.RedKingdom)
        {
            for (int i = 0; i < environmentObjects.Length; i++)
            {
                if (environmentObjects[i].type == EnvironmentObject.EnvironmentObjectType.SmallStone)
                    smallStones.Add(environmentObjects[i]);
            }
        }
        else if(type == CustomBattleData.CustomTerrainData.TerrainType.RedKingdom)
        {
            combinedMeshSplitLimit = combinedMeshSplitLimit / 2;
            for (int i = 0; i < redKingdomObjectReplacement.Length; i++)
            {
                if (redKingdomObjectReplacement[i].type == EnvironmentObject.EnvironmentObjectType.SmallStone)
                    smallStones.Add(redKingdomObjectReplacement[i]);
            }
        }
        else
        {
            combinedMeshSplitLimit = combinedMeshSplitLimit / 2;
            for (int i = 0; i < desertObjectReplacement.Length; i++)
            {
                if (desertObjectReplacement[i].type == EnvironmentObject.EnvironmentObjectType.SmallStone)
                    smallStones.Add(desertObjectReplacement[i]);
            }
        }

        EnvironmentSet newEnv = otherEnvironments.FirstOrDefault(n => n.type == type);
        // Unlike trees, any matching EnvironmentSet replaces the stone list whatever
        // useDefaultTrees is, so its objects must include a SmallStone.
        if(newEnv != null)
        {
            smallStones = new List<EnvironmentObject>();
            for (int i = 0; i < newEnv.objects.Length; i++)
            {
                if (newEnv.objects[i].type == EnvironmentObject.EnvironmentObjectType.SmallStone)
                    smallStones.Add(newEnv.objects[i]);
            }
        }

        List<CombineInstance> combineInstances = new List<CombineInstance>();
        List<GameObject> smallstonesAsObjects = new List<GameObject>();
        for (int i = 0; i < smallStoneAmount; i++)
        {
            EnvironmentObject smallStone = smallStones[UnityEngine.Random.Range(0, smallStones.Count)];
            GameObject prefab = Instantiate(smallStone.prefab);
            float x = 0.0f;
            float z = 0.0f;

            if (midPointTerrain == null || midPointTerrain.Length == 0)
            {
                x = UnityEngine.Random.Range(0f, sizeX * planeScale.x);
                z = UnityEngine.Random.Range(0f, sizeZ * planeScale.z);
            }
            else if (midPointTerrain[0] == false)
            {
                x = UnityEngine.Random.Range(0f, sizeX * planeScale.x);
                z = UnityEngine.Random.Range(0f, sizeZ * planeScale.z);
            }
            else
            {
                x = UnityEngine.Random.Range(-(sizeX * planeScale.x) * 0.5f, (sizeX * planeScale.x) * 0.5f);
                z = UnityEngine.Random.Range(-(sizeZ * planeScale.z) * 0.5f, (sizeZ * planeScale.z) * 0.5f);
            }

            float y = 0;
            if (flat)
            {
                // Grassland and RedKingdom stones are lifted by only half their y extent, so they
                // sit partly sunk; other types raise them by the full extent.
                if (type == CustomBattleData.CustomTerrainData.TerrainType.Grassland || type == CustomBattleData.CustomTerrainData.TerrainType.RedKingdom)
                {
                    prefab.transform.position = new Vector3(x, prefab.GetComponent<MeshRenderer>().bounds.extents.y * 0.5f, z);
                }
                else
                {
                    prefab.transform.position = new Vector3(x, prefab.GetComponent<MeshRenderer>().bounds.extents.y, z);
                }
            }
            else
            {
                RaycastHit hit;
                // Same ray as for trees: from y = 100 down at most 300 units, with y left at 0 on
                // a miss.
                bool bHit = Physics.Raycast(new Vector3(x, 100, z), Vector3.down, out hit, 300, LayerMask.GetMask("TerrainPlane"));
                if (bHit)
                {
                    y = hit.point.y;
                }
                if (type == CustomBattleData.CustomTerrainData.TerrainType.Grassland || type == CustomBattleData.CustomTerrainData.TerrainType.RedKingdom)
                {
                    prefab.transform.position = new Vector3(x, y + prefab.GetComponent<MeshRenderer>().bounds.extents.y * 0.5f, z);
                }
                else
                {
                    prefab.transform.position = new Vector3(x, y + prefab.GetComponent<MeshRenderer>().bounds.extents.y, z);
                }
            }
            prefab.transform.rotation = Quaternion.Euler(prefab.transform.rotation.eulerAngles.x, UnityEngine.Random.Range(0.0f, 360.0f), prefab.transform.rotation.eulerAngles.z);

            CombineInstance c = new CombineInstance();
            c.mesh = prefab.GetComponent<MeshFilter>().sharedMesh;
            c.transform = prefab.transform.localToWorldMatrix;
            combineInstances.Add(c);
            smallstonesAsObjects.Add(prefab);

            prefab.transform.SetParent(plane.transform);
        }

        DynamicMeshCombiner.combineObjectsComplex(smallstonesAsObjects.ToArray(), plane, true, false, true);
    }
}

/// <summary>
/// Inspector-editable entry for one placeable prefab; the placement methods read prefab and type,
/// and createTrees also reads scaleMin and scaleMax.
/// </summary>
[System.Serializable]
public class EnvironmentObject
{
    public GameObject prefab;
    public bool randomXRotation;
    public bool randomYRotation;
    public bool randomZRotation;
    public bool randomScale;
    /// <summary>
    /// createTrees draws each axis between these bounds and multiplies the result by 100.
    /// </summary>
    public Vector3 scaleMin, scaleMax;

    public EnvironmentObjectType type;

    public enum EnvironmentObjectType
    {
        Grass,
        SmallStone,
        Tree
    };
    public EnvironmentObject(GameObject prefab, bool randomXRotation, bool randomYRotation, bool randomZRotation, bool randomScale, Vector3 scaleMin, Vector3 scaleMax, EnvironmentObjectType type)
    {
        this.prefab = prefab;
        this.randomXRotation = randomXRotation;
        this.randomYRotation = randomYRotation;
        this.randomZRotation = randomZRotation;
        this.randomScale = randomScale;
        this.scaleMin = scaleMin;
        this.scaleMax = scaleMax;
        this.type = type;
    }
    public EnvironmentObject()
    {

    }
}

/// <summary>
/// Overrides for one terrain type, found by type in otherEnvironments: terrain and grass materials,
/// an extra weather prefab, and objects that replace the stone list and, when useDefaultTrees is
/// false, the tree list.
/// </summary>
[System.Serializable]
public class EnvironmentSet
{
    public CustomBattleData.CustomTerrainData.TerrainType type;
    public UnityEngine.Material terrainMaterial;
    public UnityEngine.Material grassMaterial;
    /// <summary>
    /// When true, trees come from the default lists and only treeMaterial is applied; when false,
    /// trees come from objects and treeMaterial is not read.
    /// </summary>
    public bool useDefaultTrees = false;
    public UnityEngine.Material treeMaterial;
    public UnityEngine.GameObject weatherPrefab;
    public EnvironmentObject[] objects;
}
