/*
 * When interacted with, plays the explosion particle and sound, raises ExplosiveExploded, and
 * registers itself with DestructibleManager at its current position and rotation. It then tells
 * the interacting car that it set off this explosive, and deactivates itself. Restore reactivates
 * it.
 */
using UnityEngine;

public class Explosive : InteractiveObject
{
    protected override void Interact(GameObject go)
    {
        base.Interact(go);
        DestroyObject(go);
    }

    public static event System.Action ExplosiveExploded;

    protected void DestroyObject(GameObject go)
    {
        Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosionAlt, transform.position, null, true);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, transform.position, false, true);

        if (ExplosiveExploded != null) ExplosiveExploded();

        Singleton<DestructibleManager>.Instance.AddDestructedObj(gameObject, transform.position, transform.rotation, false);

        // The layer decides the receiver: a player car gets this explosive's Transform, and an
        // enemy car gets the Explosive component itself.
        if (go.layer == GameLayers.CarsLayer.Value)
        {
            CarScript car;

            if (CarScript.GetCar(go, out car))
            {
                car.ExplosiveTriggered(transform);
            }
        }
        else if (go.layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar car;
            if (EnemyCar.GetCar(go, out car))
            {
                car.ExplosiveTriggered(this);
            }
        }

        gameObject.SetActive(false);
    }

    public override void Restore()
    {
        base.Restore();
        gameObject.SetActive(true);
    }
}
