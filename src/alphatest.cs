/*
 * Pressing V sets this renderer's material colour to white at 0.2 alpha.
 */
using UnityEngine;
public class alphatest : MonoBehaviour
    {

    
    void Start()
    {

    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.V))
        {
            GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0.2f);
        }
    }
}
