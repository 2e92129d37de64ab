/*
 * On Awake, finds every object tagged Undestructable_psx and turns off isKinematic on its
 * Rigidbody so physics moves it. A flag limits the scan to once per component.
 */
using UnityEngine;

public class PhysicsManager : MonoBehaviour
{
    GameObject[] physicsObj;
    bool hasRemovedPhysics;

    void Awake()
    {
        RemovePhysics();
    }

    void RemovePhysics()
    {
        if (!hasRemovedPhysics)
        {
            // Objects without a Rigidbody are skipped.
            physicsObj = GameObject.FindGameObjectsWithTag("Undestructable_psx");
            for (int i = 0; i < physicsObj.Length; i++)
            {
                if (physicsObj[i].GetComponent<Rigidbody>())
                {
                    physicsObj[i].GetComponent<Rigidbody>().isKinematic = false;
                }
            }
            hasRemovedPhysics = true;
        }
    }
}
