using UnityEngine;

/// <summary>
/// Level-building tool: holds the root object of the hierarchy that prefabs are assembled under.
/// MeshFilterFinder leaves the root's direct children alone and checks everything else.
/// </summary>
public class PrefabCreator : Singleton<PrefabCreator>
{
    public GameObject HierarchyRootObject;

    protected void Awake()
    {
        _instance = this;
    }
}
