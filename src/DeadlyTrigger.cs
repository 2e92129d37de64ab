/*
 * A kill zone that acts only while TriggerEnabled is set and the game is in progress. A player car
 * staying inside gets 10000 added to carDamage on every trigger-stay callback. A live enemy car
 * gets 10000 damage, and EnemyCarDestroyed is raised with its id.
 */
using UnityEngine;

public class DeadlyTrigger : MonoBehaviour
{
    public bool TriggerEnabled;
    public event EnemyCarDestroyedHandler EnemyCarDestroyed;

    public delegate void EnemyCarDestroyedHandler(EnemyManager.Enemy car);

    protected void OnTriggerStay(Collider collider)
    {
        if (TriggerEnabled && GameManager.gameStatus == GameManager.GameStatus.During)
        {
            if (collider.gameObject.layer == GameLayers.CarsLayer.Value)
            {
                GameManager.Instance.carDamage += 10000f;
            }
            else if (collider.gameObject.layer == GameLayers.EnemyCarsLayer.Value)
            {
                EnemyCar car;

                // The IsDead check skips enemy cars that are already dead.
                if (EnemyCar.GetCar(collider.gameObject, out car) && !car.IsDead)
                {
                    car.AddDamage(10000f, true);

                    if (EnemyCarDestroyed != null)
                        EnemyCarDestroyed(car.carId);
                }
            }
        }
    }
}
