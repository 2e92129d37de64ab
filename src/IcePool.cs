/*
 * Turns contact with this object into ice-pool enter and exit calls on cars. An entering contact
 * that passes the interaction mask runs the base bookkeeping and then InteractWithCar, and an
 * exiting contact that passes the same mask calls EndInteractWithCar. Both helpers choose the car
 * type by layer and call EnterIcePool or ExitIcePool only when GetCar finds a car.
 */
using UnityEngine;

public class IcePool : InteractiveObject
{
    protected override void Interact(GameObject go)
    {
        base.Interact(go);

        InteractWithCar(go);
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
        if (EvaluateGo(collision.collider.gameObject))
            EndInteractWithCar(collision.collider.gameObject);
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        if (EvaluateGo(collider.gameObject))
            EndInteractWithCar(collider.gameObject);
    }

    protected void InteractWithCar(GameObject go)
    {
        // Only the player car and enemy car layers lead to a call; other layers that pass the mask
        // are ignored here.
        if (go.layer == GameLayers.CarsLayer.Value)
        {
            CarScript car;
            if (CarScript.GetCar(go, out car))
                car.EnterIcePool(this);
        }
        else if (go.layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar car;
            if (EnemyCar.GetCar(go, out car))
                car.EnterIcePool(this);
        }
    }

    protected void EndInteractWithCar(GameObject go)
    {
        if (go.layer == GameLayers.CarsLayer.Value)
        {
            CarScript car;
            if (CarScript.GetCar(go, out car))
                car.ExitIcePool(this);
        }
        else if (go.layer == GameLayers.EnemyCarsLayer.Value)
        {
            EnemyCar car;
            if (EnemyCar.GetCar(go, out car))
                car.ExitIcePool(this);
        }
    }
}
