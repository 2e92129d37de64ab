/*
 * Ends the run as busted when the player is slow and pinned near an enemy. OnTriggerStay sets
 * activeEnemyCarNearby whenever a live enemy of a bustable type touches the trigger. PFixedUpdate,
 * registered with DefaultPUpdate while the component is enabled, reads that flag and then clears
 * it. Time spent slower than BustedMinVelocity with the flag set accumulates in bustedTimer. Once
 * it passes GameParams.timeToBusted, GameManager.TriggerBusted is called.
 */
using UnityEngine;

public class BustedSensor : MonoBehaviour, IPFixedUpdate
{
    [AssignAutomatically(AssignAutomatically.SearchIn.This, AssignAutomatically.SearchIn.Parent, AssignAutomatically.SearchIn.Nothing, null)]
    public Rigidbody Rigidbody;

    protected readonly EnemyManager.Enemy[] canBustEnemies = { EnemyManager.Enemy.BossFoot, EnemyManager.Enemy.DeathBuggy, EnemyManager.Enemy.DeathBuggyAlt, EnemyManager.Enemy.FireWall,
    EnemyManager.Enemy.Gargantua, EnemyManager.Enemy.Leviathan, EnemyManager.Enemy.PeaceBringer, EnemyManager.Enemy.SoundBarrier, EnemyManager.Enemy.Motorbike};

    public float BustedMinVelocity = 5f;
    float bustedTimer = 0f;
    bool activeEnemyCarNearby;

    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPFixedUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPFixedUpdate(this);
    }

    public void PFixedUpdate()
    {
        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            // Comparing squared values avoids a square root; with the default of 5, the check is
            // sqrMagnitude < 25.
            if (activeEnemyCarNearby && Rigidbody.velocity.sqrMagnitude < BustedMinVelocity * BustedMinVelocity)
            {
                bustedTimer += Time.fixedDeltaTime;

                if (bustedTimer > GameParams.timeToBusted)
                {
                    GameManager.TriggerBusted();
                }
            }
            else if (bustedTimer > 0)
            {
                bustedTimer = 0;
            }

            // Clearing the flag each step means an enemy must keep reporting contact for the timer
            // to keep growing.
            activeEnemyCarNearby = false;
        }
    }

    /// <summary>
    /// Lets outside code preset or reset the accumulated busted time.
    /// </summary>
    public void SetTimer(float timer)
    {
        bustedTimer = timer;
    }

    protected void OnTriggerStay(Collider other)
    {
        EnemyCar car;

        if (EnemyCar.GetCar(other.gameObject, out car) && !car.IsDead)
        {
            for (int i = 0; i < canBustEnemies.Length; i++)
            {
                if (car.carId == canBustEnemies[i])
                {
                    activeEnemyCarNearby = true;
                    break;
                }
            }
        }
    }
}
