/*
 * Starts full-screen playback of the movie file at Path through Handheld when the component
 * starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Test : MonoBehaviour {
    public string Path = "logoFRS_1024.mp4";

    void Start() {
        StartCoroutine(Movie());
    }

    IEnumerator Movie() {
        Handheld.PlayFullScreenMovie(Path);
        yield return new WaitForEndOfFrame();
    }
}
