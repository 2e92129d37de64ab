/*
 * Places its listed enemies at their Target transforms when any collider enters its trigger during
 * play. It calls EnemyManager.InstantiateEnemy directly instead of queuing a request. Spawners
 * without SpawnOnce fire once each. Those with SpawnOnce share one static flag, so the first to
 * fire blocks all the others. WillResetEnemies clears both flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyTriggerSpawner : MonoBehaviour {
    public bool SpawnOnce;

    public List<EnemySpawn> Enemies = new List<EnemySpawn>();
    [Serializable]
    public class EnemySpawn
    {
        public EnemyManager.Enemy EnemyToSpawn;
        public Transform Target;
    }

    private bool spawned;
    /// <summary>
    /// Static, so it is shared by every instance of this component.
    /// </summary>
    private static bool sharedSpawned;

    protected void Awake() {
        EnemyManager.WillResetEnemies += OnWillResetEnemies;
    }

    protected void OnDestroy() {
        EnemyManager.WillResetEnemies -= OnWillResetEnemies;
    }

    protected void OnWillResetEnemies() {
        spawned = false;
        sharedSpawned = false;
    }

    protected void OnTriggerEnter(Collider collider)
    {
        bool canSpawn = SpawnOnce ? !sharedSpawned : !spawned;
        if (canSpawn && GameManager.gameStatus == GameManager.GameStatus.During) {
            spawned = true;
            if (SpawnOnce) sharedSpawned = true;
            for (int i = 0; i < Enemies.Count; i++) {
                // While a consumable is active, each enemy that canSpawn refuses is skipped and
                // logged. The other enemies in the list still spawn.
                if (ConsumableManager.Instance.isConsumableActive) {
                    if (ConsumableManager.Instance.canSpawn(Enemies[i].EnemyToSpawn, ConsumableManager.Instance.enemyIdToCheck)) {
                        EnemyManager.Instance.InstantiateEnemy(Enemies[i].EnemyToSpawn, Enemies[i].Target.position, Enemies[i].Target.rotation);
                    }
                    else {
                        Debug.Log("non spawno " + Enemies[i].EnemyToSpawn.ToString());
                    }
                }
                else {
                    //Activa el enemigo
                    EnemyManager.Instance.InstantiateEnemy(Enemies[i].EnemyToSpawn, Enemies[i].Target.position,
                        Enemies[i].Target.rotation);
                }
            }
        }
    }
}
