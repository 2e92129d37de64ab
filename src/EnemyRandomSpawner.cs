/*
 * Rolls a chance at fixed intervals to queue spawn requests for its listed enemies through
 * EnemyManager.SpawnEnemy. While the game is During, the timer builds up, and every
 * SpawnAttemptTime seconds one roll is made against percentage. The chance starts at
 * SpawnPercentage and grows by SpawnPercentageIncreasePerAttempt after every attempt, up to 100.
 * With SpawnOnce set, attempts stop after the first success until WillResetEnemies restores the
 * flag and the starting chance.
 */
using System;
using System.Collections.Generic;
using PreviewLabs;
using UnityEngine;

public class EnemyRandomSpawner : MonoBehaviour, IPUpdate {
    public bool SpawnOnce;
    public float SpawnAttemptTime = 10;
    [Range(0,100)]
    public float SpawnPercentage = 20;
    [Range(0, 100)]
    public float SpawnPercentageIncreasePerAttempt;

    public List<EnemySpawn> Enemies = new List<EnemySpawn>();

    [Serializable]
    public class EnemySpawn
    {
        public EnemyManager.Enemy EnemyToSpawn;
    }

    private bool spawned;
    protected float timer;
    protected float percentage;

    protected void Awake() {
        EnemyManager.WillResetEnemies += OnWillResetEnemies;
        spawned = false;
        percentage = SpawnPercentage;
    }

    protected void OnDestroy() {
        EnemyManager.WillResetEnemies -= OnWillResetEnemies;
    }

    protected void OnWillResetEnemies() {
        spawned = false;
        percentage = SpawnPercentage;
    }

    protected void OnEnable() {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable() {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    public void PUpdate() {
        if (GameManager.gameStatus == GameManager.GameStatus.During)
        {
            if (!SpawnOnce || !spawned) {
                timer += Time.deltaTime;
                if (timer >= SpawnAttemptTime) {
                    // Subtracting instead of zeroing keeps the leftover time, so a long frame does
                    // not delay the next attempt.
                    timer -= SpawnAttemptTime;

                    //Random no inclusive
                    var value = UnityEngine.Random.Range (0.0f, 100.0f);
                    // With 20 percent and an increase of 10, the chance is 20, then 30, then 40,
                    // and so on. In Arena nothing spawns, but the chance still rises.
                    if (value < percentage && GameManager.LoadedGameScene != GameManager.GameScene.Arena) {
                        spawned = true;
                        for (int i = 0; i < Enemies.Count; i++) {
                            if (ConsumableManager.Instance.isConsumableActive) {
                                if (ConsumableManager.Instance.canSpawn(Enemies[i].EnemyToSpawn, ConsumableManager.Instance.enemyIdToCheck)) {
                                    EnemyManager.Instance.SpawnEnemy(Enemies[i].EnemyToSpawn);
                                }
                            }
                            else {
                                //Activa el enemigo
                                EnemyManager.Instance.SpawnEnemy(Enemies[i].EnemyToSpawn);
                            }
                        }
                    }
                    // The chance rises after a success too, so a spawner without SpawnOnce keeps
                    // its raised chance.
                    percentage = Mathf.Clamp (SpawnPercentageIncreasePerAttempt + percentage, 0, 100);
                }
            }
        }
    }
}
