// Scenes 2 to 6, the levels, loaded additively over the main scene: ground, spawn points,
// borders, areas, pickups and interactive objects, traps, enemy spawners, the worm, and the
// Arena's and Diekar's own managers. Blank art; positions lay the objects out on the plane.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    public static class LevelScenes
    {
        const float Half = 400;
        static int CarsMask => 1 << Build.Cars;
        static int AnyCarMask => (1 << Build.Cars) | (1 << Build.EnemyCars);

        public static void BuildDesert()
        {
            Common("Desert", 6);
            var wormArea = Areas();
            var items = Build.Go("Interactive").transform;
            for (int i = 0; i < 8; i++) Cash(items, new Vector3(-55 + 15 * i, 0.5f, 40));
            for (int i = 0; i < 4; i++) Destructible(items, new Vector3(-30 + 20 * i, 1, 80));
            for (int i = 0; i < 3; i++) Explosive(items, new Vector3(40 + 10 * i, 0.6f, -100));
            Physical(items, new Vector3(-40, 1, -60));
            Pool<AcidPool>(items, "AcidPool", new Vector3(100, 0, 100));
            Dropper(items, new Vector3(-120, 12, 120));
            var traps = Traps(new Vector3(0, 0, 200));
            FireTrap(traps, new Vector3(60, 0, 0));
            Deadly(new Vector3(-200, -2, -200));
            Spawners();
            Worm(wormArea);
            Rocks(new Vector3(80, 0, -40));
        }

        public static void BuildWinter()
        {
            Common("Winter", 5);
            var wormArea = Areas();
            var items = Build.Go("Interactive").transform;
            for (int i = 0; i < 6; i++) Cash(items, new Vector3(-40 + 20 * i, 0.5f, -40));
            for (int i = 0; i < 3; i++) Destructible(items, new Vector3(-20 + 20 * i, 1, 80));
            Explosive(items, new Vector3(50, 0.6f, 50));
            for (int i = 0; i < 3; i++) Pool<IcePool>(items, "IcePool", new Vector3(-100 + 100 * i, 0, 120));
            Spawners();
            Worm(wormArea);
            Rocks(new Vector3(80, 0, -80));
        }

        public static void BuildArena()
        {
            Common("Arena", 4);
            Traps(Vector3.zero);
            var items = Build.Go("Interactive").transform;
            for (int i = 0; i < 4; i++) Explosive(items, new Vector3(-30 + 20 * i, 0.6f, 30));
            for (int i = 0; i < 4; i++) Cash(items, new Vector3(-30 + 20 * i, 0.5f, -30));
            Pool<AcidPool>(items, "AcidPool", new Vector3(0, 0, -80));
        }

        public static void BuildDiekar()
        {
            Common("Diekar", 4);
            Build.Go("MotorbikeSpawner").AddComponent<MotorbikeSpawner>();

            // A grid of tiles, each shown while the sensor around the car overlaps its activator.
            var manager = Build.Go("TileManager").AddComponent<TileManager>();
            var activators = Build.Go("TileActivators");
            activators.tag = "TileActivators";
            manager.tileCollidersParent = activators.transform;
            const float size = 100;
            for (int x = -2; x <= 2; x++)
                for (int z = -2; z <= 2; z++)
                {
                    var at = new Vector3(x * size, 0, z * size);
                    var tile = Build.Go("Tile" + x + "_" + z, manager.transform, at, typeof(MeshRenderer));
                    tile.tag = "Tile";
                    tile.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material("Tile");
                    Build.Box(tile, new Vector3(0, -0.5f, 0), new Vector3(size, 1, size)).gameObject.layer = Build.TerrainWalk;
                    var activator = Build.Go("Activator" + x + "_" + z, activators.transform, at);
                    activator.tag = "TileCollider";
                    activator.layer = Build.ItemActivator;
                    Build.Box(activator, new Vector3(0, 2, 0), new Vector3(size, 4, size), true);
                    activator.AddComponent<TileCollider>().tile = tile;
                }

            var sensor = Build.Go("UndestructableSensor");
            sensor.layer = Build.ItemActivator;
            var sphere = sensor.AddComponent<SphereCollider>();
            sphere.radius = 120;
            sphere.isTrigger = true;
            sensor.AddComponent<Rigidbody>().isKinematic = true;
            sensor.AddComponent<UndestructableSensor>();

            var items = Build.Go("Interactive").transform;
            for (int i = 0; i < 4; i++) Cash(items, new Vector3(-30 + 20 * i, 0.5f, 20));
        }

        public static void BuildClean()
        {
            Common("Clean", 4);
            var items = Build.Go("Interactive").transform;
            for (int i = 0; i < 4; i++) Cash(items, new Vector3(-30 + 20 * i, 0.5f, 20));
            Spawners();
        }

        // ---------------------------------------------------------------- shared pieces

        /// <summary>Ground, borders and spawn points (their OnEnable moves the car onto one).</summary>
        static void Common(string level, int spawnCount)
        {
            var ground = Build.Go(level + "Terrain");
            ground.layer = Build.TerrainWalk;
            Build.Box(ground, new Vector3(0, -0.5f, 0), new Vector3(2 * Half, 1, 2 * Half));

            var borders = Build.Go("SceneBorders").AddComponent<SceneBorders>();
            borders.Left = Build.Go("Left", borders.transform, new Vector3(-Half, 0, 0)).transform;
            borders.Right = Build.Go("Right", borders.transform, new Vector3(Half, 0, 0)).transform;
            borders.Forward = Build.Go("Forward", borders.transform, new Vector3(0, 0, Half)).transform;
            borders.Back = Build.Go("Back", borders.transform, new Vector3(0, 0, -Half)).transform;

            var spawns = Build.Go("SpawnPoints").AddComponent<SpawnPoints>();
            spawns.Transforms = Build.Many(spawnCount, i =>
            {
                float angle = i * 360f / spawnCount;
                var point = Build.Go("SpawnPoint" + i, spawns.transform, Quaternion.Euler(0, angle, 0) * new Vector3(0, 0.5f, 60)).transform;
                point.localEulerAngles = new Vector3(0, angle + 90, 0);
                return point;
            });
        }

        static AreaTrigger Area(string name, Transform parent, Vector3 at, Vector3 size)
        {
            var go = Build.Go(name, parent, at);
            go.layer = Build.EnvironmentalEffects;
            Build.Box(go, new Vector3(0, 2, 0), size, true);
            return go.AddComponent<AreaTrigger>();
        }

        /// <summary>The city's roads (outside them is offroad), and the areas where the worm may rise.</summary>
        static GameArea Areas()
        {
            var city = Build.Go("CityArea").AddComponent<GameArea>();
            city.SelectedArea = GameArea.Area.City;
            city.AreaTriggers = new[]
            {
                Area("Road", city.transform, Vector3.zero, new Vector3(40, 4, 2 * Half)),
            };
            var worm = Build.Go("WormArea").AddComponent<GameArea>();
            worm.SelectedArea = GameArea.Area.Worm;
            worm.AreaTriggers = Build.Many(3, i => Area("WormStair" + i, worm.transform, new Vector3(-150, 0, -100 + 100 * i), new Vector3(80, 4, 80)));
            return worm;
        }

        static void Cash(Transform parent, Vector3 at)
        {
            var go = Build.Go("Oil", parent, at, typeof(MeshRenderer));
            go.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material("Oil");
            go.AddComponent<SphereCollider>().isTrigger = true;
            var cash = go.AddComponent<Cash>();
            cash.Renderer = go.GetComponent<MeshRenderer>();
            cash.InteractionMask = CarsMask;
        }

        static T Interactive<T>(string name, Transform parent, Vector3 at, int layer, int mask, bool trigger) where T : InteractiveObject
        {
            var go = Build.Go(name, parent, at, typeof(MeshRenderer));
            go.layer = layer;
            go.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material(name);
            Build.Box(go, Vector3.zero, new Vector3(2, 2, 2), trigger);
            var io = go.AddComponent<T>();
            io.Renderer = go.GetComponent<MeshRenderer>();
            io.InteractionMask = mask;
            return io;
        }

        static void Destructible(Transform parent, Vector3 at) => Interactive<Destructible>("Fence", parent, at, Build.Destructable, AnyCarMask, true);

        static void Explosive(Transform parent, Vector3 at) => Interactive<Explosive>("ExplosiveBarrel", parent, at, Build.Destructable, AnyCarMask, true);

        static void Physical(Transform parent, Vector3 at)
        {
            var p = Interactive<PhysicalObject>("Crate", parent, at, Build.Destructable, AnyCarMask, false);
            p.Rigidbody = p.gameObject.AddComponent<Rigidbody>();
            p.Rigidbody.isKinematic = true;
        }

        static void Pool<T>(Transform parent, string name, Vector3 at) where T : InteractiveObject
        {
            var pool = Interactive<T>(name, parent, at, Build.EnvironmentalEffects, AnyCarMask, true);
            ((BoxCollider)pool.GetComponent<Collider>()).size = new Vector3(20, 2, 20);
            if (pool is AcidPool) pool.gameObject.AddComponent<TextureTiling>(); // the acid's surface flows
        }

        /// <summary>Loose rocks, held still until the level's PhysicsManager hands them to physics (tag Undestructable_psx).</summary>
        static void Rocks(Vector3 at)
        {
            var rocks = Build.Go("Rocks", null, at).transform;
            for (int i = 0; i < 3; i++)
            {
                var rock = Build.Go("Rock" + i, rocks, new Vector3(4 * i, 0, 0), typeof(MeshRenderer), typeof(Rigidbody));
                rock.tag = "Undestructable_psx";
                rock.layer = Build.Undestructable;
                rock.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material("Rock");
                var body = rock.GetComponent<Rigidbody>();
                body.isKinematic = true;
                body.mass = 300;
                Build.Box(rock, new Vector3(0, 0.75f, 0), new Vector3(1.5f, 1.5f, 1.5f));
            }
            Build.Go("PhysicsManager", null, typeof(PhysicsManager));
        }

        /// <summary>A crane that drops barrels on the road (DropItem).</summary>
        static void Dropper(Transform parent, Vector3 at)
        {
            var drop = Build.Go("BarrelDropper", parent, at).AddComponent<DropItem>();
            drop.ItemToDrop = DropItem.Item.DontRecycle;
            drop.Prefab = Prefabs.Barrel("DroppedBarrel", DropItem.Item.DontRecycle, 30);
        }

        /// <summary>A barrel trap: a platform that tips over on its hinge (TrapManager restores it from this prefab).</summary>
        public static GameObject BarrelTrapPrefab()
        {
            var trap = Build.Prefab("BarrelTrap");
            BarrelTrapBody(trap);
            return trap;
        }

        static void BarrelTrapBody(GameObject trap)
        {
            var platform = Build.Go("Platform", trap.transform, new Vector3(0, 2, 0), typeof(Rigidbody), typeof(MeshRenderer));
            platform.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material("Platform");
            Build.Box(platform, Vector3.zero, new Vector3(4, 0.3f, 4));
            trap.AddComponent<BarrelTrap>().platform = platform;
        }

        /// <summary>TrapManager with two wall traps and a barrel trap; returns its transform.</summary>
        static Transform Traps(Vector3 at)
        {
            var manager = Build.Go("TrapManager", null, at).AddComponent<TrapManager>();
            manager.barrelTrapPrefab = BarrelTrapPrefab();
            for (int i = 0; i < 2; i++)
            {
                var go = Build.Go("WallTrap" + i, manager.transform, new Vector3(-30 + 60 * i, 0, 0));
                Build.Box(go, new Vector3(0, 2, 0), new Vector3(12, 4, 4), true);
                var wall = Build.Go("Wall", go.transform, typeof(MeshRenderer));
                wall.layer = Build.Undestructable;
                Build.Box(wall, new Vector3(0, 1.5f, 0), new Vector3(12, 3, 1));
                var trap = go.AddComponent<WallTrap>();
                trap.wall = wall;
                trap.wallHeight = 3;
                trap.speed = 1;
                trap.activationTime = 3;
            }
            BarrelTrapBody(Build.Go("BarrelTrap", manager.transform, new Vector3(0, 0, 30)));
            return manager.transform;
        }

        /// <summary>A vent that burns in cycles: an acid pool with fire, on only while the trap is on.</summary>
        static void FireTrap(Transform parent, Vector3 at)
        {
            var go = Build.Go("FireTrap", parent, at);
            go.layer = Build.EnvironmentalEffects;
            Build.Box(go, new Vector3(0, 1, 0), new Vector3(6, 2, 6), true);
            var pool = go.AddComponent<AcidPool>();
            pool.fire = true;
            pool.InteractionMask = AnyCarMask;
            var trap = go.AddComponent<FireTrap>();
            trap.curve = new AnimationCurve();
            trap.fireParticles = Build.Many(2, i => Build.Add<ParticleSystem>("Fire" + i, go.transform));
            trap.fireLight = Build.Add<Light>("FireLight", go.transform, new Vector3(0, 2, 0));
            trap.increaseDuratiuon = 0.5f;
            trap.offTime = 3;
            trap.turningOnTime = 1;
            trap.onTime = 3;
        }

        static void Deadly(Vector3 at)
        {
            var go = Build.Go("DeadlyPit", null, at);
            go.tag = "Deadly";
            Build.Box(go, Vector3.zero, new Vector3(30, 6, 30), true);
            go.AddComponent<DeadlyTrigger>().TriggerEnabled = true;
        }

        static void Spawners()
        {
            var random = Build.Go("EnemyRandomSpawner").AddComponent<EnemyRandomSpawner>();
            random.SpawnAttemptTime = 10;
            random.SpawnPercentage = 20;
            random.SpawnPercentageIncreasePerAttempt = 10;
            random.Enemies = new List<EnemyRandomSpawner.EnemySpawn>
            {
                new EnemyRandomSpawner.EnemySpawn { EnemyToSpawn = EnemyManager.Enemy.CommonA },
                new EnemyRandomSpawner.EnemySpawn { EnemyToSpawn = EnemyManager.Enemy.Man },
            };
            var gifts = Build.Go("GiftCarSpawner").AddComponent<EnemyRandomSpawner>();
            gifts.SpawnOnce = true;
            gifts.SpawnAttemptTime = 30;
            gifts.SpawnPercentage = 50;
            gifts.Enemies = new List<EnemyRandomSpawner.EnemySpawn> { new EnemyRandomSpawner.EnemySpawn { EnemyToSpawn = EnemyManager.Enemy.GiftCar } };

            var trigger = Build.Go("EnemyTriggerSpawner", null, new Vector3(0, 0, 150));
            trigger.layer = Build.ItemActivator;
            Build.Box(trigger, new Vector3(0, 2, 0), new Vector3(40, 4, 10), true);
            var spawner = trigger.AddComponent<EnemyTriggerSpawner>();
            spawner.SpawnOnce = true;
            spawner.Enemies = new List<EnemyTriggerSpawner.EnemySpawn>
            {
                new EnemyTriggerSpawner.EnemySpawn { EnemyToSpawn = EnemyManager.Enemy.CommonB, Target = Build.Go("Ambush0", trigger.transform, new Vector3(-20, 0.5f, 60)).transform },
                new EnemyTriggerSpawner.EnemySpawn { EnemyToSpawn = EnemyManager.Enemy.CommonB, Target = Build.Go("Ambush1", trigger.transform, new Vector3(20, 0.5f, 60)).transform },
            };
        }

        /// <summary>The worm: waits underground until the car climbs its stairs (the worm area), then hunts it.</summary>
        static void Worm(GameArea area)
        {
            var go = Build.Go("Worm", null, new Vector3(-150, 0, 0), typeof(Rigidbody));
            var worm = go.AddComponent<Worm>();
            worm.Rigidbody = go.GetComponent<Rigidbody>();
            worm.Rigidbody.mass = 50000;
            worm.Force = 1000000;
            worm.Collider = go.AddComponent<CapsuleCollider>();
            worm.Agent = Build.Add<NavMeshAgent>("Agent", go.transform);
            worm.Agent.speed = 25;
            worm.Graphics = Build.Add<Animator>("Graphics", go.transform);
            worm.TrailParticles = Build.Add<ParticleSystem>("Trail", go.transform);
            worm.AreaParticles = Build.Add<ParticleSystem>("Area", go.transform);
            worm.TrailClip = Build.Add<AudioSource>("TrailClip", go.transform);
            worm.TrailClip.clip = Blank.Clip("WormTrail");
            worm.TrailClip.loop = true;
            worm.AttackClip = Build.Add<AudioSource>("AttackClip", go.transform);
            worm.AttackClip.clip = Blank.Clip("WormAttack");
            var deadly = Build.Go("Mouth", go.transform);
            Build.Box(deadly, new Vector3(0, 2, 0), new Vector3(8, 4, 8), true);
            worm.DeadlyTrigger = deadly.AddComponent<DeadlyTrigger>();
            worm.DeadlyTrigger.TriggerEnabled = false;
            worm.AreaTriggers = new List<AreaTrigger>(area.AreaTriggers);
        }
    }
}
