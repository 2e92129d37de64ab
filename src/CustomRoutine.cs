using System.Collections.Generic;

/// <summary>
/// A routine stepped by hand instead of by a coroutine: Start takes an instance from the type's
/// pool, initializes it and adds it to the running list; UpdateRoutines calls UpdateRoutine on
/// every running instance once; Stop takes an instance off the list and returns it to the pool.
/// Starting or stopping routines from inside UpdateRoutine is safe: a stopped routine gets no
/// further call and a started one is called in the same pass.
/// </summary>
public abstract class CustomRoutine<T> where T : CustomRoutine<T>, new()
{
    private static readonly GPool<T> pool = new GPool<T>(0);
    private static readonly List<T> running = new List<T>();
    private static int cursor = -1;

    public static T Start()
    {
        T routine = pool.Get();
        routine.Initialize();
        running.Add(routine);
        return routine;
    }

    public static void Stop(T routine)
    {
        int index = running.IndexOf(routine);
        if (index < 0)
            return;
        running.RemoveAt(index);
        if (index <= cursor)
            cursor--;
        pool.Recycle(routine);
    }

    public static void UpdateRoutines()
    {
        for (cursor = 0; cursor < running.Count; cursor++)
        {
            running[cursor].UpdateRoutine();
        }
        cursor = -1;
    }

    public virtual void Initialize()
    {
    }

    public abstract void UpdateRoutine();
}
