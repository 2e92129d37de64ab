/*
 * Destroys one Collider on each listed GameObject that has any, then clears the list, so a later
 * call does nothing until the list is refilled.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoveColliderArray : MonoBehaviour
{
    public List<GameObject> lista= new List<GameObject>();

    public void RemoveCollider()
    {
        foreach (var item in lista)
        {
            if (item.GetComponent<Collider>())
            {
                DestroyImmediate(item.GetComponent<Collider>());
            }
             
            
        }
        lista.Clear();
    }
}
