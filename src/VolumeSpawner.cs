using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class VolumeSpawner: MonoBehaviour {

    private float areaXmin;
    private float areaXmax;
    private float areaZmin;
    private float areaZmax;
    private float areaYmax;

    public float itemNum;
    public float minDist;

    public float minScale;
    public float maxScale;

    public bool combineMesh;
    public bool castShadow;
    public bool receiveShadows;

    [Range(0,360)]
    public float RotationX;
    [Range(0, 360)]
    public float RotationY;
    [Range(0, 360)]
    public float RotationZ;

    public LayerMask layerMask;
    public List<GameObject> propList = new List<GameObject>();
    private List<Vector3> locations = new List<Vector3>();
    private GameObject parentOfObjectsToCombine;
    private GameObject MainGO;

    public void PopulateLocations() {
        // Get the bounds of the game object
        areaXmin = gameObject.GetComponent<Renderer>().bounds.min[0];
        areaXmax = gameObject.GetComponent<Renderer>().bounds.max[0];
        areaZmin = gameObject.GetComponent<Renderer>().bounds.min[2];
        areaZmax = gameObject.GetComponent<Renderer>().bounds.max[2];
        areaYmax = gameObject.GetComponent<Renderer>().bounds.max[1];

        // Generate points with random location in the bounds given above.
        int runcount = 0;
        // itemNum is a float, so a fractional count rounds up: with itemNum 2.5 the loop stops at
        // 3 locations.
        while (locations.Count < itemNum) {
            // Caps attempts at itemNum+100, counting both ray misses and rejected points; itemNum
            // 50 allows 151 tries. Whatever was found by then is still spawned.
            if (runcount > itemNum+100){
                Debug.Log("Infinite loop: not enough 'minDist'");
                SpawnMeshes();
                return;
            }
            RaycastHit hit;
            float x = Random.Range(areaXmin, areaXmax);
            float z = Random.Range(areaZmin, areaZmax);
            // The ray starts at the top of the bounds and goes straight down, so only surfaces at
            // or below areaYmax can be hit.
            if (Physics.Raycast(new Vector3(x, areaYmax, z), new Vector3(0, -1, 0), out hit, Mathf.Infinity, layerMask.value)) {
                Vector3 spawnPointCheck = hit.point;
                bool tooClose = false;
                // Distance is measured in 3D, so two points at different heights may sit closer
                // than minDist horizontally.
                foreach(Vector3 location in locations){
                    float distance = Vector3.Distance(location, spawnPointCheck);
                    if (distance < minDist)
                        tooClose = true;
                }
                // A minDist of zero or less accepts every hit.
                if (!tooClose)
                    locations.Add(hit.point);
            }
            runcount++;
        }
        SpawnMeshes();
    }


    /// <summary>
    /// Consumes and clears locations, so each call builds a fresh SpawnedProps group. propList must
    /// not be empty when any location exists.
    /// </summary>
    public void SpawnMeshes() {
        MainGO = new GameObject("SpawnedProps");
        MainGO.transform.position = this.transform.position;

        for (var i = 0; i < locations.Count; i++) {
            // rotation & create
            Quaternion PropRotation = Quaternion.identity;
            // Each axis angle falls in [0, Rotation]; a limit of 0 leaves that axis unrotated.
            PropRotation.eulerAngles = new Vector3(Random.Range(0, RotationX), Random.Range(0, RotationY), Random.Range(0, RotationZ));
            // The int overload's upper bound is exclusive, so any prop index can be picked.
            GameObject prop = Instantiate(propList[Random.Range(0, propList.Count)], locations[i], PropRotation, MainGO.transform);

            // scale
            float scale = Random.Range(minScale, maxScale);
            prop.transform.localScale = new Vector3(scale, scale, scale);
        }
        locations.Clear();
        if (combineMesh){
            MergeMeshes();
        }

    }

    /// <summary>
    /// Only renderers with exactly one shared material can be grouped; the spawned group is
    /// destroyed at the end of a merge.
    /// </summary>
    void MergeMeshes() {
        // Get from the container game object 
        parentOfObjectsToCombine = MainGO;
        if (parentOfObjectsToCombine == null) {
            return;
        }

        Vector3 originalParentPosition = parentOfObjectsToCombine.transform.position;
        // With the parent at the origin, each child's localToWorldMatrix is relative to the
        // parent. Parent at x=10 and child at x=12 bake the child at x=2, and the holder placed
        // back at x=10 renders it at 12.
        parentOfObjectsToCombine.transform.position = Vector3.zero;

        // Get meshfilters
        MeshFilter[] meshFilters = parentOfObjectsToCombine.GetComponentsInChildren<MeshFilter>();
        // Create a dictionary of materials and a list of meshfilters that uses that material.
        Dictionary<Material, List<MeshFilter>> materialToMeshFilterMap = new Dictionary<Material, List<MeshFilter>>();
        // The new combined objects.
        List<GameObject> combinedObjects = new List<GameObject>();

        // Fill our dictionary with materials as keys.
        for (int i = 0; i < meshFilters.Length; i += 1) {
            Material[] materials = meshFilters[i].GetComponent<MeshRenderer>().sharedMaterials;          
            if (materials == null){
                continue;
            }
			
			// One multi-material renderer aborts the whole merge after restoring the position,
			// leaving the props unmerged.
			if (materials.Length > 1)
			{
				parentOfObjectsToCombine.transform.position = originalParentPosition;
				Debug.LogError("Objects with multiple materials on the same mesh are not supported. Create multiple meshes from this object's sub-meshes in an external 3D tool and assign separate materials to each.");
				return;
			}
			
			Material material = materials[0];
			
            if (materialToMeshFilterMap.ContainsKey(material)) {
                materialToMeshFilterMap[material].Add(meshFilters[i]);
            } else{
                materialToMeshFilterMap.Add(material, new List<MeshFilter> { meshFilters[i] });
            }       
       }
        // No spawned prop has a mesh to merge (e.g. no location was found); the empty group stays.
        if (materialToMeshFilterMap.Count == 0) {
            parentOfObjectsToCombine.transform.position = originalParentPosition;
            return;
        }

        // Go through each material from the material dictionary
        foreach (KeyValuePair<Material, List<MeshFilter>> materialPair in materialToMeshFilterMap) {
            List<MeshFilter> materialMeshFilters = materialPair.Value;
            // Keeps only the text before the first space of the material's name.
            string materialName = materialPair.Key.ToString().Split(' ')[0];

            // Each combine instance is a mesh.
            CombineInstance[] combineInstances = new CombineInstance[materialMeshFilters.Count];
            // Fill the combine instance with the meshfilter using the corresponding material.
            // Create a new mesh from this gathered meshfilter.
            for (int i = 0; i < materialMeshFilters.Count; i++){
                combineInstances[i].mesh = materialMeshFilters[i].sharedMesh;
                combineInstances[i].transform = materialMeshFilters[i].transform.localToWorldMatrix;
            }       
            
			// Create our new mesh with the unique ID so we don't override our existing assigned meshes. 
			Mesh mesh = new Mesh();
			mesh.CombineMeshes(combineInstances);
			materialName += "_" + mesh.GetInstanceID().ToString(); // Make sure the fbx object does not have two combine meshes with the same material.

            // Make our new game object to house the new mesh.
            string objectName = materialToMeshFilterMap.Count <= 1 ? parentOfObjectsToCombine.name : parentOfObjectsToCombine.name + materialName;
            GameObject go = new GameObject(objectName);

            // Create the mesh filter for our game object.
            MeshFilter meshFilterComponent = go.AddComponent<MeshFilter>();
            // Assign our newly created mesh to the meshfilter.
            meshFilterComponent.sharedMesh = mesh;

            // Assign the shared material to the fbx object.
            MeshRenderer meshRendererComponent = go.AddComponent<MeshRenderer>();
            meshRendererComponent.sharedMaterial = materialPair.Key;

            // Add to our list so each one gets the shadow settings later.
            combinedObjects.Add(go);
        }
        GameObject finalMeshHolder = null;

        // Set up the game object that'll hold the final mesh.
        if (combinedObjects.Count > 1) {
            // If mesh has more than 1 material, set up parent object to hold all the children.
            finalMeshHolder = new GameObject(parentOfObjectsToCombine.name);
            // Add the children to the parent combined objects.
            foreach (GameObject go in combinedObjects) {
                go.transform.parent = finalMeshHolder.transform;
            }
        } else{
            // We only have one child so the parent children is the final parent.
            finalMeshHolder = combinedObjects[0];
        }

        // Disable our original to avoid console spam for rendering a material that isn't in the scene.
        parentOfObjectsToCombine.SetActive(false);

        // Go back to our original position. 
        parentOfObjectsToCombine.transform.position = originalParentPosition;
        finalMeshHolder.transform.position = originalParentPosition;
        for (int i = 0; i < combinedObjects.Count; i++){
            combinedObjects[i].GetComponent<Renderer>().shadowCastingMode = !castShadow ? UnityEngine.Rendering.ShadowCastingMode.Off : UnityEngine.Rendering.ShadowCastingMode.On;
            combinedObjects[i].GetComponent<Renderer>().receiveShadows = receiveShadows;
        }

        // Removes the original props within the same frame, which also works from editor code.
        DestroyImmediate(MainGO);

    }
}
