/*
 * Sets a drum AudioSource's loudness from the distance to the closest enemy. A coroutine started
 * in Start samples that distance every 0.1 s, and PUpdate eases the volume toward the sample each
 * frame. The volume setter maps the 0–1 result into the range from minValue to maxValue.
 */
using UnityEngine;
using System.Collections;

public class TribalDrumsManager : Singleton<TribalDrumsManager>, IPUpdate {

    public AudioSource drums;

    public float minValue;
    public float maxValue;
    public float minDistance;
    public float maxDistance;

    private float _volume;

    public float volume {
        get { return _volume; }
        set { _volume = value; drums.volume = Mathf.Lerp(minValue, maxValue, _volume); }
    }

    protected void Awake() {
        _instance = this;
    }

    protected void OnEnable() {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable() {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    float rawVolume;

    IEnumerator CheckDistance() {
        while (true) {
            // With the ends of InverseLerp swapped, the result is 1 at minDistance or closer and 0
            // at maxDistance or farther. With 10 and 50, an enemy 30 away gives 0.5.
            rawVolume = Mathf.InverseLerp(maxDistance, minDistance, EnemyManager.Instance.GetClosestEnemyDistanceFromPlayer());
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void PUpdate() {
        volume = Mathf.Lerp(volume, rawVolume, Time.deltaTime);
    }

    public void Start() {
        StartCoroutine(CheckDistance());
        drums.time = 0;
        drums.Play();
    }

    public void Stop() {
        drums.Stop();
    }

}
