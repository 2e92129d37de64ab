using System.Collections.Generic;
using UnityEngine;

public class RemoveColliderArray : MonoBehaviour
{
    public List<GameObject> lista= new List<GameObject>();

    /// <summary>
    /// Removes only the first Collider found on each listed object, then empties the list.
    /// </summary>
    public void RemoveCollider()
    {
        foreach (var col in lista)
        {
            if (col.GetComponent<Collider>())
            {
                DestroyImmediate(col.GetComponent<Collider>());
            }
             
            
        }
        lista.Clear();
    }
}
