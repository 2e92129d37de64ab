// The main scene's prefabs: the player's cars, the gear, the enemy cars with their gear, and the
// particle and projectile assets they spawn. Blank art; the numbers are plausible tuning values.
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Vehicles.Car;

namespace Example
{
    public static class Prefabs
    {
        /// <summary>
        /// The body every car shares: a Rigidbody, a box collider, a "CarMesh" renderer, a
        /// CarController driving four wheel colliders (front pair steered) and the gear sockets.
        /// </summary>
        public static GameObject CarBody(string name, int layer, float topSpeed, float torque, bool carMesh = true)
        {
            var car = Build.Prefab(name, typeof(Rigidbody), typeof(AudioSource));
            car.layer = layer;
            var rb = car.GetComponent<Rigidbody>();
            rb.mass = 1500;
            rb.drag = 0.1f;
            rb.angularDrag = 0.05f;
            // Up to 2.5 m, over the roof gear (1.6 m): rockets fly level at a gear's height plus 0.75 m.
            Build.Box(car, new Vector3(0, 1.4f, 0), new Vector3(2, 2.2f, 4.4f));

            if (carMesh)
            {
                var mesh = Build.Go("CarMesh", car.transform, typeof(MeshFilter), typeof(MeshRenderer));
                mesh.GetComponent<MeshFilter>().sharedMesh = Blank.Mesh(name);
                mesh.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material(name);
                mesh.layer = layer;
            }

            var wheels = new WheelCollider[4];
            // The positions, the names and the wheels array share one index. The first two entries
            // are the front pair, the ones the CarController steers.
            Vector3[] at = { new Vector3(-0.9f, 0.5f, 1.4f), new Vector3(0.9f, 0.5f, 1.4f), new Vector3(-0.9f, 0.5f, -1.4f), new Vector3(0.9f, 0.5f, -1.4f) };
            string[] names = { "WheelFL", "WheelFR", "WheelRL", "WheelRR" };
            for (int i = 0; i < 4; i++)
            {
                var wheel = Build.Go(names[i], car.transform, at[i]);
                wheel.layer = layer;
                wheels[i] = wheel.AddComponent<WheelCollider>();
                // The hubs sit 0.5 m up with a 0.5 m radius, so at rest the tyres touch y = 0. The
                // trail 0.5 m below the hub is at that contact point.
                wheels[i].radius = 0.5f;
                wheels[i].suspensionDistance = 0.3f;
                if (!carMesh) continue; // a pedestrian or a helicopter leaves no skid marks
                // A skid trail where the wheel meets the ground (its trigger touching the ground draws it).
                var trail = Build.Go("Trail", wheel.transform, new Vector3(0, -0.5f, 0));
                Build.Box(trail, Vector3.zero, new Vector3(0.4f, 0.2f, 0.4f), true);
                trail.AddComponent<WheelTrailRenderer>().Material = Blank.Material("SkidMark");
            }

            Build.Go("FrontSocket", car.transform, new Vector3(0, 1, 2.2f));
            Build.Go("SideSocketL", car.transform, new Vector3(-1.1f, 1, 0));
            Build.Go("SideSocketR", car.transform, new Vector3(1.1f, 1, 0));
            Build.Go("RearSocket", car.transform, new Vector3(0, 1, -2.2f));
            Build.Go("TopSocket", car.transform, new Vector3(0, 1.6f, 0));

            var controller = car.AddComponent<CarController>();
            controller.m_WheelColliders = wheels;
            controller.m_Topspeed = topSpeed;
            controller.m_FullTorqueOverAllWheels = torque;
            controller.m_SpeedType = Rebirth_SpeedType.KPH;
            controller.m_BrakeTorque = 20000;
            Build.Set(controller, "m_MaximumSteerAngle", 30f);
            Build.Set(controller, "m_ReverseTorque", 500f);
            Build.Set(controller, "m_SlipLimit", 0.3f);
            Build.Set(controller, "m_SteerHelper", 0.6f);
            Build.Set(controller, "m_TractionControl", 1f);
            Build.Set(controller, "m_CentreOfMassOffset", new Vector3(0, 0.3f, 0));
            return car;
        }

