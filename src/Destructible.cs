/*
 * When interacted with, plays the fence-damage particle and explosion sound at its position,
 * raises ObjectDestroyed, and deactivates itself; Restore brings it back.
 */
using System;
using UnityEngine;

public class Destructible : InteractiveObject
{

    public static event System.Action ObjectDestroyed;

    protected override void Interact(GameObject go)
    {
        base.Interact(go);
        DestroyObject();
    }

    protected void DestroyObject()
    {
        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageFence, transform.position, null, true);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.FenceExplosion, 0.3f, transform.position, false, true);

        if (ObjectDestroyed != null) ObjectDestroyed();

        gameObject.SetActive(false);
    }

    public override void Restore()
    {
        base.Restore();
        gameObject.SetActive(true);
    }
}
