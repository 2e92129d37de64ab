/*
 * Spins the object about its local up axis at 25 degrees per second of scaled time.
 */
using UnityEngine;

public class RotationTest : MonoBehaviour {
    void Update()
    {
        transform.Rotate(Vector3.up * Time.deltaTime * 25.0f);
    }
}