        /// <summary>The catalogue's motorbike (ActiveCar 20).</summary>
        public const int Motorbike = 20;

        /// <summary>The player's car i: CarScript, CarUserControl and a busted sensor.</summary>
        public static GameObject PlayerCar(int i)
        {
            // Each value cycles with the car's index. i = 7 gives top speed 115 (7 % 6 = 1),
            // torque 2700 (7 % 5 = 2) and, below, resistance 240. The ranges are 110–135,
            // 2500–2900 and 200–280.
            var car = CarBody("Car" + i, Build.Cars, 110 + 5 * (i % 6), 2500 + 100 * (i % 5));
            car.tag = "Player";
            var script = car.AddComponent<CarScript>();
            script.carMesh = car.transform.Find("CarMesh").gameObject;
            script.Rigidbody = car.GetComponent<Rigidbody>();
            script.carResistance = 200 + 20 * (i % 5);
            car.AddComponent<CarUserControl>();
            // Only catalogue car 20 gets the leaning body. It bends the "CarMesh" child, which
            // every player car has.
            if (i == Motorbike)
            {
                // The bike leans its body into the turns.
                var bike = car.AddComponent<BikeRotator>();
                bike.Transform = script.carMesh.transform;
                bike.CarScript = script;
            }

            // This is a 7 m trigger sphere on the EnemyCarSensor layer, centred 1 m above the
            // car's origin.
            var sensor = Build.Go("BustedSensor", car.transform, new Vector3(0, 1, 0));
            sensor.layer = Build.EnemyCarSensor;
            var sphere = sensor.AddComponent<SphereCollider>();
            sphere.radius = 7;
            sphere.isTrigger = true;
            sensor.AddComponent<BustedSensor>();
            AssignAutomatically.Apply(car);
            return car;
        }

        // ---------------------------------------------------------------- gear

        /// <summary>One row of the gear catalogue: what the prefab is and how it fires.</summary>
        public class GearKind
        {
            public string Name;
            public GearScript.Category Category;
            public GearScript.SubCategory Sub;
            public GearScript.GearSocketPos Socket;
            public GearScript.GearRate Rate = GearScript.GearRate.OneSec;
            public GearScript.GearDamageType DamageType = GearScript.GearDamageType.Hit;
            public float Damage = 10;
            public int Distance = 25;
            public float Cooldown = 2;
            public Type Extra;
        }

        /// <summary>
        /// K never sets Rate, Distance or Cooldown, so every kind keeps the class defaults: OneSec,
        /// 25 and 2 s.
        /// </summary>
        static GearKind K(string name, GearScript.Category c, GearScript.SubCategory s, GearScript.GearSocketPos socket,
            GearScript.GearDamageType type = GearScript.GearDamageType.Hit, float damage = 10, Type extra = null)
        {
            return new GearKind { Name = name, Category = c, Sub = s, Socket = socket, DamageType = type, Damage = damage, Extra = extra };
        }

        const GearScript.Category Contact = GearScript.Category.Contact, Drop = GearScript.Category.Drop,
            Fire = GearScript.Category.Fire, Trigger = GearScript.Category.Trigger;
        const GearScript.GearSocketPos Front = GearScript.GearSocketPos.Front, Rear = GearScript.GearSocketPos.Rear,
            Center = GearScript.GearSocketPos.Center, Top = GearScript.GearSocketPos.Top;

