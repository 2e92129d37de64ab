/*
 * Reuses instances of a type with a parameterless constructor. Get dequeues an instance or creates
 * one when the queue is empty, and Recycle enqueues it. A counter rises on Get and falls on
 * Recycle, so AllRecycled is true when the two balance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GPool <T> where T : new()
{
    protected readonly Queue<T> pool;

    private int parity = 0;
	public GPool(int preAllocateCount)
	{
        pool = new Queue<T>(preAllocateCount);
        for (int i = 0; i < preAllocateCount; i++)
        {
            pool.Enqueue(new T());
        }
	}

    /// <summary>
    /// Chequea que todos los elementos hayan sido devueltos al pool
    /// </summary>
    public bool AllRecycled { get { return parity == 0; } }

    public T Get()
    {
        parity += 1;
        if(pool.Count > 0)
            return pool.Dequeue();
        else
            return new T();
    }

    public void Recycle(T item)
    {
        parity -= 1;
        pool.Enqueue(item);
    }
}
