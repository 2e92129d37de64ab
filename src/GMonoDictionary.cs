/*
 * Keeps static registries of the enabled components of a subclass, both as a GameObject lookup and
 * as a list, updated from OnEnable and OnDisable. Each closed type T gets its own pair of
 * collections.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GMonoDictionary<T> : MonoBehaviour where T : GMonoDictionary<T>
{
    /// <summary>
    /// Returns null when the GameObject has no enabled T.
    /// </summary>
    public static T TryGetElement(GameObject go)
    {
        T result;
        activeBindings.TryGetValue(go, out result);
        return result;
    }

    public static T GetNearest(Vector3 position)
    {
        float shorter = Mathf.Infinity;
        T result = null;

        for (int i = 0; i < ActiveBindings.Count; i++)
        {
            T element = ActiveBindings[i];
            float distance;

            // Squared distance skips the square root and keeps the same ordering. With no enabled
            // elements the result is null.
            distance = (element.transform.position - position).sqrMagnitude;

            if(distance < shorter)
            {
                shorter = distance;
                result = element;
            }
        }

        return result;
    }

    private static Dictionary<GameObject, T> activeBindings = new Dictionary<GameObject, T>();
    public static List<T> ActiveBindings = new List<T>();
    private T binding;

	protected virtual void Awake()
	{
        binding = this as T;
	}

	protected virtual void OnEnable()
	{
        // Dictionary.Add throws if this GameObject already has an enabled T registered.
        activeBindings.Add(gameObject, binding);
        ActiveBindings.Add(binding);
	}

    protected virtual void OnDisable()
    {
        activeBindings.Remove(gameObject);
        ActiveBindings.Remove(binding);
    }
}
