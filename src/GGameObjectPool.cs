/*
 * Keeps inactive copies of a prefab, each wrapped in a container, under one holder GameObject that
 * survives scene loads. Get hands out a wrapper and activates its object, or instantiates a new
 * one when the queue is empty. Recycle reparents and deactivates it and queues it again, and a
 * counter tracks outstanding items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The self-referencing constraint lets a subclass override Set to do more with the object it
/// wraps.
/// </summary>
public class GGameObjectContainer <T> where T : GGameObjectContainer<T>, new()
{
    public GameObject Element;
    public virtual void Set (GameObject go)
    {
        Element = go;
    }
} 

public class GGameObjectPool <T> where T : GGameObjectContainer<T>, new()
{
    protected readonly Queue<T> pool;
    private int parity = 0;

    private Object prefab;

    protected GameObject parent;

    public GGameObjectPool(Object prefab, int preAllocateCount)
    {
        if (parent == null)
        {
            parent = new GameObject("YGameObjectPool " + typeof(T));
            GameObject.DontDestroyOnLoad(parent);
        }

        this.prefab = prefab;

        pool = new Queue<T>(preAllocateCount);
        for (int i = 0; i < preAllocateCount; i++)
        {
            // Preallocated copies are deactivated and parented to the holder. An Instantiate
            // result that is not a GameObject is skipped, so the queue can hold fewer than
            // preAllocateCount.
            GameObject go = Object.Instantiate(this.prefab) as GameObject;
            if (go != null)
            {
                go.SetActive(false);
                go.transform.SetParent(parent.transform);

                T element = new T();
                element.Set(go);
                pool.Enqueue(element);
            }
        }
    }

    /// <summary>
    /// Chequea que todos los elementos hayan sido devueltos al pool
    /// </summary>
    public bool AllRecycled { get { return parity == 0; } }

    public T Get()
    {
        parity += 1;

        if (pool.Count > 0)
        {
            T element = pool.Dequeue();
            element.Element.SetActive(true);

            return element;
        }
        else
        {
            // A freshly instantiated object keeps the prefab's active state and is not activated
            // here.
            GameObject go = Object.Instantiate(prefab) as GameObject;
            if (go != null)
            {
                go.transform.SetParent(parent.transform);

                T element = new T();
                element.Set(go);

                return element;
            }
        }
        return null;
    }

    public void Recycle(T item)
    {
        parity -= 1;
        item.Element.transform.SetParent(parent.transform);
        item.Element.SetActive(false);
        pool.Enqueue(item);
    }
}
