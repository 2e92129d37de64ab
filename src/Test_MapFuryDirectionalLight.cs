/*
 * Turns off this object's Light at start when normalizeLighting is checked.
 */
using UnityEngine;

public class Test_MapFuryDirectionalLight : Singleton<Test_MapFuryDirectionalLight> {
    public bool normalizeLighting = false;

    void Start() {
        if (normalizeLighting) {
            GetComponent<Light>().enabled = false;
        }
    }
}
