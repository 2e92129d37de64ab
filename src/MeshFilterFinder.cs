/*
 * Collects the names of objects carrying a MeshCollider under a root, then swaps those
 * MeshColliders for BoxColliders on matching scene objects. CheckRoot fills GosWithMeshCollider,
 * keyed by name up to the first space; ReplaceCollider consumes that list and ClearList resets it.
 * Removal uses DestroyImmediate, so changes apply at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshFilterFinder : Singleton<MeshFilterFinder> {

    #region Variables
    public GameObject rootGameObject;
    private GameObject _selectedGo;
    public List<string> GosWithMeshCollider = new List<string>();
    #endregion

    #region Functions
    /// <summary>
    /// Scans the root twice, once over all descendants and once recursively down to leaves; both
    /// feed the same de-duplicated list.
    /// </summary>
    public void CheckRoot(GameObject root)
    {
        CheckToMoveChildren(root);
        CheckChild(root);
    }

    private void CheckToMoveChildren(GameObject parent)
    {
        // Passing true includes inactive objects; the array also contains the root itself, which
        // the loop skips.
        Transform[] items = parent.GetComponentsInChildren<Transform>(true);

        foreach (Transform item in items)
        {
            if (item != null && item.gameObject != parent)
            {
                // Objects not directly under PrefabCreator's hierarchy root are checked for a
                // MeshCollider; direct children with no MeshRenderer and no children but with a
                // ParticleSystem are destroyed instead.
                if (item.parent != Singleton<PrefabCreator>.Instance.HierarchyRootObject.transform)
                {
                    CheckMeshCollider(item.gameObject);
                }
                else if (item.GetComponent<MeshRenderer>() == null && item.childCount == 0 && item.GetComponent<ParticleSystem>() != null)
                {
                    DestroyImmediate(item.gameObject);
                }
            }
        }
    }

    private void CheckChild(GameObject parentChild)
    {
        // Only objects with children recurse; leaves reached more than once through the nested
        // calls are recorded once, because CheckMeshCollider skips names already listed.
        if (parentChild.transform.childCount > 0)
        {
            Transform[] childOfParent = parentChild.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in childOfParent)
            {
                if (child.gameObject != null && child.gameObject != parentChild)
                {
                    if (child.childCount > 0)
                    {
                        CheckChild(child.gameObject);
                    }
                    else
                    {
                        CheckMeshCollider(child.gameObject);
                    }
                }
            }
        }
    }

    private void CheckMeshCollider(GameObject item)
    {
        // The key is the name up to its first space, e.g. "Rock (12)" and "Rock" both give "Rock",
        // so all copies share one entry.
        if (item.GetComponent<MeshCollider>() != null && !GosWithMeshCollider.Contains(item.name.Split(' ')[0]))
            GosWithMeshCollider.Add(item.name.Split(' ')[0]);
    }


    /// <summary>
    /// Needs the list filled by CheckRoot first. Only objects tagged "Undestructable" whose name
    /// does not contain "terrain", in any case, and that carry a MeshCollider are converted.
    /// </summary>
    public void ReplaceCollider()
    {
        int i = 0;

        if (GosWithMeshCollider.Count == 0)
            Debug.LogError("WARNING: The list is empty, click Search fisrt!");
        else
        {
            foreach (string name in GosWithMeshCollider)
            {
                // The progress counter restarts for each name.
                i = 0;
                foreach (GameObject go in FindObjectsWithName(name))
                {
                    Debug.Log("Processing " + i++ + "/" + FindObjectsWithName(name).Length);
                    if (go.tag == "Undestructable" && !go.name.ToLower().Contains("terrain") && go.GetComponent<MeshCollider>() != null)
                    {
                        go.AddComponent<BoxCollider>();
                        DestroyImmediate(go.GetComponent<MeshCollider>());
                    }
                }
            }
        }

    }

    /// <summary>
    /// Matches names up to the first space, as CheckMeshCollider keys them, and only sees objects
    /// FindObjectsOfType returns, which excludes inactive ones. The array is sized for every object, then trimmed to the j matches.
    /// </summary>
    private GameObject[] FindObjectsWithName(string name)
    {
        int count = FindObjectsOfType<GameObject>().Length;
        GameObject[] goArray = new GameObject[count];
        int j = 0;
        for (int i = 0; i < count; i++)
        {
            if (FindObjectsOfType<GameObject>()[i].name.Split(' ')[0] == name)
            {
                goArray[j] = FindObjectsOfType<GameObject>()[i];
                j++;
            }
        }
        // Trims the unused tail, e.g. 3 matches among 200 objects leave a 3-element array.
        System.Array.Resize(ref goArray, j);
        return goArray;
    }

    public void ClearList()
    {
        GosWithMeshCollider.Clear();
    }
    #endregion

}
