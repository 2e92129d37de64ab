using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls PUpdate on every registered IPUpdate each Update and PFixedUpdate on every registered
/// IPFixedUpdate each FixedUpdate, from one hidden runner object that the first registration
/// creates (kept across scene loads, made again if it has been destroyed).
/// Constant entries are the long-lived ones (managers, camera, screens, scene pieces); dynamic
/// entries are the objects that come and go often (enemies, drops, gifts). Both are registered in
/// OnEnable and removed in OnDisable; constants are called first, then dynamics, each in the order
/// of registration. Adding or removing while the calls run is safe: a removed entry gets no
/// further call, an added one is called in the same pass.
/// </summary>
public class DefaultPUpdate : MonoBehaviour
{
    private class Registry<T> where T : class
    {
        private readonly List<T> items = new List<T>();
        private int cursor = -1;

        public void Add(T item)
        {
            if (item != null && !items.Contains(item))
                items.Add(item);
        }

        public void Remove(T item)
        {
            int index = items.IndexOf(item);
            if (index < 0)
                return;
            items.RemoveAt(index);
            if (index <= cursor)
                cursor--;
        }

        public void Run(System.Action<T> call)
        {
            for (cursor = 0; cursor < items.Count; cursor++)
            {
                T item = items[cursor];
                // A component destroyed without going through OnDisable is dropped.
                if (item is Object unityObject && unityObject == null)
                {
                    items.RemoveAt(cursor);
                    cursor--;
                    continue;
                }
                call(item);
            }
            cursor = -1;
        }
    }

    private static readonly Registry<IPUpdate> constantUpdates = new Registry<IPUpdate>();
    private static readonly Registry<IPUpdate> dynamicUpdates = new Registry<IPUpdate>();
    private static readonly Registry<IPFixedUpdate> constantFixedUpdates = new Registry<IPFixedUpdate>();
    private static readonly Registry<IPFixedUpdate> dynamicFixedUpdates = new Registry<IPFixedUpdate>();
    private static readonly System.Action<IPUpdate> callPUpdate = u => u.PUpdate();
    private static readonly System.Action<IPFixedUpdate> callPFixedUpdate = u => u.PFixedUpdate();

    private static DefaultPUpdate runner;

    private static void EnsureRunner()
    {
        if (runner != null)
            return;
        GameObject go = new GameObject("DefaultPUpdate");
        DontDestroyOnLoad(go);
        runner = go.AddComponent<DefaultPUpdate>();
    }

    public static void AddConstantPUpdate(IPUpdate item)
    {
        EnsureRunner();
        constantUpdates.Add(item);
    }

    public static void RemoveConstantPUpdate(IPUpdate item)
    {
        constantUpdates.Remove(item);
    }

    public static void AddDynamicPUpdate(IPUpdate item)
    {
        EnsureRunner();
        dynamicUpdates.Add(item);
    }

    public static void RemoveDynamicPUpdate(IPUpdate item)
    {
        dynamicUpdates.Remove(item);
    }

    public static void AddConstantPFixedUpdate(IPFixedUpdate item)
    {
        EnsureRunner();
        constantFixedUpdates.Add(item);
    }

    public static void RemoveConstantPFixedUpdate(IPFixedUpdate item)
    {
        constantFixedUpdates.Remove(item);
    }

    public static void AddDynamicPFixedUpdate(IPFixedUpdate item)
    {
        EnsureRunner();
        dynamicFixedUpdates.Add(item);
    }

    public static void RemoveDynamicPFixedUpdate(IPFixedUpdate item)
    {
        dynamicFixedUpdates.Remove(item);
    }

    private void Update()
    {
        if (runner != this)
            return;
        constantUpdates.Run(callPUpdate);
        dynamicUpdates.Run(callPUpdate);
    }

    private void FixedUpdate()
    {
        if (runner != this)
            return;
        constantFixedUpdates.Run(callPFixedUpdate);
        dynamicFixedUpdates.Run(callPFixedUpdate);
    }
}
