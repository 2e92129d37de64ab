/*
 * Runs enemy spawning for the arena scene. SceneSetup restores the player car's original top speed
 * and torque, resets the enemy count, lets ArenaSkullManager set carsInGame, and starts
 * OnLoadedScene to finish setup once the extra scene is loaded. During play, Update either tops up
 * enemies to carsInGame or spawns timed batches, unless waitingForSpawn is set. carsInGame is
 * shared with ArenaKillManager and ArenaSkullManager, which overwrite it. enemies is refreshed
 * from EnemyManager's active list by Spawn and read by CheckOverflow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Arena : Singleton<Arena>
{
    CarScript playerCar;
    EnemyCar[] _enemyCars;
    public BarrelTrap barrelTrapPrefab;

    [HideInInspector] public int kills;
    [HideInInspector] public int enemies;
    [HideInInspector] public int carsInGame;

    public float secondsWithoutEnemies;


    [Header("- Test Variables -")]
    [Space(10f)]
    public SpawnFactor enemiesSpawnFactor = SpawnFactor.ByKills;

    public enum SpawnFactor
    {
        ByKills,
        BySkulls,
        ByTime
    }

    public int spawnFrequency;
    public int carsAtSpawn;
    public bool waitingForSpawn = false;

    public bool canSpawn = false;

    public GameObject arenaData;
    public Text killText;
    public Text enemiesText;
    public Text carsInGameText;
    bool arenaDataActivation;

    public float timer = 1f;

    public void SceneSetup()
    {
        if (GameManager.LoadedGameScene != GameManager.GameScene.Arena) return;

        // Writing back the stored original speed and torque undoes any changes made to the
        // controller earlier.
        playerCar = GameManager.Instance.activeCar.GetComponent<CarScript>();
        playerCar.CarController.m_Topspeed = playerCar.originalSpeed;
        playerCar.CarController.m_FullTorqueOverAllWheels = playerCar.originalTorque;

        enemies = 0;

        ArenaSkullManager.Instance.SkullManager();

        StartCoroutine(OnLoadedScene());
    }

    /// <summary>
    /// Runs at the end of a frame. If the scene at index 1 is not loaded yet, it starts a fresh
    /// copy of itself, so the check repeats once per frame until that scene is ready.
    /// </summary>
    IEnumerator OnLoadedScene()
    {
        yield return new WaitForEndOfFrame();

        if (GameManager.LoadedGameScene == GameManager.GameScene.Arena)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(1).isLoaded)
            {
                TrapManager.Instance.GetAllTraps();

                // The car is only initialized here if nothing else has already done it.
                if (!GameManager.Instance.activeCar.GetComponent<CarScript>().initialized)
                {
                    Debug.Log("car was not initialized!");
                    CarScript.Instance.Init();
                }

                StopCoroutine(OnLoadedScene());
            }

            else
            {
                StartCoroutine(OnLoadedScene());
            }
        }
    }

    /// <summary>
    /// Update skips all spawning while waitingForSpawn is true, so this pauses spawning for the
    /// given number of seconds.
    /// </summary>
    public IEnumerator WaitSecondsForSpawn(float seconds)
    {
        waitingForSpawn = true;
        yield return new WaitForSeconds(seconds);

        waitingForSpawn = false;
    }

    public void KillManager()
    {
        killText.text = "kill: " + kills;

        // Only these exact kill counts change carsInGame; any other count keeps the last value.
        // For example, kills = 9 keeps the 10 that was set at 7.
        switch (kills)
        {
            case 0:
                carsInGame = 7;
                break;
            case 7:
                carsInGame = 10;
                break;
            case 14:
                carsInGame = 14;
                break;
            case 20:
                carsInGame = 18;
                break;
            case 29:
                carsInGame = 20;
                break;
        }

        carsInGameText.text = "cars in game: " + carsInGame;
    }

    void Update()
    {
        if (GameManager.LoadedGameScene != GameManager.GameScene.Arena) return;

        if(GameManager.gameStatus == GameManager.GameStatus.During)
        {
            if (!waitingForSpawn)
            {
                if (enemiesSpawnFactor == SpawnFactor.ByTime) SpawnByTime(); else Spawn();
            }
        }
    }

    public void Spawn()
    {
        if (GameManager.gameStatus == GameManager.GameStatus.During) {

            enemies = EnemyManager.Instance.activeEnemyCars.Count;

            enemiesText.text = "enemies: " + enemies;

            // Spawn fills the whole gap in one call. For example, with 4 active enemies and
            // carsInGame = 7, it spawns 3 DeathBuggies.
            canSpawn = enemies < carsInGame;

            if (canSpawn)
            {
                for (int i = 0; i < carsInGame - enemies; i++)
                {
                    EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.DeathBuggy);
                }
            }

        }

        else
        {
            canSpawn = false;
        }
    }

    /// <summary>
    /// The timer counts up to spawnFrequency, spawns one batch of carsAtSpawn, and is then pinned
    /// at spawnFrequency. After that, no further batch spawns until something lowers timer.
    /// </summary>
    void SpawnByTime()
    {
        if (timer < spawnFrequency)
        {
            timer += Time.deltaTime;

            if (timer >= spawnFrequency)
            {
                canSpawn = true;
                this.timer = spawnFrequency;

                for (int i = 0; i < carsAtSpawn; i++)
                {
                    EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.DeathBuggy);
                }
            }
        }
    }

    /// <summary>
    /// After one second, a dead car that is off screen is recycled. A dead car that is still
    /// visible is checked again a second later, and a live car is left alone.
    /// </summary>
    public IEnumerator CheckDeads(EnemyCar car)
    {
        yield return new WaitForSeconds(1f);

        if (car.IsDead && !car.Renderer.isVisible)
        {
            Debug.Log("DeadFound");
            EnemyManager.Instance.RecycleCar(car);
            StopCoroutine(CheckDeads(car));
        }

        else if (car.IsDead && car.Renderer.isVisible) StartCoroutine(CheckDeads(car));
    }

    /// <summary>
    /// When more enemies are counted than carsInGame allows, the first off-screen active enemy car
    /// is stopped and exploded; while every one is visible, it checks again.
    /// </summary>
    public IEnumerator CheckOverflow()
    {
        yield return new WaitForSeconds(0.2f);

        // enemies holds the count last stored by Spawn, not a fresh count, and at most one car is
        // exploded per pass.
        if(enemies > carsInGame)
        {
            _enemyCars = EnemyManager.Instance.activeEnemyCars.ToArray();

            foreach(EnemyCar _enemyCar in _enemyCars)
            {
                if (!_enemyCar.Renderer.isVisible)
                {
                    _enemyCar.CarStop();
                    _enemyCar.Explode();
                    StopCoroutine(CheckOverflow());
                    yield break;
                }
            }

            StartCoroutine(CheckOverflow());
        }
    }

    /// <summary>
    /// Setting waitingForSpawn to true stops Update from spawning until something clears it again.
    /// The skull-based car limit is then reapplied and the traps are restored.
    /// </summary>
    public void Restart()
    {
        enemies = 0;
        kills = 0;
        waitingForSpawn = true;
        canSpawn = false;

        ArenaSkullManager.Instance.SkullManager();

        TrapManager.Instance.RestoreTraps();
    }
}
