using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the scene objects destroyed during a run (Explosive hands them in before disabling
/// itself) and puts them back on a level reload. The pose given the first time an object is
/// handed in is its original one and is kept for later runs, so an object that was moved and
/// destroyed again still goes back to where it first stood.
/// </summary>
public class DestructibleManager : Singleton<DestructibleManager>
{
    class Pose
    {
        public Vector3 position;
        public Quaternion rotation;
        public bool physical;
    }

    Dictionary<GameObject, Pose> originalPoses = new Dictionary<GameObject, Pose>();
    List<GameObject> destructedObjs = new List<GameObject>();

    protected void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// physical marks objects moved by their Rigidbody; they are also stopped when put back.
    /// </summary>
    public void AddDestructedObj(GameObject obj, Vector3 position, Quaternion rotation, bool physical)
    {
        if (!originalPoses.ContainsKey(obj))
        {
            originalPoses.Add(obj, new Pose { position = position, rotation = rotation, physical = physical });
        }

        if (!destructedObjs.Contains(obj))
        {
            destructedObjs.Add(obj);
        }
    }

    /// <summary>
    /// Every object handed in since the last reset goes back to its original pose, active again.
    /// Objects of an unloaded level are gone and are dropped.
    /// </summary>
    public void ResetDestructiblesPos()
    {
        foreach (var obj in destructedObjs)
        {
            if (obj == null) continue;

            var pose = originalPoses[obj];
            obj.transform.position = pose.position;
            obj.transform.rotation = pose.rotation;

            if (pose.physical)
            {
                var body = obj.GetComponent<Rigidbody>();
                if (body != null)
                {
                    body.velocity = Vector3.zero;
                    body.angularVelocity = Vector3.zero;
                }
            }

            obj.SetActive(true);
        }

        destructedObjs.Clear();

        var gone = new List<GameObject>();
        foreach (var obj in originalPoses.Keys)
        {
            if (obj == null) gone.Add(obj);
        }
        foreach (var obj in gone)
        {
            originalPoses.Remove(obj);
        }
    }
}
