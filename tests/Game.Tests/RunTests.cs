/*
 * Covers a whole run. It boots to the pre-start menu and starts by key, touch or the start
 * button's handler, then steers and reverses with touches on the screen's halves. It checks
 * scoring over time, enemy spawns and stars, and endings by damage, blocking or busting. StartRun
 * is shared with other test classes. The Gm and Car properties read the singletons on each use, so
 * they follow the objects of the latest boot. Time moves only through Boot.Run, Boot.DriveTo and
 * GameScenes.RunUntil.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using Example;
using Xunit;

namespace Game.Tests
{
    public class RunTests
    {
        static GameManager Gm => GameManager.Instance;
        static CarScript Car => CarScript.Instance;

        /// <summary>Boots to the pre-start menu and starts the run with the start button's handler.</summary>
        internal static void StartRun()
        {
            Boot.ToPreStart();
            InGameScreen.Instance.StartGame();
            // The extra second lets the started run settle before the caller acts on it.
            Boot.Run(1f);
        }

        /// <summary>
        /// True when any particle system under the car, inactive ones included, has a name starting
        /// with the prefix and emission on; this tells the white and black damage smoke apart.
        /// </summary>
        static bool Emitting(string name) => Car.GetComponentsInChildren<ParticleSystem>(true).Any(p => p.name.StartsWith(name) && p.emission.enabled);

        [Fact]
        public void BootSavesSettingsSpawnsCarAndGearAndShowsThePreStartMenu()
        {
            Boot.ToPreStart();
            // The resolution is saved as width, "x", height, e.g. "1920x1080".
            Assert.Equal(Screen.currentResolution.width + "x" + Screen.currentResolution.height, PlayerPrefs.GetString("ScreenRes"));
            Assert.Equal(1, PlayerPrefs.GetInt("SupportHQ")); // the stand-in's "Android OS 9 / API-28" device meets the HQ bar
            Assert.Equal(0, PlayerPrefs.GetInt("BatterySaver"));
            Assert.Equal("Desert", SceneManager.GetActiveScene().name);

            // The car sits directly under the first root object of scene 0, and the gear somewhere
            // below it. Their prefabs are picked by the ActiveCar and ActiveGear prefs, which
            // default to 0 and 5.
            var root = SceneManager.GetSceneAt(0).GetRootGameObjects()[0].transform;
            Assert.Same(root, Gm.activeCar.transform.parent);
            Assert.Same(root, Gm.activeGear.transform.parent.root);
            Assert.StartsWith(ItemManager.Instance.carMesh[PlayerPrefs.GetInt("ActiveCar", 0)].name, Gm.activeCar.name);
            Assert.StartsWith(ItemManager.Instance.gearMesh[PlayerPrefs.GetInt("ActiveGear", 5)].name, Gm.activeGear.name);
            var at = Car.transform.position;
            // The cross product's magnitude is the car's distance from the line through a spawn
            // point along its forward; under 1 means the car is on that line.
            Assert.Contains(SpawnPoints.Instance.Transforms, t => Vector3.Cross(at - t.position, t.forward).magnitude < 1f); // on its way from the point
            Assert.Same(Car.gameObject, CameraScript.Instance.car);

            var screen = InGameScreen.Instance;
            Assert.True(screen.isActiveAndEnabled && screen.startButtons.activeSelf && !screen.driveInfo.activeSelf);
            // The car drives on through a long wait on the menu, so the run it starts is not taken for blocked.
            Boot.Run(6f);
            Assert.Equal(0, Car.carBlockedCounter);
            screen.StartGame();
            Boot.Run(0.5f);
            Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
            Assert.Equal(0, Gm.carDamage);
        }

        [Fact]
        public void ARunDrivesSteersReversesScoresSpawnsAndRaisesStars()
        {
            Boot.ToPreStart();
            // Holding Up for 0.1 s is enough to start the run from the menu.
            Input.SetKey(KeyCode.UpArrow, true);
            Boot.Run(0.1f);
            Input.ClearAll();
            Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
            Assert.True(Car.started);
            Boot.Run(2f);
            Assert.True(Vector3.Dot(Car.Rigidbody.velocity, Car.transform.forward) > 10f);

            float heading = Car.transform.eulerAngles.y;
            // A stationary touch on the left quarter steers left: the steer angle is negative and
            // the heading falls by more than 10 degrees.
            Input.SetTouches(new Touch { position = new Vector2(Screen.width * 0.25f, 10), phase = TouchPhase.Stationary });
            Boot.Run(0.5f);
            Assert.True(Car.CarController.CurrentSteerAngle < 0);
            Assert.True(Mathf.DeltaAngle(heading, Car.transform.eulerAngles.y) < -10f);

            // A second touch on the right half, held with the left one, puts the car in reverse.
            Input.SetTouches(new Touch { position = new Vector2(Screen.width * 0.25f, 10) }, new Touch { fingerId = 1, position = new Vector2(Screen.width * 0.75f, 10) });
            Boot.Run(0.5f);
            Assert.True(Car.CarUserControl.reverse);
            Input.ClearAll();

            Assert.InRange(Gm.playerScore, 8, 10); // about three points a second for 3.1 s
            Assert.Equal(Gm.playerScore.ToString(), InGameScreen.Instance.scoreTxt.text);
            // Once the score passes 30, a DeathBuggy is active within another second.
            Assert.True(GameScenes.RunUntil(() => Gm.playerScore > 30, 10f));
            Boot.Run(1f);
            Assert.Contains(Object.FindObjectsOfType<EnemyCar>(), e => e.carId == EnemyManager.Enemy.DeathBuggy && e.gameObject.activeInHierarchy);

            // One point over the first grade gives one star and shows the first star object.
            Gm.playerScore = GameParams.starGrades[0] + 1;
            Assert.Equal(1, Gm.playerStars);
            Assert.True(StarSystem.Instance.starObj[0].activeSelf);
        }

        [Fact]
        public void ScoreStopsWhileTheCarIsOffTheNavMesh()
        {
            StartRun();
            int score = Gm.playerScore;
            Boot.Run(1f);
            Assert.True(Gm.playerScore > score); // on the mesh
            // Made kinematic and lifted 5 units, the car leaves the nav mesh. The score is sampled
            // after 2.5 s and must not move over the next second.
            Car.Rigidbody.isKinematic = true;
            Car.transform.position += Vector3.up * 5;
            Boot.Run(2.5f);
            score = Gm.playerScore;
            Boot.Run(1f);
            Assert.Equal(score, Gm.playerScore);
        }

        [Fact]
        public void AFlippedCarGetsItsWheelsBackAndTwoFingersCancelAutoReverseToForward()
        {
            StartRun();
            Car.transform.position += Vector3.up * 5;
            // A 180-degree roll about z turns the car upside down in the air, which disables the
            // wheels. Once upright and back on the ground, they are enabled and all grounded.
            Car.transform.rotation = Quaternion.Euler(0, 0, 180) * Car.transform.rotation;
            Boot.Run(0.1f);
            Assert.False(Car.CarController.WheelsEnabled);
            Car.transform.rotation = Quaternion.Euler(0, Car.transform.eulerAngles.y, 0);
            Boot.DriveTo(Car.transform.position - Vector3.up * 5, 1f);
            Assert.True(Car.CarController.WheelsEnabled && Car.CarController.WheelsNotGrounded == 0);

            var control = Car.CarUserControl;
            // With autoReverse forced on, holding two fingers for 0.5 s clears both autoReverse
            // and reverse.
            control.autoReverse = true;
            Input.SetTouches(new Touch { position = new Vector2(Screen.width * 0.25f, 10) }, new Touch { fingerId = 1, position = new Vector2(Screen.width * 0.75f, 10) });
            Boot.Run(0.5f);
            Input.ClearAll();
            Assert.False(control.autoReverse || control.reverse);
        }

        [Fact]
        public void ACarThatStaysBlockedIsWasted()
        {
            StartRun();
            // A kinematic car at zero speed stays blocked. Within 7 s the run ends, with damage
            // pushed to at least 999.
            Car.Rigidbody.isKinematic = true;
            Car.Rigidbody.velocity = Vector3.zero;
            Assert.True(GameScenes.RunUntil(() => GameManager.gameStatus == GameManager.GameStatus.Finish, 7f));
            Assert.True(Gm.carDamage >= 999);
        }

        [Fact]
        public void FullDamageSmokesPlaysTheWastedEndSavesTheBestAndShowsTheResult()
        {
            StartRun();
            Boot.Run(3f);
            // 45% of max damage turns on the white smoke; 70% switches to black with the white
            // off.
            Gm.carDamage = Gm.carMaxDamage * 0.45f;
            Assert.True(Emitting("CarWhiteSmoke"));
            Gm.carDamage = Gm.carMaxDamage * 0.7f;
            Assert.True(Emitting("CarBlackSmoke") && !Emitting("CarWhiteSmoke"));

            // Counting the reports first lets Skip(reported) pick out the single report the wasted
            // end makes.
            int score = Gm.playerScore, reported = GameServices.ReportedScores.Count;
            // A full max of damage on top of the current damage passes the limit, so the run ends
            // in this same call.
            Gm.carDamage += Gm.carMaxDamage;
            Assert.Equal(GameManager.GameStatus.Finish, GameManager.gameStatus);
            Assert.True(InGameScreen.Instance.wastedScreen.activeSelf);
            Assert.Equal(score, PlayerPrefs.GetInt("PlayerBestScore"));
            Assert.Equal(score, GameServices.ReportedScores.Skip(reported).Single().Value);
            Boot.Run(1.2f);
            // 1.2 s later, time runs at between 0.3 and 0.4 of normal speed.
            Assert.InRange(Time.timeScale, 0.3f, 0.4f);
            Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance.currentScreen.screenType == GameScreens.Result, 5f));
        }

        [Fact]
        public void AListedEnemyDrivingIntoTheStandingCarStopsAtItAndBustsIt()
        {
            StartRun();
            EnemyManager.Instance.SpawnEnemy(EnemyManager.Enemy.DeathBuggy);
            Assert.True(GameScenes.RunUntil(() => Object.FindObjectsOfType<EnemyCar>().Any(e => e.gameObject.activeInHierarchy), 5f));
            var enemy = Object.FindObjectsOfType<EnemyCar>().First(e => e.gameObject.activeInHierarchy);
            // Freezing X and Z keeps the car in place, so the enemy's ram cannot shove it away.
            Car.Rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            Gm.activeGear.SetActive(false); // only the ram hurts the enemy
            // Beside the car, facing it and driving at it: the physics step stops it at the car's side.
            enemy.transform.position = Car.transform.position + Car.transform.right * 8;
            enemy.transform.rotation = Quaternion.LookRotation(-Car.transform.right);
            // Starting 8 units to the car's right and moving at 15 units/s toward it, the enemy
            // reaches it within the 0.5 s run.
            enemy.Rigidbody.velocity = -Car.transform.right * 15;
            Boot.Run(0.5f);
            float damage = enemy.CarDamage;
            Assert.True(damage > 0 && enemy.Collider.bounds.Intersects(Car.GetComponent<Collider>().bounds));
            // After contact, the enemy's speed toward the car is within 1 unit/s of zero.
            Assert.InRange(Vector3.Dot(enemy.Rigidbody.velocity, -Car.transform.right), -1f, 1f);

            // One second short of timeToBusted the run goes on and the enemy takes no more damage.
            // The next second ends the run and counts a bust.
            Boot.Run(GameParams.timeToBusted - 1f);
            Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
            Assert.Equal(damage, enemy.CarDamage); // one ram for the contact
            Boot.Run(1f);
            Assert.Equal(GameManager.GameStatus.Finish, GameManager.gameStatus);
            Assert.Equal(1, UnlockableManager.Instance.bustedTimes);
        }
    }
}
