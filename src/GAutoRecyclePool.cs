using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Usar solo si sabes muy bien lo que haces. Si una escena hace Destroy() de objetos del pool y no los recicla los termina destruyendo.
/// </summary>
public class GAutoRecyclePool <T> where T : new()
{
    /// <summary>
    /// Like GPool, but keeps every handed-out item in a list so all of them can be taken back at
    /// once.
    /// </summary>
    protected readonly Queue<T> pool;

    List<T> recycler = new List<T>();
	public GAutoRecyclePool(int preAllocateCount)
	{
        pool = new Queue<T>(preAllocateCount);
        for (int i = 0; i < preAllocateCount; i++)
        {
            pool.Enqueue(new T());
        }
	}

    /// <summary>
    /// Sirve para chequear que nadie anda perdiendo elementos
    /// </summary>
    public bool AllRecycled { get { return recycler.Count == 0; } }

    public T Get()
    {
        T item;
        if (pool.Count > 0)
            item = pool.Dequeue();
        else
            item = new T();

        recycler.Add(item);
        return item;
    }

    public void Recycle(T item)
    {
        // List removal is a linear search, so recycling costs more as the number of outstanding
        // items grows. An item RecycleAll already took back is not queued again.
        if (recycler.Remove(item))
            pool.Enqueue(item);
    }

    /// <summary>
    /// Takes back every outstanding item, including ones the caller may still be using.
    /// </summary>
    public void RecycleAll()
    {
        for (int i = 0; i < recycler.Count; i++)
        {
            pool.Enqueue(recycler [i]);
        }
        recycler.Clear();
    }
}
