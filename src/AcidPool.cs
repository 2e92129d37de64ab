/*
 * Tells cars when they enter and leave this pool, passing the pool itself to the car. Entry
 * arrives through the inherited Interact, which runs the base behaviour first and then
 * InteractWithCar. Leaving is caught by both collision exit and trigger exit, so either collider
 * setup works. Each path picks the player car or an enemy car by the object's layer, and does
 * nothing if no car script is found.
 */
using UnityEngine;

public class AcidPool : InteractiveObject
{
    public bool fire;


    protected override void Interact(GameObject go)
    {
        base.Interact(go);
        InteractWithCar(go);
    }

    /// <summary>
    /// Exit is reported only for objects that EvaluateGo accepts; both collider kinds use the same
    /// check.
    /// </summary>
    protected virtual void OnCollisionExit(Collision collision)
    {
        if (EvaluateGo(collision.collider.gameObject))
        {
            EndInteractWithCar(collision.collider.gameObject);
        }
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        if (EvaluateGo(collider.gameObject))
        {
            EndInteractWithCar(collider.gameObject);
        }
    }

    protected void InteractWithCar(GameObject go)
    {
        if (go.layer == GameLayers.CarsLayer.Value)
        {
            CarScript car;
            if (CarScript.GetCar(go, out car))
            {
                car.EnterInAcidPool(this);
            }
        }
        else if (go.layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar car;
            if (EnemyCar.GetCar(go, out car))
            {
                car.EnterInAcidPool(this);
            }
        }
    }

    protected void EndInteractWithCar(GameObject go)
    {
        if (go.layer == GameLayers.CarsLayer.Value)
        {
            CarScript car;
            if (CarScript.GetCar(go, out car))
            {
                car.ExitAcidPool(this);
            }
        }
        else if (go.layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar car;
            if (EnemyCar.GetCar(go, out car))
            {
                car.ExitAcidPool(this);
            }
        }
    }
}
