/*
 * Plays through the map, level loading and in-level systems: choosing and loading a scene, a touch
 * tap at another frame rate, arena enemy top-ups, tile visibility in Diekar, and a full reset on
 * Reload. ScrollMapTo and LoadLevel bring each fact to a running level through the same input
 * lines a player would use, and GameScenes.RunUntil waits, with a time limit, for the screen or
 * state the next asserts need. Static event handlers and the frame step are put back at the end so
 * later facts start unchanged.
 */
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LevelTests
    {
        /// <summary>Opens the map, where the panel is still at the slot last chosen, and swipes down
        /// to the first slot and up to the level's through the example's input lines.</summary>
        static MapScreen ScrollMapTo(int slot)
        {
            Program.RunSecond("MapButton");
            // The panel's y position maps to a slot by (y + 380) / 190, so y = -380 gives slot 0
            // and y = -190 gives slot 1; that many swipes down return it to the first slot.
            int from = Mathf.RoundToInt((Object.FindObjectOfType<MapScreen>().Panel.anchoredPosition.y + 380) / 190);
            for (int i = 0; i < from; i++) Program.RunSecond("down");
            for (int i = 0; i < slot; i++) Program.RunSecond("up");
            // An empty input line runs once more with no input, so the swipes have settled before
            // the screen is read.
            Program.RunSecond("");
            return Object.FindObjectOfType<MapScreen>();
        }

        [Fact]
        public void ChoosingWinterLoadsItBehindTheLoadingScreen()
        {
            Boot.ToPreStart();
            // The best score is saved before the map opens, so the chosen slot shows it.
            PlayerPrefs.SetInt("PlayerBestScoreWinter", 77);
            var map = ScrollMapTo(1);
            Assert.Equal("Winter", map.MapName.text);
            Assert.EndsWith("77", map.MapScore.text);
            EventSystem.Click(map.PlayButton.gameObject);
            Assert.Equal(GameScreens.LoadingScreen, ScreenManager.Instance.currentScreen.screenType);
            // While the loading screen is up, time and audio are held at 0; both return to 1 once
            // the level is in play.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, AudioListener.volume);
            Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance.currentScreen.screenType == GameScreens.InGame, 5));
            Assert.False(SceneManager.GetSceneByBuildIndex(GameScenes.Desert).isLoaded);
            Assert.True(SceneManager.GetSceneByBuildIndex(GameScenes.Winter).isLoaded);
            Assert.Equal(GameManager.GameScene.Winter, GameManager.LoadedGameScene);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1f, AudioListener.volume);
            var spawns = Object.FindObjectOfType<SpawnPoints>();
            // The car must start within 1 unit of one of the scene's spawn points.
            Assert.Contains(spawns.Transforms, t => Vector3.Distance(t.position, CarScript.Instance.transform.position) < 1);

            // Choosing the level already loaded skips the loading screen and goes straight back to
            // InGame.
            EventSystem.Click(ScrollMapTo(1).PlayButton.gameObject);
            Assert.Equal(GameScreens.InGame, ScreenManager.Instance.currentScreen.screenType);
        }

        [Fact]
        public void ATapOnTheMapStartsItsLevelWhateverTheFrameRate()
        {
            Boot.ToPreStart();
            ScrollMapTo(1);
            // The tap lands at half the screen's width and 30% of its height, on the slot scrolled
            // to.
            var at = new Vector2(Screen.width * 0.5f, Screen.height * 0.3f);
            EngineLoop.FrameStep = 0.01f; // a 100 fps device: a fixed step every second frame
            // The finally block restores the 0.02 s step, so a failed assert cannot leave later
            // facts running at this frame rate.
            try
            {
                foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
                {
                    // Began and Ended each get one frame, so the tap has to be caught even when
                    // one of those frames runs no fixed step.
                    Input.SetTouches(new Touch { fingerId = 0, position = at, phase = phase });
                    EngineLoop.Frame();
                }
                // Clearing the touches keeps the finger from being read as still down.
                Input.SetTouches();
            }
            finally { EngineLoop.FrameStep = 0.02f; }
            Assert.Equal(GameScreens.LoadingScreen, ScreenManager.Instance.currentScreen.screenType);
            Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance.currentScreen.screenType == GameScreens.InGame, 5));
            Assert.Equal(GameManager.GameScene.Winter, GameManager.LoadedGameScene);
        }

        /// <summary>
        /// Loads the level at the given map slot, waits up to 5 s for InGame, then lets it settle
        /// for 0.5 s.
        /// </summary>
        static void LoadLevel(int slot)
        {
            EventSystem.Click(ScrollMapTo(slot).PlayButton.gameObject);
            Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance.currentScreen.screenType == GameScreens.InGame, 5));
            EngineLoop.Run(0.5f);
        }

        [Fact]
        public void ArenaTopsEnemiesUpByKillsSkullsOrTime()
        {
            Boot.ToPreStart();
            LoadLevel(2);
            var arena = Arena.Instance;
            var enemies = EnemyManager.Instance.activeEnemyCars;
            EventSystem.Click(GameObject.Find("StartButton"));
            // No enemy appears during the arena's initial quiet period, but four are due and
            // arrive within 2 s.
            EngineLoop.Run(arena.secondsWithoutEnemies);
            Assert.Empty(enemies);
            Assert.Equal(4, arena.carsInGame);
            Assert.True(GameScenes.RunUntil(() => enemies.Count >= 4, 2));

            // Under BySkulls, two explosions earn one star, which raises the target to five.
            arena.enemiesSpawnFactor = Arena.SpawnFactor.BySkulls;
            for (int i = 0; i < 2; i++) enemies.Find(e => !e.IsDead).Explode();
            Assert.Equal(1, GameManager.Instance.playerStars);
            Assert.Equal(5, arena.carsInGame);
            Assert.True(GameScenes.RunUntil(() => enemies.Count >= 5, 2));

            arena.enemiesSpawnFactor = Arena.SpawnFactor.ByKills;
            var inPool = enemies.Find(e => !e.IsDead);
            // An enemy that was in the acid pool when it exploded still counts as a kill.
            Physics.DeliverTrigger(Object.FindObjectOfType<AcidPool>().GetComponent<Collider>(), inPool.GetComponent<Collider>());
            inPool.Explode();
            Assert.Equal(2, arena.kills);
            enemies.Find(e => !e.IsDead).Explode();
            Assert.Equal(3, arena.kills);
            // The third kill raises the target to six under ByKills.
            Assert.Equal(6, arena.carsInGame);
            Assert.True(GameScenes.RunUntil(() => enemies.Count >= 6, 2));

            arena.enemiesSpawnFactor = Arena.SpawnFactor.ByTime;
            int spawned = 0;
            EnemyManager.CarEventHandler count = id => spawned++;
            EnemyManager.CarInstantiated += count;
            // The run stops 0.1 s before the spawn period would elapse from the current timer, so
            // no car spawns yet and one does within the next 2 s.
            EngineLoop.Run(arena.spawnFrequency - arena.timer - 0.1f);
            Assert.Equal(0, spawned);
            Assert.True(GameScenes.RunUntil(() => spawned == 1, 2));
            // The handler is removed because the event is static and would otherwise outlive this
            // fact.
            EnemyManager.CarInstantiated -= count;
        }

        [Fact]
        public void DiekarShowsTheTilesAroundTheCar()
        {
            Boot.ToPreStart();
            LoadLevel(3);
            EngineLoop.Run(1f);
            AssertStartingTilesShown();
            var sensor = UndestructableSensor.Instance;
            var far = GameObject.Find("Activator2_2").GetComponent<TileCollider>().tile;
            // The near tile is a starting tile more than 300 units from the far one, so the car
            // cannot be near both at once.
            var near = sensor.startingTiles.Find(t => (t.transform.position - far.transform.position).magnitude > 300);
            Assert.False(far.activeSelf);
            Assert.True(near.activeSelf);

            // Placing the car just above the far tile shows it and hides the starting tile within
            // 0.1 s.
            CarScript.Instance.transform.position = far.transform.position + Vector3.up;
            EngineLoop.Run(0.1f);
            Assert.True(far.activeSelf);
            Assert.False(near.activeSelf);
        }

        static void AssertStartingTilesShown()
        {
            var starting = UndestructableSensor.Instance.startingTiles;
            Assert.NotEmpty(starting);
            // Each tile is active exactly when it belongs to the starting set, so an extra shown
            // tile fails as surely as a missing one.
            Assert.All(Object.FindObjectsOfType<TileCollider>(), c => Assert.Equal(starting.Contains(c.tile), c.tile.activeSelf));
        }

        [Fact]
        public void ReloadResetsTheLevelAndStartsAFreshRun()
        {
            Boot.ToPreStart();
            LoadLevel(2);
            // The run count is read before the reload, so the exact increase can be checked.
            int runs = GameManager.runsSinceGameOpened;
            var enemies = EnemyManager.Instance.activeEnemyCars;
            var trap = Object.FindObjectOfType<BarrelTrap>();
            var barrel = Object.FindObjectOfType<Explosive>();
            var barrelAt = barrel.transform.position;
            EventSystem.Click(GameObject.Find("StartButton"));
            Assert.True(GameScenes.RunUntil(() => enemies.Count > 0, 6));
            enemies[0].Explode();
            // Driving the car onto the barrel deactivates it and scores points.
            CarScript.Instance.transform.position = barrelAt;
            EngineLoop.Run(0.1f);
            Assert.False(barrel.gameObject.activeSelf);
            Assert.True(GameManager.Instance.playerScore > 0);
            // Adding the maximum damage ends the run and leads to the result screen.
            GameManager.Instance.carDamage += GameManager.Instance.carMaxDamage;
            Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance.currentScreen is ResultScreen, 6));
            var result = ScreenManager.Instance.currentScreen;
            Assert.False(InGameScreen.Instance.gameObject.activeSelf);

            // The result screen leads to the oil shop and back, and on to another run.
            Program.RunSecond("OilButton");
            Assert.IsType<OilScreen>(ScreenManager.Instance.currentScreen);
            Assert.False(result.gameObject.activeSelf);
            Program.RunSecond("BackButton");
            // Returning from the oil shop reactivates the same result screen object, not a new
            // one.
            Assert.Same(result, ScreenManager.Instance.currentScreen);
            Program.RunSecond("PlayAgainButton");
            Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance.currentScreen.screenType == GameScreens.InGame, 1.5f));
            Assert.False(result.gameObject.activeSelf);
            EngineLoop.Run(0.2f);
            Assert.Equal(1f, Time.timeScale);
            Assert.Empty(enemies);
            Assert.Equal(0, Arena.Instance.kills);
            Assert.True(barrel.gameObject.activeSelf && barrel.transform.position == barrelAt);
            // The old trap reads as null because it was destroyed, while a new one exists in the
            // level.
            Assert.True(trap == null && Object.FindObjectOfType<BarrelTrap>() != null);
            // The cross product with the spawn point's forward vector is small only when the car
            // lies within about 1 unit of the line through that point, so the car may have moved
            // along it.
            Assert.Contains(SpawnPoints.Instance.Transforms, t => Vector3.Cross(CarScript.Instance.transform.position - t.position, t.forward).magnitude < 1);
            Assert.Equal(0, GameManager.Instance.playerScore);
            Assert.Equal(GameManager.GameStatus.Start, GameManager.gameStatus);
            Assert.Equal(runs + 1, GameManager.runsSinceGameOpened);

            // In Diekar every tile is hidden, then those around the respawned car are shown.
            LoadLevel(3);
            EngineLoop.Run(1f);
            ScreenManager.Instance.ChangeScreen(GameScreens.Reload);
            Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance.currentScreen.screenType == GameScreens.InGame, 1.5f));
            // Waiting 1.1 s after Reload gives the tiles time to be hidden and then shown again
            // around the respawned car.
            EngineLoop.Run(1.1f);
            AssertStartingTilesShown();
        }
    }
}
