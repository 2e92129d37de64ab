/*
 * Ties a figure to an EnemyCar. The car's init event shows the figure and enables its collider.
 * The death event hides it, disables the collider and plays the death sound. Each dynamic PUpdate
 * turns the graphics to face the player's car. Trigger contact with a car or undestructable layer
 * deals 1000 damage to the owning car.
 */
using UnityEngine;

public class Man : MonoBehaviour, IPUpdate
{
    public EnemyCar Car;
    public GameObject Graphics;
    public AudioSource Death;
    public Collider PhysicCollider;

    protected void OnEnable()
    {
        Car.OnInit += CarOnOnInit;
        Car.OnDeath += CarOnOnDeath;
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
        Car.OnInit -= CarOnOnInit;
        Car.OnDeath -= CarOnOnDeath;
        Death.Stop();
    }

    private void CarOnOnInit()
    {
        Graphics.SetActive(true);
        PhysicCollider.enabled = true;
    }

    private void CarOnOnDeath()
    {
        Graphics.SetActive(false);
        PhysicCollider.enabled = false;
        Death.Play();
    }

    protected void OnTriggerEnter(Collider collider)
    {
        var mask = GameLayers.EnemyCarsLayer.Mask | GameLayers.CarsLayer.Mask | GameLayers.UndestructableLayer.Mask;
        if (((1 << collider.gameObject.layer) & mask) != 0)
        {
            Car.AddDamage(1000,false);
        }
    }

    public void PUpdate()
    {
        var diff = CarScript.Instance.transform.position;
        diff -= transform.position;
        // Flattening the offset limits the turn to the vertical axis, so the graphics never tilt
        // toward a car above or below.
        diff.y = 0;
        Graphics.transform.rotation = Quaternion.LookRotation(diff, Vector3.up);
    }
}