        /// <summary>
        /// The kinds, in catalogue order for the first rows; indices 1 to 4 are the perk gears
        /// (GearScript.Perks) and 5 the default gear (PlayerPrefs "ActiveGear" defaults to 5).
        /// Later catalogue rows repeat the kinds as upgraded models.
        /// </summary>
        public static readonly GearKind[] GearKinds =
        {
            K("Spikes", Contact, GearScript.SubCategory.NA, Front, GearScript.GearDamageType.Contact, 15),
            K("Eternal Plate", Contact, GearScript.SubCategory.NA, Front, GearScript.GearDamageType.Contact, 5),
            K("Smoke Screen", Drop, GearScript.SubCategory.Smoke, Rear, GearScript.GearDamageType.HitArea, 0),
            K("Nitro", Trigger, GearScript.SubCategory.Nitro, Rear, GearScript.GearDamageType.NA, 0),
            K("Time Freeze", Contact, GearScript.SubCategory.NA, Center, GearScript.GearDamageType.NA, 0),
            K("SMG", Fire, GearScript.SubCategory.SMG, Top, GearScript.GearDamageType.Hit, 8),
            K("Laser", Fire, GearScript.SubCategory.Laser, Top, GearScript.GearDamageType.PerSecond, 12),
            K("RPG Launcher", Fire, GearScript.SubCategory.RPGLauncher, Top, GearScript.GearDamageType.HitArea, 40),
            K("Sniper Rifle", Fire, GearScript.SubCategory.SniperRifle, Top, GearScript.GearDamageType.Hit, 35),
            K("Flamethrower", Fire, GearScript.SubCategory.Flamethrower, Front, GearScript.GearDamageType.PerSecond, 6),
            K("Oil", Drop, GearScript.SubCategory.Oil, Rear, GearScript.GearDamageType.Contact, 0),
            K("Fallout", Drop, GearScript.SubCategory.Fallout, Rear, GearScript.GearDamageType.PerSecond, 5),
            K("Mines", Drop, GearScript.SubCategory.Mines, Rear, GearScript.GearDamageType.HitArea, 50),
            K("Nitroglycerin", Drop, GearScript.SubCategory.Barrel, Center, GearScript.GearDamageType.HitArea, 60),
            K("EMP", Trigger, GearScript.SubCategory.EMP, Center, GearScript.GearDamageType.Electrical, 60),
            K("Shotgun", Fire, GearScript.SubCategory.Shotgun, Top, GearScript.GearDamageType.HitArea, 15),
            K("Nuclear", Trigger, GearScript.SubCategory.Nuclear, Center, GearScript.GearDamageType.HitArea, 200),
            K("Water Launcher", Fire, GearScript.SubCategory.Waterlauncher, Front, GearScript.GearDamageType.PerSecond, 3),
            K("Nytro Launcher", Fire, GearScript.SubCategory.NytroLauncher, Top, GearScript.GearDamageType.Hit, 5, typeof(NytroLauncher)),
            K("Heavy Metal", Contact, GearScript.SubCategory.HeavyMetal, Front, GearScript.GearDamageType.Contact, 20, typeof(HeavyMetal)),
            K("Nails Rain", Drop, GearScript.SubCategory.NailsRain, Rear, GearScript.GearDamageType.Contact, 10),
            K("Stunner", Trigger, GearScript.SubCategory.NA, Center, GearScript.GearDamageType.Electrical, 0, typeof(StunnerGear)),
            K("Armor Kit", Trigger, GearScript.SubCategory.NA, Center, GearScript.GearDamageType.NA, 0, typeof(CarStatsModifierGear)),
        };

