/*
 * Keeps one pool of enemy cars per Enemy type and places them around the player car. Awake picks
 * the player-car sockets that enemies may aim at in the loaded scene, then fills one queue per
 * type with inactive instances. SpawnEnemy and RequestTeleport add timed requests to
 * spawnRequests. While the game is During, PUpdate ticks them and calls TrySpawn, which picks a
 * point around the player, checks it with WalkablePointToSpawn and moves a pooled car into
 * activeEnemyCars through InstantiateEnemy. A request is retried each interval until TrySpawn
 * returns true, and RecycleCar and ResetEnemies put cars back in their queues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PreviewLabs;
using UnityEngine;
using UnityEngine.AI;

public class EnemyManager : Singleton<EnemyManager>, IPUpdate {
    /// <summary>
    /// Each value is also an index into enemyCarsPool, enemiesToInstantiate and
    /// ItemManager.Instance.enemyCarMesh, so the order here must match those arrays. SIZE equals
    /// the count of real types (14).
    /// </summary>
    public enum Enemy {
        DeathBuggy,
        FireWall,
        BossFoot,
        Gargantua,
        SoundBarrier,
        PeaceBringer,
        DeathBuggyAlt,
        Leviathan,
        Helicopter,
        Man,
        GiftCar,
        CommonA,
        CommonB,
        Motorbike,

        //This one goes at the very end
        SIZE
    }
    public delegate void CarEventHandler(Enemy enemy);
    public delegate void ObjectDestroyedHandler(int amount);

    /// <summary>
    /// A pending spawn attempt that fires after a wait and then starts its wait again. Instances go
    /// through a static queue, so they are reused rather than allocated for each request.
    /// </summary>
    protected class SpawnRequest {
        /// <summary>
        /// This queue is static, so every EnemyManager shares it. The 10 is only its starting
        /// capacity, not a limit.
        /// </summary>
        static Queue<SpawnRequest> requests = new Queue<SpawnRequest>(10);
        float time;
        float timer;

        public SpawnRequest() { }

        public Enemy Id { get; private set; }

        /// <summary>
        /// Takes a recycled request if one is queued and otherwise makes a new one. Reset clears
        /// any timer left over from the request's earlier use.
        /// </summary>
        public static SpawnRequest GetRequest(float waitTime, Enemy id) {
            SpawnRequest sr;
            if (requests.Count == 0) {
                sr = new SpawnRequest();
            } else {
                sr = requests.Dequeue();
            }

            sr.Reset(waitTime, id);
            return sr;
        }

        /// <summary>
        /// The caller must drop its reference after this, because the next GetRequest can hand the
        /// same object out with a new wait and id.
        /// </summary>
        public static void RecycleRequest(SpawnRequest sr) {
            requests.Enqueue(sr);
        }

        public void Reset(float waitTime, Enemy id) {
            time = waitTime;
            timer = 0;
            this.Id = id;
        }

        /// <summary>
        /// Returns true each time the accumulated time goes strictly past the wait, and restarts
        /// from zero. For example, with a wait of 0.1 and frames of 0.03, the totals are 0.03,
        /// 0.06, 0.09 and 0.12, so the fourth tick returns true.
        /// </summary>
        public bool UpdateRequired(float deltaTime) {
            timer += deltaTime;
            if (timer > time) {
                timer = 0;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Serves two checks: the clearance a spawn point needs from the nearest active enemy, and the
    /// radius of the sphere tested against undestructable objects for large enemies.
    /// </summary>
    private const float minDistanceFromOtherCars = 20;
    /// <summary>
    /// The wait before a queued request's first attempt, and the interval between its retries.
    /// </summary>
    private const float waitTimeForTeleportTry = 0.1f;
    public static event Action WillResetEnemies;
    public static event CarEventHandler CarInstantiated;
    public static event ObjectDestroyedHandler ObjectDestroyed;

    /// <summary>
    /// The parent transform for every pooled car. It is static and only created when it is null, so
    /// later managers reuse it while it exists.
    /// </summary>
    protected static Transform enemyPool;

    /// <summary>
    /// Indexed by Enemy value. InitializePool reads one entry for each type, so this needs at least
    /// SIZE entries.
    /// </summary>
    public int[] enemiesToInstantiate;

    /// <summary>
    /// Indices into CarScript.Instance.sockets. Awake fills this and GetRandomSocket draws from it.
    /// </summary>
    private int[] possibleSockets;

    public Dictionary<int, List<GameObject>> enemyPoolObj = new Dictionary<int, List<GameObject>>();
    /// <summary>
    /// One queue of inactive, ready-to-use cars for each Enemy value.
    /// </summary>
    Queue<EnemyCar>[] enemyCarsPool = new Queue<EnemyCar>[(int)Enemy.SIZE];
    /// <summary>
    /// Cars taken out of the pool. The closest-enemy queries scan this list, dead cars included
    /// unless asked otherwise.
    /// </summary>
    public List<EnemyCar> activeEnemyCars = new List<EnemyCar>();

    /// <summary>
    /// Lifts each spawn point 0.1 units above the sampled NavMesh position.
    /// </summary>
    Vector3 adjustment = new Vector3(0, 0.1f, 0);

    List<SpawnRequest> spawnRequests = new List<SpawnRequest>();
    /// <summary>
    /// Finished requests are collected here and removed after the loop, so spawnRequests is never
    /// changed while PUpdate is iterating over it.
    /// </summary>
    List<SpawnRequest> solvedRequests = new List<SpawnRequest>();

    /// <summary>
    /// Chooses the aimable sockets for the scene: front and both sides in Arena, only the sides in
    /// Diekar, and front, rear and center elsewhere. It then builds the pool.
    /// </summary>
    protected void Awake() {
        //Determina los posibles sockets a los que se apuntará en cada escena
        if (GameManager.LoadedGameScene == GameManager.GameScene.Arena) {
            possibleSockets = new int[] { (int)CarScript.Sockets.FrontSocket, (int)CarScript.Sockets.SideSocketL, (int)CarScript.Sockets.SideSocketR };
        }
        else if (GameManager.LoadedGameScene == GameManager.GameScene.Diekar) {
            possibleSockets = new int[] { (int)CarScript.Sockets.SideSocketL, (int)CarScript.Sockets.SideSocketR };
        }
        else {
            possibleSockets = new int[] { (int)CarScript.Sockets.FrontSocket, (int)CarScript.Sockets.RearSocket, (int)CarScript.Sockets.CenterSocket };
        }

        // Sets the singleton instance before the pool is built.
        _instance = this;

        if (enemyPool == null) {
            enemyPool = new GameObject("EnemyPool").transform;
        }

        InitializePool();
    }

    /// <summary>
    /// PUpdate runs through DefaultPUpdate only while this component is enabled.
    /// </summary>
    protected void OnEnable() {
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    protected void OnDisable() {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }

    /// <summary>
    /// Removes the reload handler that InitializePool subscribed.
    /// </summary>
    protected void OnDestroy() {
        ReloadScreen.OnLevelReload -= ClearSpawnRequests;
    }

    /// <summary>
    /// Outside the During state this returns at once, so request timers pause. A request whose
    /// TrySpawn fails stays queued and tries again after another interval.
    /// </summary>
    public void PUpdate() {
        if (GameManager.gameStatus != GameManager.GameStatus.During) { return; }

        var deltaTime = Time.deltaTime;
        for (int i = 0; i < spawnRequests.Count; i++) {
            var request = spawnRequests[i];
            if (request.UpdateRequired(deltaTime)) {
                if (TrySpawn(request.Id)) {
                    solvedRequests.Add(request);
                }
            }
        }

        // Solved requests go back to the shared queue and leave the pending list in a second pass.
        for (int i = 0; i < solvedRequests.Count; i++) {
            var request = solvedRequests[i];
            SpawnRequest.RecycleRequest(request);
            spawnRequests.Remove(request);
        }

        solvedRequests.Clear();
    }

    /// <summary>
    /// Returns true when the request can be dropped, which is not always when a car was placed. It
    /// starts from a radius of 85 and a spread of 45 degrees and adjusts both by type and scene. It
    /// then aims along the car's velocity or facing, turns the direction by a random yaw, and casts
    /// out to the radius. For example, a DeathBuggy in Arena gets a radius of 72, or more if the
    /// camera is high, behind the car.
    /// </summary>
    public bool TrySpawn(Enemy id) {

        float radius = 85.0f;
        float angle = 45.0f;
        Transform target = CarScript.Instance.transform;

        //Calcula el radio de spawn
        if (id == Enemy.DeathBuggy || id == Enemy.DeathBuggyAlt  || id == Enemy.Gargantua  || id == Enemy.Helicopter || id == Enemy.Motorbike) {
            if (GameManager.LoadedGameScene == GameManager.GameScene.Arena) {
                radius = 72;
            } else {
                radius = 95;
            }
        } else if (id == Enemy.GiftCar) {
            if (ConsumableManager.Instance.activeType == ConsumableManager.Consumables.WhiteRabbit) {
                radius = 55;
                target = CarScript.Instance.transform;
            } else {
                radius = 100;
                // A null target makes WalkablePointToSpawn give the car a random heading instead
                // of facing the player.
                target = null;
            }
        } else if (id == Enemy.CommonA || id == Enemy.CommonB) {
            radius = 100;
            angle = 90;
            target = null;
        }

        //Guarda la distancia de la cámara, para que no spawnee demasiado lejos
        var distance = GameManager.MainCamera.transform.position.y + 5;
        radius = Mathf.Max(distance, radius);
        
        Vector3 dir;
        var car = CarScript.Instance;
        var carTransform = car.transform;
        // Below a speed of 5 the velocity direction is unreliable, so the car's forward vector is
        // used instead.
        if (car.Rigidbody.velocity.magnitude > 5) {
            dir = car.Rigidbody.velocity.normalized;
        }
        else {
            dir = car.transform.forward;
        }

        Vector3 offset;
        // Arena always spawns behind the direction of travel. In Diekar only the listed types
        // spawn ahead, and every other scene spawns ahead.
        if (GameManager.LoadedGameScene == GameManager.GameScene.Arena) {
            offset =  - dir * radius;
        }
        else if (GameManager.LoadedGameScene == GameManager.GameScene.Diekar) {
            switch (id) {
                case Enemy.Gargantua: 
                case Enemy.Helicopter:
                case Enemy.Man:
                case Enemy.CommonA:
                case Enemy.CommonB: {
                    offset = dir * radius;
                    break;
                }
                default: {
                    offset = -dir * radius;
                    break;
                }
            }
        }
        else {
            offset = dir * radius;
        }

        //Solo aplica un random al ángulo si no es el Gargantua
        if (id != Enemy.Gargantua) {
            offset = Quaternion.AngleAxis(UnityEngine.Random.Range(-angle, angle), Vector3.up) * offset;
        }

        // Ray normalizes its direction, so GetPoint(radius) lands exactly radius away whatever the
        // offset's length.
        var ray = new Ray(carTransform.position, offset);
        var rayPosition = ray.GetPoint(radius);

        if (WalkablePointToSpawn(rayPosition, target, out var walkablePoint, out var rotation)) {
            if (GameManager.LoadedGameScene != GameManager.GameScene.Arena) {
                // Gargantua and Leviathan are refused when an undestructable object lies within 20
                // units of the point. This is the only case after a valid point that returns
                // false.
                if ((id == Enemy.Gargantua || id == Enemy.Leviathan) &&
                    Physics.CheckSphere(walkablePoint, minDistanceFromOtherCars, GameLayers.UndestructableLayer.Mask)
                ) {
                    return false;
                }

                //Innstancia siempre y cuando el consumible lo permita para el enemigo en cuestion
                if (ConsumableManager.Instance.isConsumableActive) {
                    if (ConsumableManager.Instance.canSpawn(id, ConsumableManager.Instance.enemyIdToCheck)) {
                        InstantiateEnemy(id, walkablePoint, rotation);
                    }
                }
                else {
                    // In Diekar without a consumable, only a Motorbike spawns here, through
                    // MotorbikeSpawner. Any other id returns true without placing a car.
                    if (GameManager.LoadedGameScene == GameManager.GameScene.Diekar) {
                        if (id == Enemy.Motorbike) {
                            MotorbikeSpawner.Instance.SpawnOrde(walkablePoint, rotation);
                        }
                        return true;
                    }

                    // Outside Diekar a Motorbike is not instantiated here, yet the request still
                    // counts as done.
                    if (id != Enemy.Motorbike) {
                        InstantiateEnemy(id, walkablePoint, rotation);
                        return true;
                    }
                }
                return true;
            } else {
                // Arena ignores id and places a DeathBuggy when Arena.Instance.canSpawn is set.
                // With ByTime spawning it restarts Arena's timer and closes canSpawn. True is
                // returned even when nothing spawned.
                if (Arena.Instance.canSpawn) {
                    InstantiateEnemy(Enemy.DeathBuggy, walkablePoint, rotation);
                    if (Arena.Instance.enemiesSpawnFactor == Arena.SpawnFactor.ByTime) {
                        Arena.Instance.timer = 0f;
                        Arena.Instance.canSpawn = false;
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Creates enemiesToInstantiate[i] inactive cars for each type i. It also hooks level reloads
    /// so that pending requests are recycled.
    /// </summary>
    private void InitializePool() {
        for (var i = 0; i < enemyCarsPool.Length; i++) {
            enemyCarsPool[i] = new Queue<EnemyCar>(enemiesToInstantiate[i]);

            //Instancia cada enemigo, dependiendo la colección del array
            for (var j = 0; j < enemiesToInstantiate[i]; j++) {
                AddNewEnemyCar((Enemy)i);
            }
        }

        ReloadScreen.OnLevelReload += ClearSpawnRequests;
    }

    /// <summary>
    /// Returns every pending request to the shared queue, then empties the list so no attempt
    /// carries over into the reloaded level.
    /// </summary>
    private void ClearSpawnRequests() {
        for (int i = 0; i < spawnRequests.Count; i++) {
            SpawnRequest.RecycleRequest(spawnRequests[i]);
        }
        spawnRequests.Clear();
    }

    /// <summary>
    /// Uses ItemManager.Instance.enemyCarMesh[id] as the prefab, parks the new object inactive
    /// under enemyPool and queues it. The prefab must carry an EnemyCar component, because
    /// GetComponent's result is used without a check.
    /// </summary>
    private void AddNewEnemyCar(Enemy id) {
        var newObj = Instantiate(ItemManager.Instance.enemyCarMesh[(int)id], Vector3.zero, Quaternion.identity);
        if (newObj != null) {
            //Se asigna el objeto en el transform de enemigos
            newObj.transform.parent = enemyPool;
            newObj.SetActive(false);

            //Se asigna el componente a cada objeto en la lista
            var enemy = newObj.GetComponent<EnemyCar>();
            enemy.carId = id;

            enemyCarsPool[(int)id].Enqueue(enemy);
        }
    }

    /// <summary>
    /// Turns the CarMesh child back on (except for Man and Helicopter) and re-enables the collider,
    /// so a reused car starts visible and collidable. Remove does nothing if the car is not in the
    /// active list.
    /// </summary>
    public void RecycleCar(EnemyCar car) {
        if (car.carId != Enemy.Man && car.carId != Enemy.Helicopter){
            car.transform.Find("CarMesh").gameObject.SetActive(true);
        }

        car.GetComponent<Collider>().enabled = true;

        car.gameObject.SetActive(false);

        enemyCarsPool[(int)car.carId].Enqueue(car);
        activeEnemyCars.Remove(car);
    }

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so every entry can be picked. In Diekar, for
    /// example, index 0 or 1 picks the left or right side socket.
    /// </summary>
    public Transform GetRandomSocket() {
        var socketIndex = possibleSockets[UnityEngine.Random.Range (0, possibleSockets.Length)];

        //Retorna el transform a partir de un point object (socket)
        return CarScript.Instance.sockets[socketIndex];
    }

    /// <summary>
    /// The first attempt happens after 0.1 seconds of During time, not at once.
    /// </summary>
    public void SpawnEnemy(Enemy id) {
        spawnRequests.Add(SpawnRequest.GetRequest(waitTimeForTeleportTry, id));
    }

    /// <summary>
    /// Jitters the center within a sphere of radius 30, then snaps to the NavMesh within 5 units.
    /// The heading faces lookAt through Atan2(dx, dz), measured from +Z: a target 10 units along x
    /// and 10 along z gives pi/4, which is 45 degrees. Without lookAt the heading is random. A
    /// downward ray from 1 unit above the point, 3 units long, must hit terrain, and its normal
    /// tilts the rotation. The point also needs more than 20 units to the nearest active enemy.
    /// </summary>
    public bool WalkablePointToSpawn(Vector3 center, Transform lookAt, out Vector3 result, out Quaternion rotation) {
        rotation = Quaternion.identity;
        var samplePoint = center + UnityEngine.Random.insideUnitSphere * 30;

        if (NavMesh.SamplePosition(samplePoint, out var navMeshHit, 5.0f, NavMesh.AllAreas)) {
            float angle;
            if (lookAt != null) {
                angle = Mathf.Atan2((lookAt.position.x - navMeshHit.position.x),
                                    (lookAt.position.z - navMeshHit.position.z));
            } else {
                angle = UnityEngine.Random.Range (-Mathf.PI, Mathf.PI);
            }

            angle *= Mathf.Rad2Deg;

            result = navMeshHit.position + adjustment;
            // Points higher than 10.7 are rejected, and result then still holds the sampled point.
            if (navMeshHit.position.y > 10.7f) { return false; }

            if (Physics.Raycast(navMeshHit.position + Vector3.up,
                                Vector3.down,
                                out var hitInfo,
                                3, GameLayers.TerrainWalkLayer.Mask | 
                                   GameLayers.TerrainLayer.Mask | 
                                   GameLayers.TerrainRampLayer.Mask))
            {
                rotation = Quaternion.AngleAxis(angle, hitInfo.normal);
                return GetClosestEnemyDistance(navMeshHit.position, false) > minDistanceFromOtherCars;
            }
        }

        result = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Gives positive infinity when there is no active enemy, so an empty list always passes the
    /// clearance check.
    /// </summary>
    private float GetClosestEnemyDistance(Vector3 position, bool onlyAlive) {
        var enemy = GetClosestEnemy(position, onlyAlive);
        if (enemy != null) {
            return (enemy.transform.position - position).magnitude;
        }
        return float.PositiveInfinity;
    }

    /// <summary>
    /// Compares squared distances, since the order is the same without a square root. With
    /// onlyAlive set, cars whose IsDead is true are skipped, and null comes back when nothing
    /// qualifies.
    /// </summary>
    private EnemyCar GetClosestEnemy(Vector3 position, bool onlyAlive) {
        EnemyCar closest = null;
        var minDistance = float.PositiveInfinity;

        for (int i = 0; i < activeEnemyCars.Count; i++) {
            var enemy = activeEnemyCars[i];
            if (onlyAlive && enemy.IsDead) { continue; }

            var distance = (enemy.transform.position - position).sqrMagnitude;
            if (distance < minDistance) {
                minDistance = distance;
                closest = enemy;
            }
        }

        return closest;
    }

    /// <summary>
    /// Gives 1000 when there is no player car, and infinity when no living enemy exists.
    /// </summary>
    public float GetClosestEnemyDistanceFromPlayer() {
        if (CarScript.Instance != null) {
            return GetClosestEnemyDistance(CarScript.Instance.transform.position, true);
        }

        return 1000;
    }
    
    /// <summary>
    /// Needs CarScript.Instance to be non-null, and returns null when no living enemy is active.
    /// </summary>
    public EnemyCar ClosestEnemyFromPlayer() {
            return GetClosestEnemy(CarScript.Instance.transform.position, true);
    }

    /// <summary>
    /// Grows the pool by one when a type's queue is empty, so spawning never fails for lack of
    /// stock. Target, position and rotation are set before activation so the car appears in place.
    /// CarInstantiated fires before Init. After Init a Gargantua is turned 90 degrees about Y and
    /// gets no thrust; every other type gets CarThrust.
    /// </summary>
    public void InstantiateEnemy(Enemy id, Vector3 pointToSpawn, Quaternion rotation) {
        EnemyCar enemy;

        //Toma el index del array y determina la cantidad de autos
        var poolIndex = (int) id;

        //Si no hay, lo instancia (para evitar lags cuando la cantidad de autos es baja)
        if (enemyCarsPool[poolIndex].Count == 0) {
            AddNewEnemyCar(id);
        }

        //toma el primer elemento inactivo de la colección para usarlo (queue)
        enemy = enemyCarsPool[poolIndex].Dequeue();
        activeEnemyCars.Add(enemy);

        enemy.CarAIControl.SetTarget(GetRandomSocket());
        enemy.transform.position = pointToSpawn;
        enemy.transform.rotation = rotation;
        enemy.gameObject.SetActive(true);

        if (CarInstantiated != null) {
            CarInstantiated(id);
        }

        //inicia el movimiento luego de un tiempo
        enemy.Init();
        if (enemy.carId == Enemy.Gargantua) {
            enemy.transform.rotation *= Quaternion.Euler(new Vector3(0, 90, 0));
        } else {
            enemy.CarThrust();
        }
    }

    /// <summary>
    /// Pulls the car out of play at once and queues a new request of the same type, so the car
    /// reappears at a fresh point once TrySpawn succeeds.
    /// </summary>
    public void RequestTeleport(EnemyCar car) {
        RecycleCar(car);
        spawnRequests.Add(SpawnRequest.GetRequest(waitTimeForTeleportTry, car.carId));
    }

    /// <summary>
    /// Raises WillResetEnemies first so listeners can reset their own state. It then recycles index
    /// 0 repeatedly, because RecycleCar removes that car from the list, until the list is empty.
    /// </summary>
    public void ResetEnemies() {
        if (WillResetEnemies != null) {
            WillResetEnemies();
        }

        while (activeEnemyCars.Count > 0) {
            RecycleCar(activeEnemyCars[0]);
        }
    }
}
