/*
 * Tests the player's gear: the default SMG, item effects spawned from ItemManager.gearMesh by
 * index, and gears chosen through a prefs file. StartRun boots a run, optionally from a prefs path
 * made by GearPrefs, and holds the player car kinematic while leaving its gear active. Enemy
 * places an enemy through EnemyManager relative to the car, holds it kinematic and runs one frame;
 * EnemyTests uses it too. Each test then advances simulated time and checks damage, status or car
 * stats.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GearTests
    {
        static CarScript StartRun(string prefs = null)
        {
            Boot.StartRun(prefs);
            CarScript.Instance.Rigidbody.isKinematic = true;
            return CarScript.Instance;
        }

        /// <summary>An enemy placed by EnemyManager ahead of the car (and to its right), held still.</summary>
        internal static EnemyCar Enemy(EnemyManager.Enemy id, CarScript car, float ahead, float right = 0)
        {
            // The enemy is placed `ahead` metres along the car's forward and `right` metres along
            // its right, with the car's rotation.
            EnemyManager.Instance.InstantiateEnemy(id, car.transform.position + car.transform.forward * ahead + car.transform.right * right, car.transform.rotation);
            // InstantiateEnemy appends to activeEnemyCars, so the last element is the new enemy.
            var enemy = EnemyManager.Instance.activeEnemyCars[EnemyManager.Instance.activeEnemyCars.Count - 1];
            enemy.Rigidbody.isKinematic = true;
            EngineLoop.Frame();
            return enemy;
        }

        [Fact]
        public void GearFiresAtTheClosestEnemyAndDropsAndProjectilesHitOnContact()
        {
            var car = StartRun();
            var gear = GameManager.Instance.activeGear.GetComponent<GearScript>();
            // The default gear is an SMG mounted under SocketsParent, within 1 cm of socket 5.
            Assert.Equal(GearScript.SubCategory.SMG, gear.subCategory);
            Assert.Same(car.SocketsParent, gear.transform.parent);
            Assert.True(Vector3.Distance(car.sockets[5].position, gear.transform.position) < 0.01f);

            // With a CommonA at 12 m and a CommonB at 30 m, the gear targets the nearer one. After
            // 3 s that one has taken at least one hit and the far one none.
            var near = Enemy(EnemyManager.Enemy.CommonA, car, 12);
            var far = Enemy(EnemyManager.Enemy.CommonB, car, 30);
            EngineLoop.Run(3f);
            Assert.Same(near.gameObject, gear.target);
            Assert.True(near.CarDamage >= gear.damage);
            Assert.Equal(0, far.CarDamage);

            // The oil drop confuses, the mine damages, the rocket and the barrel explode on the far car.
            var items = ItemManager.Instance.gearMesh;
            // Index 10 is the oil drop: within 0.1 s the far car's AI is confused.
            Object.Instantiate(items[10].GetComponent<GearScript>().particle, far.transform.position, Quaternion.identity);
            EngineLoop.Run(0.1f);
            Assert.True(far.CarAIControl.confused);
            float before = far.CarDamage;
            // Index 12 is dropped on the far car, and index 7 is placed 5 m behind it, 1 m up,
            // facing along the car.
            Object.Instantiate(items[12].GetComponent<GearScript>().particle, far.transform.position, Quaternion.identity);
            Object.Instantiate(items[7].GetComponent<GearScript>().particle, far.transform.position + Vector3.up - car.transform.forward * 5, car.transform.rotation);
            EngineLoop.Run(0.5f);
            // Together these two add exactly 70 (50 + 20) to the far car's damage.
            Assert.Equal(before + 50 + 20, far.CarDamage);
            // The barrel from index 13 starts 3 m above the far car. A delivered collision makes
            // it add at least 60 more.
            var barrel = Object.Instantiate(items[13].GetComponent<GearScript>().particle, far.transform.position + Vector3.up * 3, Quaternion.identity);
            Physics.DeliverCollision(barrel.GetComponent<Collider>(), far.Collider);
            Assert.True(far.CarDamage >= before + 50 + 20 + 60);
        }

        [Fact]
        public void ARocketPushesTheCarItHitsAwayFromTheBlast()
        {
            var car = StartRun();
            var enemy = Enemy(EnemyManager.Enemy.CommonA, car, 30);
            // The enemy is made non-kinematic and at rest so that any velocity after the hit comes
            // from the blast.
            enemy.Rigidbody.isKinematic = false;
            enemy.Rigidbody.velocity = Vector3.zero;
            var rocket = Object.Instantiate(ItemManager.Instance.gearMesh[7].GetComponent<GearScript>().particle, enemy.transform.position - car.transform.forward * 3, car.transform.rotation);
            Physics.DeliverTrigger(rocket.GetComponent<Collider>(), enemy.Collider);
            EngineLoop.Frame();
            // A frame after the trigger contact, the enemy moves faster than 10 m/s along the
            // direction the rocket flew, away from where it came from.
            Assert.True(Vector3.Dot(enemy.Rigidbody.velocity, car.transform.forward) > 10f);
        }

        static string GearPrefs(int gear)
        {
            // Each call points PlayerPrefs at a new file, so the ActiveGear value written here is
            // the only saved setting. The saved path is returned for Boot.StartRun.
            PlayerPrefs.FilePath = Boot.NewPrefsPath();
            PlayerPrefs.SetInt("ActiveGear", gear);
            PlayerPrefs.Save();
            return PlayerPrefs.FilePath;
        }

        [Fact]
        public void RocketsFlyLevelIntoTheCarsTheyAreAimedAt()
        {
            // Gear 7, the same index as the rocket item, against a PeaceBringer 15 m ahead.
            var car = StartRun(GearPrefs(7));
            var enemy = Enemy(EnemyManager.Enemy.PeaceBringer, car, 15);
            // Both rockets fly level at the gear's height plus 0.75 m, into the other's body.
            EngineLoop.Run(4f);
            Assert.True(enemy.CarDamage >= 40);
            Assert.True(GameManager.Instance.carDamage >= 20);
        }

        [Fact]
        public void EmpSavesABustedRunOnceAndNuclearBlastsOnWasted()
        {
            var car = StartRun(GearPrefs(14));
            var enemy = Enemy(EnemyManager.Enemy.CommonA, car, 6);
            // The first bust is absorbed: the run stays During, and the enemy 6 m away takes 60
            // damage.
            GameManager.TriggerBusted();
            Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
            Assert.Equal(60, enemy.CarDamage);
            // A second bust ends the run, so the save works only once.
            GameManager.TriggerBusted();
            Assert.Equal(GameManager.GameStatus.Finish, GameManager.gameStatus);

            car = StartRun(GearPrefs(16));
            enemy = Enemy(EnemyManager.Enemy.CommonA, car, 6);
            // Pushing carDamage just past carMaxDamage wastes the car. Within 0.1 s the run is
            // finished and the nearby enemy is dead.
            GameManager.Instance.carDamage = GameManager.Instance.carMaxDamage + 1;
            EngineLoop.Run(0.1f);
            Assert.Equal(GameManager.GameStatus.Finish, GameManager.gameStatus);
            Assert.True(enemy.IsDead);
        }

        [Fact]
        public void NytroBoostsTheHitEnemyStunnerStunsNearEnemiesAndArmorKitChangesTheCarStats()
        {
            var car = StartRun(GearPrefs(18));
            var nitro = GameManager.Instance.activeGear.GetComponent<GearScript>().optionalParticle.GetComponent<ParticleSystem>();
            float duration = nitro.main.duration;
            // The enemy 12 m ahead is hit within 3 s and gets nitro.
            var enemy = Enemy(EnemyManager.Enemy.CommonA, car, 12);
            EngineLoop.Run(3f);
            Assert.True(enemy.nitroEnabled);
            Assert.Equal(duration, nitro.main.duration); // the prefab keeps its own; the car's copy lasts the nitro time
            Assert.Equal(3f, enemy.transform.Find("NitroParticle(Clone)").GetComponent<ParticleSystem>().main.duration);
            Assert.True(enemy.CarController.m_Topspeed > enemy.normalSpeed);
            Assert.True(enemy.CarController.m_Topspeed < enemy.nitroSpeed); // ramping up, one a second
            // Nitro speed is 1.5 times normal speed.
            Assert.Equal(enemy.normalSpeed * 1.5f, enemy.nitroSpeed);
            // Moving the enemy 60 m further ahead keeps it from being hit again. After 12 s the
            // nitro is over and its top speed is back to normal.
            enemy.transform.position += car.transform.forward * 60;
            EngineLoop.Run(12f);
            Assert.False(enemy.nitroEnabled);
            Assert.Equal(enemy.normalSpeed, enemy.CarController.m_Topspeed);

            car = StartRun(GearPrefs(21));
            enemy = Enemy(EnemyManager.Enemy.CommonA, car, 6);
            // An enemy 6 m away is stunned within 5.2 s.
            EngineLoop.Run(5.2f);
            Assert.True(enemy.stunnedTimer > 0);

            car = StartRun(GearPrefs(22));
            var prefab = ItemManager.Instance.carMesh[0].GetComponent<CarScript>();
            // Against the first car prefab, the kit sets the speed multiplier to 0.9, adds 100
            // resistance and adds 10 base damage.
            Assert.Equal(0.9f, car.CarController.MaxSpeedMultiplier);
            Assert.Equal(prefab.carResistance + 100, car.carResistance);
            Assert.Equal(prefab.carBaseDamage + 10, car.carBaseDamage);

            // The object is created inactive so that CarSocket can be set before Unity runs the
            // component's Awake on activation. On activation the kit parents itself to sockets[3].
            var kit = new GameObject("Kit");
            kit.SetActive(false);
            kit.AddComponent<CarStatsModifierGear>().CarSocket = CarScript.Sockets.RearSocket;
            kit.SetActive(true);
            Assert.Same(car.sockets[3], kit.transform.parent);
        }
    }
}
