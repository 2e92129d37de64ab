/*
 * Drives the car over the level's pickups and obstacles and checks their effects on cash, saved
 * prefs, oil count and damage. It then checks that GameManager.ItemsSetup and
 * DestructibleManager.ResetDestructiblesPos restore those items for another run. A third test
 * drives through acid in Desert and ice in Winter, checking that damage and wheel grip change only
 * while the car is inside. Each test starts from Boot.StartRun, so the run is already under way
 * when the car moves.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class PickupTests
    {
        [Fact]
        public void CarCollectsBreaksAndPushesObjectsAndTheyComeBackForTheNextRun()
        {
            Boot.StartRun();
            var gm = GameManager.Instance;
            var car = CarScript.Instance;
            int oil = UnlockableManager.Instance.oilCollected;
            gm.plusCashForBarrel = 4;
            var cash = Object.FindObjectOfType<Cash>();
            // Taking the cash adds 5 to the player's cash, the on-screen text, the saved
            // PlayerCash pref and the oil total.
            Boot.DriveTo(cash.transform.position);
            Assert.False(cash.gameObject.activeSelf);
            Assert.Equal(5, gm.playerCash);
            Assert.Equal("5", InGameScreen.Instance.cashTxt.text);
            Assert.Equal(5, PlayerPrefs.GetInt("PlayerCash"));
            Assert.Equal(oil + 5, UnlockableManager.Instance.oilCollected);

            var fence = Object.FindObjectOfType<Destructible>();
            Boot.DriveTo(fence.transform.position);
            Assert.False(fence.gameObject.activeSelf);
            var barrel = Object.FindObjectOfType<Explosive>();
            Boot.DriveTo(barrel.transform.position);
            Assert.False(barrel.gameObject.activeSelf);
            // Total damage equals one barrel's damage, so the cash and the fence together added
            // none.
            Assert.Equal(GameParams.barrelDamage, gm.carDamage);
            var crate = Object.FindObjectOfType<PhysicalObject>();
            var crateAt = crate.transform.position;
            // The hit is delivered straight to the two colliders; it turns the crate's rigidbody
            // from kinematic to simulated.
            Physics.DeliverCollision(car.GetComponent<Collider>(), crate.GetComponent<Collider>());
            Assert.False(crate.Rigidbody.isKinematic);

            // The crane drops a barrel at once; it explodes when its time is up and is gone.
            var dropped = GameObject.Find("DroppedItems").transform.GetChild(0).gameObject;
            EngineLoop.Run(4.2f);
            Assert.True(dropped == null);

            // The gift car sheds one oil can per 10 damage; the car picks them up.
            EnemyManager.Instance.InstantiateEnemy(EnemyManager.Enemy.GiftCar, car.transform.position + new Vector3(0, 0, 30), Quaternion.identity);
            EngineLoop.Frame();
            // At one can per 10 damage, 25 damage yields two cans, counted below among active
            // physical Cash objects.
            EnemyManager.Instance.activeEnemyCars.Last().AddDamage(25);
            EngineLoop.Run(0.5f);
            var gifts = Object.FindObjectsOfType<Cash>().Where(c => c.PhysicalCash && c.gameObject.activeInHierarchy).ToArray();
            Assert.Equal(2, gifts.Length);
            bool giftTaken = false;
            Cash.GiftCashObtained += () => giftTaken = true;
            Boot.DriveTo(gifts[0].transform.position);
            Assert.True(giftTaken);

            // Lifting the crate first shows that ItemsSetup puts it back at its first position,
            // not just back to kinematic.
            crate.transform.position += Vector3.up;
            gm.ItemsSetup();
            Assert.True(cash.gameObject.activeSelf && fence.gameObject.activeSelf && barrel.gameObject.activeSelf);
            Assert.True(crate.Rigidbody.isKinematic);
            Assert.Equal(crateAt, crate.transform.position);
        }

        [Fact]
        public void BarrelHitByAnEnemyExplodesAndDestructibleManagerPutsItBack()
        {
            Boot.StartRun();
            // The enemy is spawned on the barrel, so 0.1 s is enough for the hit, and the barrel's
            // damage goes to that enemy.
            var barrel = Object.FindObjectOfType<Explosive>();
            var at = barrel.transform.position;
            EnemyManager.Instance.InstantiateEnemy(EnemyManager.Enemy.CommonA, at, Quaternion.identity);
            var enemy = EnemyManager.Instance.activeEnemyCars[0];
            EngineLoop.Run(0.1f);
            Assert.False(barrel.gameObject.activeSelf);
            Assert.Equal(GameParams.barrelDamage, enemy.CarDamage);

            // Moving the barrel to the origin shows that the reset both re-enables it and restores
            // its first position.
            barrel.transform.position = Vector3.zero;
            DestructibleManager.Instance.ResetDestructiblesPos();
            Assert.True(barrel.gameObject.activeSelf);
            Assert.Equal(at, barrel.transform.position);
        }

        [Fact]
        public void AcidBurnsEachSecondAndIceTakesTheGripOnlyWhileInside()
        {
            Boot.StartRun();
            var gm = GameManager.Instance;
            var acid = Object.FindObjectOfType<AcidPool>().transform.position;
            // 2.1 s in the acid gives two burns, one per full second. The next 1.5 s, spent 30
            // units away, adds nothing.
            Boot.DriveTo(acid, 2.1f);
            Assert.Equal(2 * GameParams.acidPoolDamage, gm.carDamage);
            Boot.DriveTo(acid + new Vector3(30, 0, 0), 1.5f);
            Assert.Equal(2 * GameParams.acidPoolDamage, gm.carDamage);

            gm.ChangeScene(GameManager.GameScene.Winter);
            // After the scene change, the in-game screen is awaited for up to 5 s before the start
            // button is clicked.
            Assert.True(Example.GameScenes.RunUntil(() => ScreenManager.Instance.currentScreen.screenType == GameScreens.InGame, 5));
            EventSystem.Click(GameObject.Find("StartButton"));
            var controller = CarScript.Instance.CarController;
            // The first wheel's sideways stiffness is read before the ice, so the later checks
            // compare against the car's normal grip.
            float grip = controller.m_WheelColliders[0].sidewaysFriction.stiffness;
            var ice = Object.FindObjectOfType<IcePool>().transform.position;
            Boot.DriveTo(ice);
            Assert.True(controller.IsOnIce);
            Assert.True(controller.m_WheelColliders[0].sidewaysFriction.stiffness < grip);
            Boot.DriveTo(ice + new Vector3(0, 0, 30));
            Assert.False(controller.IsOnIce);
            Assert.Equal(grip, controller.m_WheelColliders[0].sidewaysFriction.stiffness);
        }
    }
}
