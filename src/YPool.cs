/*
 * Three pools reuse instances instead of allocating new ones. The constructor fills a queue up
 * front, Get dequeues or creates a new instance when the queue is empty, and Recycle puts an item
 * back. One pool counts outstanding items, one lists them so all can be taken back at once, and
 * one wraps prefab clones kept inactive under a shared holder while idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YPool<T> where T : new() {
    protected readonly Queue<T> pool;

    int parity;  // parity is used to check number balance of Get() and Recycle()

    public YPool(int preAllocateCount) {
        pool = new Queue<T>(preAllocateCount); 
        
   		// pre allocate
		for (int i = 0; i < preAllocateCount; ++i) {
			pool.Enqueue(new T());
		} 
    }
    public bool AllRecycled {
    	get {
    		return parity == 0;
    	}
    }

    public T Get() {
    	// Parity is Get calls minus Recycle calls; three Gets and two Recycles leave 1, so
    	// AllRecycled is false.
    	parity++;

        if (pool.Count > 0) {
            return pool.Dequeue();
        }

        return new T();
    }

    public void Recycle(T item) {
    	parity--;
        pool.Enqueue(item);
    }
}
public class YAutoRecyclePool<T> where T : new() {

	/// <summary>
	/// Holds every item currently handed out, in the order Get returned them.
	/// </summary>
	private List<T> recycler = new List<T>();

    protected readonly Queue<T> pool;
    
    public YAutoRecyclePool(int preAllocateCount) {
        pool = new Queue<T>(preAllocateCount); 
        
   		// pre allocate
		for (int i = 0; i < preAllocateCount; ++i) {
			pool.Enqueue(new T());
		} 
    }
 	public bool AllRecycled {
    	get {
            //recycler already record all Get() and Recycle()
    		return (recycler.Count == 0);
    	}
    }
    
    public T Get() {
       T item;

        if (pool.Count > 0) {
            item = pool.Dequeue();
        } else {
            item = new T();
        }

        recycler.Add(item);
        return item;
    }

    public void Recycle(T item) {
        // Remove drops only the first match; an item that is not out (never handed out, or already
        // taken back by RecycleAll) is not queued again.
        if (recycler.Remove(item))
            pool.Enqueue(item);
    }

    /// <summary>
    /// Queues every outstanding item, then clears the list so a later Recycle of those items finds
    /// no match and does not queue them twice.
    /// </summary>
    public void RecycleAll() {
	    for (int i = 0; i < recycler.Count; i++) {
			pool.Enqueue(recycler[i]);
		}
		recycler.Clear();
    }
}
/// <summary>
/// The self-referencing constraint lets the pool create T with new() and call Set on it.
/// </summary>
public class YGameObjectContainer<T> where T : YGameObjectContainer<T>, new() {
    public GameObject Element; 
    public virtual void Set(GameObject go) {
      Element = go;
    }
}
public class YGameObjectPool<T> where T : YGameObjectContainer<T>, new() {
    protected readonly Queue<T> pool;

    int parity;
    Object prefab;

    protected GameObject parent;
    public YGameObjectPool(Object prefab, int preAllocateCount) {
        if (parent == null) {
            parent = new GameObject("YGameObjectPool " + typeof(T));
            // Keeps the holder, and the idle clones under it, alive across scene loads.
            Object.DontDestroyOnLoad(parent);
        }
        this.prefab = prefab;

        pool = new Queue<T>(preAllocateCount); 
        // pre allocate
    	for (int i = 0; i < preAllocateCount; ++i) {
            // The result of "as GameObject" is null when the prefab is not a GameObject; such
            // clones are skipped, so the queue can hold fewer than preAllocateCount.
            GameObject go = Object.Instantiate(this.prefab) as GameObject;
            if (go != null) {
                go.SetActive(false); 
                go.transform.SetParent(parent.transform);
                T element = new T();
                element.Set(go);
                pool.Enqueue(element); 
            } 
		}
        
    }

    public bool AllRecycled {
    	get {
    		return parity == 0;
        }
    }

    public T Get() {
    	++parity;

        if (pool.Count > 0) {
        	T pooled = pool.Dequeue();
            pooled.Element.SetActive(true);
        	return pooled;
        }

        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null) {
            go.transform.SetParent(parent.transform);
            T created = new T();
            created.Set(go);
            return created;
        }

        return null;
    }

    public void Recycle(T item) {
    	--parity;
        // Moves the element back under the holder, replacing any parent given while it was in use.
        item.Element.transform.SetParent(parent.transform);
        item.Element.SetActive(false);
        pool.Enqueue(item);
    }
}
