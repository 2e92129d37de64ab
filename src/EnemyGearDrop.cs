/*
 * Makes a trigger object that damages cars entering it. Enemy cars take damage through AddDamage,
 * and the player's car adds damage to the game manager's carDamage and gets OnHit. Either hit then
 * runs TriggerCollision, which shows smoke or an explosion. A coroutine started in Start destroys
 * the object after persistence seconds unless an explosion has already removed it.
 */
using System.Collections;
using UnityEngine;

public class EnemyGearDrop : MonoBehaviour
{
    public bool damageOnly, showSmoke;
    public int damage;
    public float persistence;
    public bool randomMovement, explosion;

    protected void Start()
    {
        StartCoroutine(DestroyAfter());
    }

    protected void OnTriggerEnter(Collider collider)
    {
        GameObject obj = collider.gameObject;
        int layer = obj.layer;

        if (layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar car;
            // An enemy car is damaged only when GetCar finds it, it is not the FireWall enemy, and
            // its FriendlyFire is set.
            if (EnemyCar.GetCar(obj, out car) && car.carId != EnemyManager.Enemy.FireWall && car.FriendlyFire)
            {
                car.AddDamage(damage, true);
                TriggerCollision(car.Rigidbody);
            }
        }
        else if (layer == GameLayers.CarsLayer.Value)
        {
            CarScript car;
            if (CarScript.GetCar(obj, out car))
            {
                Singleton<GameManager>.Instance.carDamage += damage;
                car.OnHit();
                TriggerCollision(car.Rigidbody);
            }
        }
    }

    private void TriggerCollision(Rigidbody rb)
    {
        if (showSmoke)
        {
            Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageWhiteSmoke, rb.transform.position, rb.gameObject, true);
        }

        if (explosion)
        {
            Singleton<ParticleManager>.Instance.NewParticle(ParticleManager.Type.DamageExplosionAlt, this.transform.position, null, true);
            // Pushes the struck body with an impulse of 15000 from this object's centre within
            // radius 10. The object then destroys itself, so one explosion hits only one car.
            rb.AddExplosionForce(15000f, this.transform.position, 10f, 0f, ForceMode.Impulse);
            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Explosion, 0.75f, this.transform.position, false, true);
            Destroy(this.gameObject);
        }
    }

    private IEnumerator DestroyAfter()
    {
        yield return new WaitForSeconds(persistence);
        Destroy(this.gameObject);
    }
}
