/*
 * Drops items on a random timer. PUpdate counts dropTimer down, and at zero picks a new interval
 * between DropMinTime and DropMaxTime and drops an item. Drop reuses a pooled object for
 * ItemToDrop when one is available, otherwise it instantiates Prefab. The pool is static and
 * shared by every DropItem; ReturnItem fills it. dropTimer starts at zero, so the first drop
 * happens on the first update.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropItem : MonoBehaviour, IPUpdate
{
    public float DropMinTime = 4f;
    public float DropMaxTime = 6f;

    public Item ItemToDrop;
    private float dropTimer;
    public Object Prefab;
    static Transform mainParent;
    /// <summary>
    /// Holds one queue of inactive objects per Item kind, created the first time that kind is
    /// returned.
    /// </summary>
    protected static Dictionary<Item, Queue<GameObject>> itemsPool = new Dictionary<Item, Queue<GameObject>>();

    public enum Item
    {
        DontRecycle,
        HelicopterBarrel
    }

    protected void OnEnable()
    {
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }

    /// <summary>
    /// DontRecycle objects are destroyed, while any other kind is deactivated and queued for reuse.
    /// </summary>
    public static void ReturnItem(Item item, GameObject go)
    {
        if (item == Item.DontRecycle)
        {
            Destroy(go);
            return;
        }
        
        go.SetActive(false);

        Queue<GameObject> itemQueue;

        if (!itemsPool.TryGetValue(item, out itemQueue))
        {
            itemQueue = new Queue<GameObject>();
            itemsPool.Add(item, itemQueue);
        }

        itemQueue.Enqueue(go);
    }

    public static bool TryGetItem(Item item, out GameObject go)
    {
        Queue<GameObject> itemsQueue;

        // DontRecycle never takes from the pool, and an absent or empty queue means the caller
        // must instantiate.
        if (item != Item.DontRecycle && itemsPool.TryGetValue(item, out itemsQueue) && itemsQueue.Count > 0)
        {
            go = itemsQueue.Dequeue();
            return true;
        }

        go = null;

        return false;
    }

    public void PUpdate()
    {
        dropTimer -= Time.deltaTime;

        if (dropTimer <= 0)
        {
            dropTimer = Random.Range(DropMinTime, DropMaxTime);

            Drop();
        }
    }

    void Drop()
    {
        GameObject go;

        // If Prefab is not a GameObject, the cast yields null and the later null checks skip
        // activation and parenting.
        if (!TryGetItem(ItemToDrop, out go) || go == null) go = Instantiate(Prefab, transform.position, transform.rotation) as GameObject;
        else if(go != null)
        {
            go.transform.position = transform.position;
            go.transform.rotation = transform.rotation;
        }

        if (go != null) go.SetActive(true);

        // Every dropped item is gathered under one shared "DroppedItems" object, created the first
        // time it is needed.
        if (mainParent == null) mainParent = (new GameObject("DroppedItems")).transform;
        if (go != null) go.transform.parent = mainParent;
    }

}
