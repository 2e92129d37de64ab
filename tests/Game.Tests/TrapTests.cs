/*
 * Follows a started run as enemies, traps and areas react to the car. A spawned enemy raises the
 * drum volume. The wall trap rises behind the car, and TrapManager lowers it and rebuilds the
 * barrel trap. The pit kills an enemy and reports which kind. Road and acid areas feed
 * CarStatusUpdate. Falling into the pit ends the run. The fire trap is stepped through its states,
 * checking that the car takes acid-pool damage once while the fire is on and none after it turns
 * off.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TrapTests
    {
        [Fact]
        public void TrapsAreasAndDrumsReactToTheCarAndEnemiesThroughARun()
        {
            // StartRun boots to the pre-start menu, clicks StartButton and runs 0.2 s.
            Boot.StartRun();
            var car = CarScript.Instance;
            var drums = TribalDrumsManager.Instance.drums;
            Assert.True(drums.isPlaying);
            // The drums already play at start, but quietly, with no enemy near.
            Assert.True(drums.volume < 0.1f);
            EnemyManager.Instance.InstantiateEnemy(EnemyManager.Enemy.CommonA, car.transform.position + new Vector3(25, 0, 0), Quaternion.identity);
            EngineLoop.Run(0.3f);
            Assert.InRange(drums.volume, 0.1f, 0.5f); // eased toward the enemy's closeness
            EngineLoop.Run(1.5f);
            Assert.True(drums.volume > 0.7f);

            // A wall rises once the car has passed its trap; TrapManager sinks it and rebuilds the barrel trap.
            var wall = Object.FindObjectOfType<WallTrap>();
            // Passing over the trap first, then stopping 20 units beyond it for 1.2 s, leaves the
            // wall raised to local y 0.
            Boot.DriveTo(wall.transform.position);
            Boot.DriveTo(wall.transform.position + new Vector3(0, 0, 20), 1.2f);
            Assert.Equal(0, wall.wall.transform.localPosition.y);
            var barrelTrap = Object.FindObjectOfType<BarrelTrap>();
            var trapAt = barrelTrap.transform.position;
            // GetAllTraps comes before RestoreTraps, which resets the traps it collected.
            TrapManager.Instance.GetAllTraps();
            TrapManager.Instance.RestoreTraps();
            Assert.Equal(-wall.wallHeight, wall.wall.transform.localPosition.y);
            // The old barrel trap compares equal to null once destroyed. Its replacement is found
            // only after one more frame.
            Assert.True(barrelTrap == null);
            EngineLoop.Frame();
            var newTrap = Object.FindObjectOfType<BarrelTrap>();
            Assert.Equal(trapAt, newTrap.transform.position);
            Assert.NotNull(newTrap.platform.GetComponent<HingeJoint>());
            var hingeAt = trapAt + new Vector3(-2.462186f, 1.903641f, -0.6582329f);
            // The rebuilt hinge's connected anchor must match the fixed offset from the trap's
            // position to within 0.001.
            Assert.True(Vector3.Distance(hingeAt, newTrap.platform.GetComponent<HingeJoint>().connectedAnchor) < 0.001f);

            // The pit kills an enemy inside it and says which one.
            var pit = GameObject.Find("DeadlyPit");
            EnemyManager.Enemy? killed = null;
            pit.GetComponent<DeadlyTrigger>().EnemyCarDestroyed += e => killed = e;
            // Zero seconds are run here, so the car is placed 40 units past the pit and 2 up
            // without stepping physics.
            Boot.DriveTo(pit.transform.position + new Vector3(0, 2, 40), 0);
            EnemyManager.Instance.InstantiateEnemy(EnemyManager.Enemy.CommonB, pit.transform.position, Quaternion.identity);
            // Last() is the enemy just spawned.
            var enemy = EnemyManager.Instance.activeEnemyCars.Last();
            EngineLoop.Run(0.1f);
            Assert.True(enemy.IsDead);
            Assert.Equal(EnemyManager.Enemy.CommonB, killed);

            // The road area marks the car; the status update reports offroad and the toxic zone.
            var status = new CarScript.CarStatusUpdateData();
            // Each event's flags are copied into status, so it holds the latest report.
            CarScript.CarStatusUpdate += d => status = new CarScript.CarStatusUpdateData { IsOffroad = d.IsOffroad, IsInToxicArea = d.IsInToxicArea };
            var road = GameObject.Find("Road").GetComponent<AreaTrigger>();
            Boot.DriveTo(GameObject.Find("AcidPool").transform.position);
            // In the acid pool both flags are set and the road is untriggered. At (0, 0, 100) all
            // three flip.
            Assert.True(status.IsInToxicArea && status.IsOffroad && !road.AreaTriggered);
            Boot.DriveTo(new Vector3(0, 0, 100));
            Assert.True(road.AreaTriggered && !status.IsOffroad && !status.IsInToxicArea);

            // The car falls into the pit: the run ends and the drums stop.
            Boot.DriveTo(pit.transform.position, 1.5f);
            // Damage of 10000 or more is what the test takes as the run's end by falling.
            Assert.True(GameManager.Instance.carDamage >= 10000);
            Assert.False(drums.isPlaying);
        }

        [Fact]
        public void FireTrapCyclesAndBurnsTheCarOnlyWhileOn()
        {
            Boot.StartRun();
            var trap = Object.FindObjectOfType<FireTrap>();
            var collider = trap.GetComponent<Collider>();
            // Within 4 s the trap must reach TurningOn while its collider is still off and the
            // light is at 4.
            Assert.True(GameScenes.RunUntil(() => trap.state == FireTrap.TrapState.TurningOn, 4));
            Assert.False(collider.enabled);
            Assert.Equal(4, trap.fireLight.intensity, 2);
            Assert.True(GameScenes.RunUntil(() => trap.state == FireTrap.TrapState.On, 1.1f));
            Assert.True(collider.enabled);

            // A full 1.1 s on the lit trap adds exactly one acidPoolDamage, not one per frame.
            Boot.DriveTo(trap.transform.position, 1.1f);
            Assert.Equal(GameParams.acidPoolDamage, GameManager.Instance.carDamage);
            Assert.True(GameScenes.RunUntil(() => trap.state == FireTrap.TrapState.Off, 2));
            // Once the trap is Off, the car no longer counts as inside the acid pool.
            Assert.False(CarScript.Instance.insideAcidPool);
            EngineLoop.Run(1);
            // Another second near the unlit trap adds no damage.
            Assert.Equal(GameParams.acidPoolDamage, GameManager.Instance.carDamage);
        }
    }
}
