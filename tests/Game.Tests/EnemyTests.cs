/*
 * Exercises enemy cars, spawners, pedestrians, the helicopter and the worm inside a booted run,
 * advancing simulated time with EngineLoop.Run, EngineLoop.Frame and GameScenes.RunUntil and then
 * asserting on game state. Every test begins with StartRun, which boots a fresh run, deactivates
 * the player's active gear so it takes no part, and, unless asked to drive, holds the player car
 * still. Collisions are injected directly with Physics.DeliverCollision. Before long waits,
 * several tests reset the car's carBlockedCounter, because a held car would otherwise count as
 * blocked and end the run.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

namespace Game.Tests
{
    public class EnemyTests
    {
        /// <summary>Starts a run with the player's gear off and its car held still (unless driving).</summary>
        static CarScript StartRun(bool drive = false)
        {
            Boot.StartRun();
            var car = CarScript.Instance;
            GameManager.Instance.activeGear.SetActive(false);
            if (!drive) Hold(car);
            return car;
        }

        /// <summary>
        /// Makes the car kinematic and zeroes its velocity, so physics no longer moves it and tests
        /// can place cars by transform alone.
        /// </summary>
        static void Hold(CarScript car)
        {
            car.Rigidbody.isKinematic = true;
            car.Rigidbody.velocity = Vector3.zero;
        }

        [Fact]
        public void EnemySpawnsNearThePlayerChasesShootsSmokesExplodesAndIsRecycled()
        {
            var car = StartRun();
            var gm = GameManager.Instance;
            var em = EnemyManager.Instance;
            // Spawning is not immediate: the enemy only shows up in activeEnemyCars after frames
            // pass, hence the wait of up to 3 s.
            em.SpawnEnemy(EnemyManager.Enemy.DeathBuggy);
            System.Predicate<EnemyCar> buggy = e => e.carId == EnemyManager.Enemy.DeathBuggy;
            Assert.True(GameScenes.RunUntil(() => em.activeEnemyCars.Exists(buggy), 3f));
            var enemy = em.activeEnemyCars.Find(buggy);
            float d = Vector3.Distance(enemy.transform.position, car.transform.position);
            // The spawn point must lie between 50 and 140 m from the player.
            Assert.InRange(d, 50f, 140f);

            // Beside the player, facing its way: the AI steers toward it.
            enemy.transform.position = car.transform.position + car.transform.right * 30;
            enemy.transform.rotation = car.transform.rotation;
            enemy.Rigidbody.velocity = Vector3.zero;
            // The enemy sits 30 m to the player's right and faces the same way, so steering toward
            // the player means turning left. Unity gives a left turn a negative steerAngle, which
            // is what the front wheel must show after 0.1 s.
            EngineLoop.Run(0.1f);
            Assert.True(enemy.CarController.m_WheelColliders[0].steerAngle < 0);

            // Held there, its SMG cools down and then hits the player.
            enemy.Rigidbody.isKinematic = true;
            car.carBlockedCounter = 0; // held, the car would soon count as blocked and end the run
            EngineLoop.Run(4.5f);
            Assert.True(gm.carDamage > 0);

            // Rammed by the player: damage, white smoke, then the explosion pays its score.
            var smoke = enemy.transform.Find("CarWhiteSmoke(Clone)").GetComponent<ParticleSystem>();
            // The score is taken before the rams so that the explosion's payout can be checked as
            // a difference.
            int score = gm.playerScore;
            car.Rigidbody.velocity = car.transform.forward * 20;
            // The player moves at 20 m/s into the enemy. Each delivered collision adds 30 damage,
            // which matches the 30 per contact traced in the next test, so two rams give 60.
            for (int i = 0; i < 2; i++) Physics.DeliverCollision(enemy.Collider, car.GetComponent<Collider>());
            Assert.Equal(60, enemy.CarDamage);
            // At 60 damage the enemy is hurt enough to smoke but still alive, so the death
            // threshold lies above 60.
            Assert.True(smoke.emission.enabled && !enemy.IsDead);
            while (!enemy.IsDead) Physics.DeliverCollision(enemy.Collider, car.GetComponent<Collider>());
            // The kill pays exactly 55 points.
            Assert.Equal(score + 55, gm.playerScore);
            // Within 12 s the dead enemy's object is deactivated and it leaves activeEnemyCars,
            // which is how the manager recycles it.
            Assert.True(GameScenes.RunUntil(() => !enemy.gameObject.activeSelf, 12f));
            Assert.DoesNotContain(enemy, em.activeEnemyCars);
        }

        [Fact]
        public void AnEnemyRammingTheHeldCarIsHurtOnceByThePhysicsStep()
        {
            var car = StartRun();
            var em = EnemyManager.Instance;
            // InstantiateEnemy appends to activeEnemyCars, so the new enemy is the last element.
            em.InstantiateEnemy(EnemyManager.Enemy.CommonA, car.transform.position + car.transform.right * 30, car.transform.rotation);
            var enemy = em.activeEnemyCars[em.activeEnemyCars.Count - 1];
            EngineLoop.Frame();

            // Just behind the car, driving into it: the physics step finds the contact and stops it there.
            enemy.transform.position = car.transform.position - car.transform.forward * 4.5f;
            enemy.Rigidbody.velocity = car.transform.forward * 20;
            EngineLoop.Frame();
            Assert.Equal(30, enemy.CarDamage); // (relative speed 20 + carBaseDamage 0) × 1.5 t
            // Another 0.1 s of frames must leave the damage at 30. The contact that stopped the
            // enemy is counted only once.
            EngineLoop.Run(0.1f);
            Assert.Equal(30, enemy.CarDamage);
        }

        [Fact]
        public void AGearThatSearchedLongCoolsDownFullyWarnsInItsLastSecondAndFiresAtAHighFrameRate()
        {
            var car = StartRun();
            // A DeathBuggy 60 m to the right, held still, out of range of the player.
            var enemy = GearTests.Enemy(EnemyManager.Enemy.DeathBuggy, car, 0, 60);
            var gear = enemy._enemyGear.GetComponent<EnemyGearScript>();
            gear.gearRate = EnemyGearScript.GearRate.Permanent;
            // A 5 ms step runs 200 frames per simulated second. The finally block restores the
            // usual 0.02 s step so other tests keep their timing.
            EngineLoop.FrameStep = 0.005f;
            try
            {
                EngineLoop.Run(3.5f); // out of range, searching for longer than its cooldown of 3 s
                enemy.transform.position = car.transform.position + car.transform.right * 30;
                car.carBlockedCounter = 0;
                // 1.5 s after moving into range, the gear has neither fired nor lit its warning
                // particle.
                EngineLoop.Run(1.5f);
                Assert.Equal(0, GameManager.Instance.carDamage);
                Assert.False(gear.secondParticle.activeSelf);
                // By 2.5 s in range it is inside the last second of its 3 s cooldown, so the
                // warning particle must be on.
                EngineLoop.Run(1f);
                Assert.True(gear.secondParticle.activeSelf);
                car.carBlockedCounter = 0;
                EngineLoop.Run(1f); // one volley at 3 s, then the next cooldown
                // Player damage equals exactly one gear.damage, so even at 200 frames a second the
                // gear fired a single volley.
                Assert.Equal(gear.damage, GameManager.Instance.carDamage);
                Assert.False(gear.secondParticle.activeSelf);
            }
            finally { EngineLoop.FrameStep = 0.02f; }
        }

        [Fact]
        public void SlipsStopsAndADeadlyContactTakeTheEnemyOnlyAsFarAsMeant()
        {
            var car = StartRun();
            // A CommonA 30 m to the player's right.
            var enemy = GearTests.Enemy(EnemyManager.Enemy.CommonA, car, 0, 30);

            // Two oil slips a second apart: the drag comes back after both.
            var oil = ItemManager.Instance.gearMesh[10].GetComponent<GearScript>().particle;
            // The two drops are a second apart, so their slips overlap. 3 s after the second drop,
            // the angular drag must be back at 0.05.
            Object.Instantiate(oil, enemy.transform.position, Quaternion.identity);
            EngineLoop.Run(1f);
            Object.Instantiate(oil, enemy.transform.position, Quaternion.identity);
            EngineLoop.Run(3f);
            Assert.Equal(0.05f, enemy.Rigidbody.angularDrag);

            // Rammed by the slow car it stops for a second, and so again on the next ram.
            car.carBlockedCounter = 0; // held, the car would soon count as blocked and end the run
            // 1.5 s after one ram the constraints are cleared again, so the stop lasts less than
            // that.
            Physics.DeliverCollision(enemy.Collider, car.GetComponent<Collider>());
            EngineLoop.Run(1.5f);
            Assert.Equal(RigidbodyConstraints.None, enemy.Rigidbody.constraints);
            // 0.5 s after a second ram the enemy is constrained again: each ram stops it anew.
            Physics.DeliverCollision(enemy.Collider, car.GetComponent<Collider>());
            EngineLoop.Run(0.5f);
            Assert.NotEqual(RigidbodyConstraints.None, enemy.Rigidbody.constraints);

            // A Gargantua (it keeps its collider when it dies) against a deadly wall dies once.
            var giant = GearTests.Enemy(EnemyManager.Enemy.Gargantua, car, 0, -40);
            // Made non-kinematic so that it can move into the wall.
            giant.Rigidbody.isKinematic = false;
            int deaths = 0;
            giant.OnDeath += () => deaths++;
            // The wall is tagged Deadly, placed 3 m ahead of the Gargantua with its rotation, and
            // given a 10 × 2 × 2 box raised 1 m.
            var wall = new GameObject("DeadlyWall") { tag = "Deadly" };
            wall.transform.position = giant.transform.position + giant.transform.forward * 3;
            wall.transform.rotation = giant.transform.rotation;
            Build.Box(wall, new Vector3(0, 1, 0), new Vector3(10, 2, 2));
            EngineLoop.Run(0.3f);
            Assert.True(giant.IsDead);
            // OnDeath must have fired exactly once, even though the dead Gargantua keeps touching
            // the wall.
            Assert.Equal(1, deaths);
        }

        [Fact]
        public void APlainTriggerSpawnerLeavesTheSpawnOnceTriggerItsAmbush()
        {
            var car = StartRun(true);
            var em = EnemyManager.Instance;
            // A copy of the scene's EnemyTriggerSpawner is placed at z 80 with SpawnOnce off,
            // while the scene's own spawner stays where it was.
            var plain = Object.Instantiate(GameObject.Find("EnemyTriggerSpawner"), new Vector3(0, 0, 80), Quaternion.identity);
            plain.GetComponent<EnemyTriggerSpawner>().SpawnOnce = false;
            System.Predicate<EnemyCar> commonB = e => e.carId == EnemyManager.Enemy.CommonB;
            Boot.DriveTo(new Vector3(0, 0, 80));
            // Crossing the copy at z 80 spawns two CommonB. Driving on to z 150 crosses the
            // scene's own spawner, which the next test also finds there, and two more appear,
            // making 4.
            Assert.Equal(2, em.activeEnemyCars.FindAll(commonB).Count);
            Boot.DriveTo(new Vector3(0, 0, 150));
            Assert.Equal(4, em.activeEnemyCars.FindAll(commonB).Count);
        }

        [Fact]
        public void SpawnersPedestriansAndTheHelicopter()
        {
            var car = StartRun(true);
            var em = EnemyManager.Instance;
            car.transform.position = new Vector3(0, 0, 150);
            EngineLoop.Run(0.1f);
            Assert.Equal(2, em.activeEnemyCars.FindAll(e => e.carId == EnemyManager.Enemy.CommonB).Count);
            // Seeding Unity's random generator makes the wait for a CommonA spawn repeatable.
            Random.InitState(1);
            Assert.True(GameScenes.RunUntil(() => em.activeEnemyCars.Exists(e => e.carId == EnemyManager.Enemy.CommonA), 100f));
            Hold(car);

            // InstantiateEnemy also places pedestrians. The Man component sits on the same object
            // as the enemy entry taken from the end of the list.
            em.InstantiateEnemy(EnemyManager.Enemy.Man, car.transform.position + car.transform.forward * 10, Quaternion.identity);
            var man = em.activeEnemyCars[em.activeEnemyCars.Count - 1].GetComponent<Man>();
            EngineLoop.Frame();
            // Moving the car onto the man for one frame kills him: his graphics are hidden and his
            // death effect plays.
            car.transform.position = man.transform.position;
            EngineLoop.Frame();
            Assert.True(man.Car.IsDead);
            Assert.False(man.Graphics.activeSelf);
            Assert.True(man.Death.isPlaying);

            // Spawned 60 m to the side, the helicopter must close to within 20 m in 3 s.
            em.InstantiateEnemy(EnemyManager.Enemy.Helicopter, car.transform.position + new Vector3(60, 0, 0), Quaternion.identity);
            var heli = em.activeEnemyCars[em.activeEnemyCars.Count - 1];
            EngineLoop.Run(3f);
            Assert.True(Vector3.Distance(heli.transform.position, car.transform.position) < 20);
        }

        [Fact]
        public void WormWaitsFollowsAttacksAndEndsItsAttack()
        {
            var car = StartRun();
            // The worm already exists in the scene and is found by type.
            var worm = Object.FindObjectOfType<Worm>();
            car.transform.position = new Vector3(-150, 0, -100);
            EngineLoop.Run(1f);
            // While waiting, the worm's collider is a trigger.
            Assert.True(worm.Collider.isTrigger);
            // Raising playerStars to 3 makes the worm follow the player, which shows as a solid
            // collider within 1 s, and its trail clip plays on the next frame.
            GameManager.Instance.playerStars = 3;
            Assert.True(GameScenes.RunUntil(() => !worm.Collider.isTrigger, 1f));
            EngineLoop.Frame();
            Assert.True(worm.TrailClip.isPlaying);
            // The attack shows as the deadly trigger being enabled while the graphics are visible.
            Assert.True(GameScenes.RunUntil(() => worm.DeadlyTrigger.TriggerEnabled, 15f));
            Assert.True(worm.Graphics.gameObject.activeSelf);
            // Within 5 s the collider must be solid again, with the deadly trigger and the
            // graphics both off, which is the state that ends the attack.
            Assert.True(GameScenes.RunUntil(() => !worm.Collider.isTrigger, 5f));
            Assert.False(worm.DeadlyTrigger.TriggerEnabled || worm.Graphics.gameObject.activeSelf);
        }
    }
}