        public static GameObject Gear(int index)
        {
            // The index runs over the catalogue in blocks of 23 kinds: the remainder picks the
            // kind and the quotient the model. Index 28 gives kind 5 (SMG), model 1, so the prefab
            // is "SMG Mk2" with damage 8 × 1.25 = 10. A negative index gives a negative remainder
            // and throws, so the index must be zero or more.
            var kind = GearKinds[index % GearKinds.Length];
            int model = index / GearKinds.Length;
            var gear = Build.Prefab(model == 0 ? kind.Name : kind.Name + " Mk" + (model + 1));
            gear.layer = Build.Cars;
            // Contact gear is placed by its first child's offset (GearScript.AttachContactGear).
            var mount = Build.Go("Mount", gear.transform, new Vector3(0, 0, -0.5f));
            // The mesh hangs under Mount, so Mount is the gear's first child, the one contact gear
            // is placed by.
            Build.Go("Model", mount.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = Blank.Material(kind.Name);

            var g = gear.AddComponent<GearScript>();
            g.category = kind.Category;
            g.subCategory = kind.Sub;
            g.gearSocketPos = kind.Socket;
            g.gearRate = kind.Rate;
            g.gearDamageType = kind.DamageType;
            // Each model adds 25 % of the base damage. Model 2 ("Mk3") deals 1.5 times the base.
            g.damage = kind.Damage * (1 + 0.25f * model);
            g.distance = kind.Distance;
            g.cooldown = kind.Cooldown;
            // Only the shotgun spreads, over a 30-unit radius with 5 pellets. Every other gear
            // fires one shot straight.
            g.fireRadius = kind.Sub == GearScript.SubCategory.Shotgun ? 30 : 0;
            g.fireBullets = kind.Sub == GearScript.SubCategory.Shotgun ? 5 : 1;
            g.persistence = 5;
            g.projectileSpeed = 1.5f;
            g.stunTime = 2;
            // Only contact gear adds protection.
            g.protection = kind.Category == Contact ? 20 : 0;
            g.sound = gear.AddComponent<AudioSource>();
            g.sound.clip = Blank.Clip(kind.Name);

            switch (kind.Category)
            {
                case Contact:
                case Trigger:
                    g.particle = Build.Go("Particle", gear.transform, typeof(ParticleSystem));
                    break;
                case Fire:
                    if (kind.Sub == GearScript.SubCategory.RPGLauncher)
                    {
                        // The rocket is a separate prefab, not a child of the gear, unlike the
                        // other particles built here.
                        g.particle = Projectile("Rocket");
                    }
                    else
                    {
                        g.particle = Build.Go("Particle", gear.transform, typeof(ParticleSystem), typeof(LineRenderer));
                        g.particle.GetComponent<LineRenderer>().sharedMaterial = Blank.Material("Beam");
                    }
                    g.secondParticle = Build.Go("SecondParticle", gear.transform, typeof(ParticleSystem), typeof(LineRenderer));
                    g.secondParticle.GetComponent<LineRenderer>().sharedMaterial = Blank.Material("Trail");
                    if (kind.Sub == GearScript.SubCategory.NytroLauncher)
                        g.optionalParticle = Build.Particle("NitroParticle");
                    break;
                case Drop:
                    // The barrel takes g.damage, already scaled by the model. DropPrefab reads
                    // kind.Damage, the base value, and names its prefab without the "Mk" suffix.
                    g.particle = kind.Sub == GearScript.SubCategory.Barrel ? Barrel("NitroBarrel", DropItem.Item.DontRecycle, g.damage) : DropPrefab(kind);
                    break;
            }

            // This chain runs after the category switch on purpose. NytroLauncher reads
            // g.optionalParticle, which only the Fire case sets for that subcategory. StunnerGear
            // reads g.particle, which the Trigger case sets. Moving it above the switch leaves
            // both references null.
            if (kind.Extra == typeof(NytroLauncher))
            {
                var n = gear.AddComponent<NytroLauncher>();
                n.nitroTime = 3;
                n.speedFactor = 2;
                n.torqueMultiplier = 1.5f;
                var nitro = g.optionalParticle.GetComponent<ParticleSystem>().main;
                // The nitro burst plays once per firing instead of looping.
                nitro.loop = false;
            }
            else if (kind.Extra == typeof(HeavyMetal))
            {
                var h = gear.AddComponent<HeavyMetal>();
                h.protectionFactor = 4;
                h.speedFactor = 2;
            }
            else if (kind.Extra == typeof(StunnerGear))
            {
                var s = gear.AddComponent<StunnerGear>();
                s.AudioClip = Blank.Clip("Stun");
                s.Particles = g.particle.GetComponent<ParticleSystem>();
                s.RandomDirection = true;
                var sphere = gear.AddComponent<SphereCollider>();
                // The stun reaches cars inside this 12 m trigger.
                sphere.radius = 12;
                sphere.isTrigger = true;
            }
            else if (kind.Extra == typeof(CarStatsModifierGear))
            {
                var m = gear.AddComponent<CarStatsModifierGear>();
                m.AdditiveResistance = 100;
                m.AdditiveImpactDamage = 10;
                m.MaxSpeedMultiplier = 0.9f;
            }
            AssignAutomatically.Apply(gear);
            return gear;
        }

        static GameObject DropPrefab(GearKind kind)
        {
            var drop = Build.Prefab(kind.Name + "Drop", typeof(ParticleSystem));
            Build.Box(drop, Vector3.zero, new Vector3(4, 2, 4), true);
            var d = drop.AddComponent<GearDrop>();
            d.damage = kind.Damage;
            d.persistence = 6;
            // Fallout, Mines and Nails Rain only deal damage. Fallout and Smoke show smoke, Oil
            // moves at random, and only Mines explode.
            d.damageOnly = kind.Sub == GearScript.SubCategory.Fallout || kind.Sub == GearScript.SubCategory.Mines || kind.Sub == GearScript.SubCategory.NailsRain;
            d.showSmoke = kind.Sub == GearScript.SubCategory.Fallout || kind.Sub == GearScript.SubCategory.Smoke;
            d.randomMovement = kind.Sub == GearScript.SubCategory.Oil;
            d.explosion = kind.Sub == GearScript.SubCategory.Mines;
            d.Item = DropItem.Item.DontRecycle;
            return drop;
        }

        /// <summary>A barrel thrown off a car or dropped by the helicopter (GearDropPhysics).</summary>
        public static GameObject Barrel(string name, DropItem.Item item, float damage)
        {
            var barrel = Build.Prefab(name, typeof(Rigidbody), typeof(MeshRenderer));
            barrel.GetComponent<Rigidbody>().mass = 50;
            barrel.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material(name);
            barrel.AddComponent<SphereCollider>().radius = 0.6f;
            var p = barrel.AddComponent<GearDropPhysics>();
            p.damage = damage;
            p.persistence = 4;
            p.Item = item;
            return barrel;
        }

        /// <summary>A rocket that flies forward and hits its target layer (GearMoveTowardsPlayer).</summary>
        public static GameObject Projectile(string name)
        {
            var rocket = Build.Prefab(name, typeof(ParticleSystem));
            Build.Box(rocket, Vector3.zero, new Vector3(0.5f, 0.5f, 1.5f), true);
            var move = rocket.AddComponent<GearMoveTowardsPlayer>();
            move.speed = 1.5f;
            move.damage = 20;
            move.TargetLayer = Build.EnemyCars;
            return rocket;
        }

        // ---------------------------------------------------------------- enemies

        /// <summary>An enemy car of the given type (EnemyManager.Enemy order), pooled by EnemyManager.</summary>
        public static GameObject Enemy(EnemyManager.Enemy id)
        {
            // "small" sets the low top speed and torque (60 and 1200) for the pedestrian and the
            // motorbike.
            bool small = id == EnemyManager.Enemy.Man || id == EnemyManager.Enemy.Motorbike;
            // The pedestrian and the helicopter get no "CarMesh" and no skid trails. They still
            // get wheel colliders and the CarController from CarBody.
            bool body = id != EnemyManager.Enemy.Man && id != EnemyManager.Enemy.Helicopter;
            var car = CarBody(id.ToString(), Build.EnemyCars, small ? 60 : 100, small ? 1200 : 2200, body);
            car.AddComponent<CarAIControl>();
            var enemy = car.AddComponent<EnemyCar>();
            // Gargantua and Leviathan take 600, the pedestrian and the motorbike 20, and every
            // other enemy 100.
            enemy.CarResistance = id == EnemyManager.Enemy.Gargantua || id == EnemyManager.Enemy.Leviathan ? 600 : small ? 20 : 100;
            enemy.CarStartThrust = 15;
            enemy.DamageWithWall = true;

            switch (id)
            {
                case EnemyManager.Enemy.DeathBuggy:
                case EnemyManager.Enemy.DeathBuggyAlt:
                case EnemyManager.Enemy.Motorbike:
                    enemy._enemyGear = EnemyGear(car, EnemyGearScript.SubCategory.SMG, 2);
                    break;
                case EnemyManager.Enemy.FireWall:
                    enemy._enemyGear = EnemyGear(car, EnemyGearScript.SubCategory.Flamethrower, 3);
                    // Only FireWall has FriendlyFire turned off.
                    enemy.FriendlyFire = false;
                    break;
                case EnemyManager.Enemy.SoundBarrier:
                    enemy._enemyGear = EnemyGear(car, EnemyGearScript.SubCategory.Shotgun, 4);
                    break;
                case EnemyManager.Enemy.PeaceBringer:
                    enemy._enemyGear = EnemyGear(car, EnemyGearScript.SubCategory.RPGLauncher, 20);
                    break;
                case EnemyManager.Enemy.Leviathan:
                    enemy._enemyGear = EnemyGear(car, EnemyGearScript.SubCategory.Mines, 30);
                    // Leviathan carries two gears: mines first, the rocket launcher second.
                    enemy._secondEnemyGear = EnemyGear(car, EnemyGearScript.SubCategory.RPGLauncher, 20);
                    break;
                case EnemyManager.Enemy.Gargantua:
                    // Gargantua weighs 20000 against the usual 1500 and carries no gear.
                    car.GetComponent<Rigidbody>().mass = 20000;
                    break;
                case EnemyManager.Enemy.Man:
                    Pedestrian(car, enemy);
                    break;
                case EnemyManager.Enemy.Helicopter:
                    Helicopter(car, enemy);
                    break;
                case EnemyManager.Enemy.GiftCar:
                    var spawner = car.AddComponent<GiftSpawner>();
                    spawner.Car = enemy;
                    spawner.Gift = GiftCash();
                    spawner.SpawnPoint = Build.Go("GiftPoint", car.transform, new Vector3(0, 2, -2.5f)).transform;
                    // The spawner has three gifts ready before the first hit.
                    spawner.PreAlloc = 3;
                    enemy.Invulnerabile = false;
                    break;
            }
            AssignAutomatically.Apply(car);
            return car;
        }

        static GameObject EnemyGear(GameObject car, EnemyGearScript.SubCategory sub, float damage)
        {
            // This is at the same height as CarBody's TopSocket, 1.6 m.
            var gear = Build.Go("EnemyGear" + sub, car.transform, new Vector3(0, 1.6f, 0));
            gear.layer = Build.EnemyCars;
            var g = gear.AddComponent<EnemyGearScript>();
            g.subCategory = sub;
            g.gearDamageType = EnemyGearScript.GearDamageType.Hit;
            g.gearRate = EnemyGearScript.GearRate.OneSec;
            g.damage = damage;
            g.distance = 20;
            g.cooldown = 3;
            g.fireRadius = sub == EnemyGearScript.SubCategory.Shotgun ? 30 : 0;
            g.fireBullets = sub == EnemyGearScript.SubCategory.Shotgun ? 4 : 1;
            g.persistence = 5;
            g.sound = gear.AddComponent<AudioSource>();
            g.sound.clip = Blank.Clip(sub.ToString());
            if (sub == EnemyGearScript.SubCategory.RPGLauncher)
            {
                g.particle = Projectile("EnemyRocket");
                // Projectile aims at Build.EnemyCars. Overriding it here makes the enemy's rocket
                // hit the player's cars instead.
                g.particle.GetComponent<GearMoveTowardsPlayer>().TargetLayer = Build.Cars;
            }
            else if (sub == EnemyGearScript.SubCategory.Mines)
            {
                var mine = Build.Prefab("EnemyMine", typeof(ParticleSystem));
                Build.Box(mine, Vector3.zero, new Vector3(3, 2, 3), true);
                var drop = mine.AddComponent<EnemyGearDrop>();
                // The cast drops any fractional part of the damage.
                drop.damage = (int)damage;
                drop.persistence = 8;
                drop.explosion = true;
                g.particle = mine;
            }
            else
            {
                g.particle = Build.Go("Particle", gear.transform, typeof(ParticleSystem));
            }
            g.secondParticle = Build.Go("SecondParticle", gear.transform, typeof(ParticleSystem));
            return gear;
        }

        /// <summary>The pedestrian: its graphics stand in for the car body (no "CarMesh").</summary>
        static void Pedestrian(GameObject car, EnemyCar enemy)
        {
            var graphics = Build.Go("Graphics", car.transform, typeof(MeshRenderer));
            graphics.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material("Man");
            enemy.Renderer = graphics.GetComponent<MeshRenderer>();
            enemy.TeleportDistance = 150;
            var man = car.AddComponent<Man>();
            man.Car = enemy;
            man.Graphics = graphics;
            man.Death = Build.Add<AudioSource>("Death", car.transform);
            man.Death.clip = Blank.Clip("Scream");
            // This is read before the trigger box below is added, so the only BoxCollider on the
            // car is CarBody's solid one.
            man.PhysicCollider = car.GetComponent<BoxCollider>();
            Build.Box(car, new Vector3(0, 0.9f, 0), new Vector3(2.5f, 1.8f, 2.5f), true); // hit by a car (Man.OnTriggerEnter)
        }

        /// <summary>The helicopter flies after the player (FlyingVeichle) and drops barrels (DropItem).</summary>
        static void Helicopter(GameObject car, EnemyCar enemy)
        {
            // The helicopter's graphics float 8 m above the body that drives on the ground.
            var graphics = Build.Go("Graphics", car.transform, new Vector3(0, 8, 0), typeof(MeshRenderer));
            graphics.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material("Helicopter");
            enemy.Renderer = graphics.GetComponent<MeshRenderer>();
            var fly = car.AddComponent<FlyingVeichle>();
            fly.Agent = Build.Add<NavMeshAgent>("Agent", car.transform);
            fly.Agent.speed = 30;
            fly.Rigidbody = car.GetComponent<Rigidbody>();
            fly.Graphics = graphics;
            fly.Force = 30000;
            var drop = car.AddComponent<DropItem>();
            drop.ItemToDrop = DropItem.Item.HelicopterBarrel;
            // The barrel carries HelicopterBarrel as its Item, matching ItemToDrop above.
            drop.Prefab = Barrel("HelicopterBarrel", DropItem.Item.HelicopterBarrel, 40);
        }

        /// <summary>The oil cans a gift car sheds when hit: physical Cash.</summary>
        public static GameObject GiftCash()
        {
            var cash = Build.Prefab("GiftOil", typeof(Rigidbody), typeof(MeshRenderer));
            cash.GetComponent<MeshRenderer>().sharedMaterial = Blank.Material("Oil");
            cash.AddComponent<SphereCollider>().isTrigger = true;
            var c = cash.AddComponent<Cash>();
            c.PhysicalCash = true;
            c.Renderer = cash.GetComponent<MeshRenderer>();
            // The mask has only the player cars' layer bit set.
            c.InteractionMask = 1 << Build.Cars;
            return cash;
        }
    }
}
