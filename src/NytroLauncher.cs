/*
 * Derives an enemy car's nitro speed and torque from the NytroLauncher on the game manager's
 * active gear.
 */
using UnityEngine;

public class NytroLauncher : Singleton<NytroLauncher>
{
    public float nitroTime;
    public float speedFactor;
    public float torqueMultiplier;
    public void SetUp(EnemyCar car)
    {
        // If the active gear has no NytroLauncher, the car's nitro values stay as they were.
        if (GameManager.Instance.activeGear.GetComponent<NytroLauncher>() != null)
        {
            NytroLauncher Nytro=GameManager.Instance.activeGear.GetComponent<NytroLauncher>();
            // Top speed 200 with speedFactor 4 gives 200 + 50 = 250.
            car.nitroSpeed =car.CarController.m_Topspeed +car.CarController.m_Topspeed / Nytro.speedFactor;
            car.nitroTorque = car.CarController.m_FullTorqueOverAllWheels * Nytro.torqueMultiplier;
        }
      
    }
}
