/*
 * Publishes the active spawn transforms as a static instance and asks the GameManager to spawn the
 * car when enabled. GetRandomSpawnPosition picks one point uniformly and also turns the player's
 * car to that point's local rotation.
 */
using System;
using Ralrivel.Maintenance;
using UnityEngine;

public class SpawnPoints : MonoBehaviour
{
    public Transform[] Transforms;

    public static SpawnPoints Instance;

    protected void OnEnable()
    {
        Instance = this;
        GameManager.Instance.SpawnCarInRandomPosition();
    }

    protected void OnDisable()
    {
        if(Instance == this)
            Instance = null;
    }

    public static Vector3 GetRandomSpawnPosition()
    {
        var points = Instance;
        if (points != null && points.Transforms != null)
        {
            var point = points.Transforms[UnityEngine.Random.Range(0,points.Transforms.Length)];
            CarScript.Instance.transform.eulerAngles = point.localEulerAngles;
            return point.position;
        }
        // With no enabled instance or no array, it returns the origin and leaves the car's
        // rotation unchanged.
        return Vector3.zero;
    }
}
