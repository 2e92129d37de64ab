/*
 * Remembers its starting pose and lets physics move the body once something interacts with it.
 * Restore puts it back at that pose and makes it kinematic again, except in the Arena scene, where
 * it stays dynamic.
 */
using UnityEngine;

public class PhysicalObject : InteractiveObject
{
    public Rigidbody Rigidbody;
    private Vector3         startPosition;
    private Quaternion      startRotation;

    protected void Start()
    {
        startPosition = transform.position;
        startRotation = transform.rotation;
    }

    protected override void Interact(GameObject go)
    {
        base.Interact(go);
        Rigidbody.isKinematic = false;
    }

    public override void Restore()
    {
        base.Restore();
        transform.position = startPosition;
        transform.rotation = startRotation;
        if(GameManager.LoadedGameScene != GameManager.GameScene.Arena)
            Rigidbody.isKinematic = true;

    }
}
