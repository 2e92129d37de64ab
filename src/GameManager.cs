/*
 * Singleton that runs a play session. Awake stores the screen resolution, sets up ads and device
 * quality, and loads the Desert scene additively next to the persistent scene at index 0. It then
 * sorts the score spawn events and instantiates the chosen car and gear. The cash, score, damage
 * and star setters push each change to the UI, smoke effects, star system and PlayerPrefs, and
 * score increases also fire score-triggered enemy spawns. ChangeScene and LoadScene swap the
 * gameplay scene at index 1, place the car and notify listeners, while SaveScore keeps a best
 * score per scene and reports the summed total.
 */
using DoozyUI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Values are cast to int and used as build indices for loading and unloading, so they must
    /// match the build scene order.
    /// </summary>
    public enum GameScene
    {
        Main = 1,
        Desert = 2,
        Winter = 3,
        Arena = 4,
        Diekar = 5,
        Clean = 6,
    }

    public enum GameStatus
    {
        Start,
        During,
        Finish
    }

    public enum Languages
    {
        English,
        Spanish,
        German,
        French,
        Russian,
        Italian,
        Chinese,
        Japanese
    }

    public delegate void SceneChangeHandler(GameScene scene);
    /// <summary>
    /// Raised only when the requested scene differs from the loaded one, before the loading screen
    /// is shown.
    /// </summary>
    public static event SceneChangeHandler WillChangeScene;
    /// <summary>
    /// Raised after the new scene is loaded, the car restarted and placed, and before the in-game
    /// screen returns.
    /// </summary>
    public static event SceneChangeHandler SceneChanged;

    /// <summary>
    /// ItemsSetup invokes this once and then clears it, so subscribers must register again for each
    /// setup.
    /// </summary>
    public event Action RestoreSceneObjects;
    public static GameScene LoadedGameScene { get; private set; }

    public const float MagicNumber = 1.618034F;
    public const string gameID = "109855";

    [Serializable]
    public class ScoreSpawnEvent : IComparer<ScoreSpawnEvent>
    {
        [SerializeField]
        public int TargetScore;

        [SerializeField]
        public EnemyManager.Enemy EnemyToSpawn = EnemyManager.Enemy.BossFoot;

        /// <summary>
        /// Orders larger TargetScore first: x 500 and y 200 returns -1, so x sorts before y.
        /// </summary>
        public int Compare(ScoreSpawnEvent x, ScoreSpawnEvent y)
        {
            if (x.TargetScore < y.TargetScore)
            {
                return 1;
            }
            else if (x.TargetScore > y.TargetScore)
            {
                return -1;
            }
            else { return 0; }
        }
    }

    public bool debugNoEnemies;
    public bool debugNoAutoSetup;
    public bool debugNoBusted;
    public bool debugAlwaysOffline;
    public GameObject activeCar;
    public GameObject activeGear;
    public static new Camera MainCamera;

    public int playerCash
    {
        get
        {
			return _cash;
		}
        // Stored every time, but UI animation and sound play only during a run; PlayerPrefs is
        // always written so Init can read the value back.
        set
        {
            _cash = value;

            if (gameStatus == GameStatus.During)
            {
                InGameScreen.Instance.UpdateValues();
                InGameScreen.Instance.EnlargeCashAnim();
                SfxManager.Instance.PlaySFXAt(SfxManager.Type.Cash, 0.5f, transform.position);
            }

            PlayerPrefs.SetInt("PlayerCash", _cash);
        }
    }

    public int playerScore
    {
        get { return _score; }
        set
        {
            // Increases are dropped when there is no car or its IAWalkableArea is true; decreases
            // and equal values always pass. For example, with IAWalkableArea true, a score of 40
            // set to 50 stays 40.
            if (value > _score && (CarScript.Instance == null || !CarScript.Instance.IAWalkableArea))
            {
                return;
            }

            // Runs before _score changes because the old score is the lower bound of the spawn
            // range.
            UpdateScore(_score, value);
            _score = value;

            // At most one star per assignment, against the threshold at the current star count:
            // with 2 stars, passing starGrades[2] gives 3 even if later thresholds are also
            // passed.
            if (playerStars < 15
                && _score > GameParams.starGrades[playerStars])
            {
                playerStars++;
            }

            // Needs the score to land exactly on a multiple of 100, so 200 animates but a jump
            // from 190 to 210 does not.
            if (_score > 0 && _score % 100 == 0)
            {
                InGameScreen.Instance.EnlargeScoreAnim();
            }

            PlayerPrefs.SetInt("PlayerScore", _score);
            InGameScreen.Instance.UpdateValues();

        }
    }

    public float carDamage
    {
        get { return _damage; }
        set
        {
            _damage = value;

            if (gameStatus == GameStatus.During)
            {
                // For example, max 100 and damage 45 give health 0.55, which shows white smoke;
                // damage 65 gives 0.35, so both checks below run and white smoke is swapped for
                // black.
                health = (carMaxDamage - carDamage) / carMaxDamage;

                if (health == 1) { CarScript.Instance.HideWhiteSmoke(); CarScript.Instance.HideBlackSmoke(); }
                if (health < 0.6f) { CarScript.Instance.ShowWhiteSmoke(); }
                if (health < 0.4f) { CarScript.Instance.HideWhiteSmoke(); CarScript.Instance.ShowBlackSmoke(); }

                // Damage at or above the maximum triggers the wasted screen; health then goes to
                // zero or below.
                if (_damage >= carMaxDamage)
                {
                    CarScript.Instance.HideBlackSmoke();
                    CarScript.Instance.PlayDeathSmoke();
                    InGameScreen.Instance.TriggerWasted();
                }

                // Negative damage gives health above 1; the clamp comes after the smoke checks, so
                // at that point health == 1 is not met.
                if (health > 1) { health = 1; }
            }
        }
    }

    public int playerStars
    {
        get { return _stars; }
        set
        {
            _stars = value;

            if (!debugNoEnemies)
            {
                // Only odd counts from 1 to 15 update the display, mapping n to (n - 1) / 2: 7
                // stars gives UpdateStars(3). Even counts and 0 change nothing here.
                switch (_stars)
                {
                    case 1: StarSystem.Instance.UpdateStars(0); break;
                    case 3: StarSystem.Instance.UpdateStars(1); break;
                    case 5: StarSystem.Instance.UpdateStars(2); break;
                    case 7: StarSystem.Instance.UpdateStars(3); break;
                    case 9: StarSystem.Instance.UpdateStars(4); break;
                    case 11: StarSystem.Instance.UpdateStars(5); break;
                    case 13: StarSystem.Instance.UpdateStars(6); break;
                    case 15: StarSystem.Instance.UpdateStars(7); break;
                }

                // In BySkulls arenas this runs on every assignment, including ones that change no
                // display.
                if (Arena.Instance.enemiesSpawnFactor == Arena.SpawnFactor.BySkulls) ArenaSkullManager.Instance.SkullManager();
            }
        }
    }

    #region Framerate Cap
    /// <summary>
    /// Frame-rate targets chosen by ShadowDeviceSettings: low and high for Android, unlocked for
    /// platforms other than Android and iOS.
    /// </summary>
    public const int LQ_Framerate = 30;
    public const int HQ_Framerate = 60;
    public const int UnlockedFramerate = 1000;
    #endregion

    public bool forceLanguageEnabled;
    public Languages forceLanguage;

    public static string deviceScreenResolution;

    public Camera gameCamera;
    public GameObject startMissions;
    [HideInInspector]
    public int plusCashForBarrel;
    public int playerBestScore;
    public int playerBestTotalScore;
    public int carMaxDamage;
    public Material explodedMaterial;

    /// <summary>
    /// Ascending copy of SpawnEvents; spawnEventIndex points at the next event not yet fired and is
    /// reset by ItemsSetup.
    /// </summary>
    protected ScoreSpawnEvent[] spawnEvents;
    private int spawnEventIndex = 0;

    private int _cash;
    private int _score;
    [HideInInspector]
    public float _damage;
    private int _stars;
    /// <summary>
    /// Static run phase; the cash and damage setters check it before touching the in-game UI or car
    /// effects.
    /// </summary>
    public static GameStatus gameStatus;
    public float health;

    private int _activeCar;
    private int _activeGear;

    public AudioClip[] engineSound;
    public AudioClip enemyEngineSound;
    public AudioSource musicSource;

    public static bool isGamePaused = false;
    public bool watchedVideo;
    public bool batterySaver;
    public Color[] carsBgColors;
    public Color[] gearsBgColors;
    public List<ScoreSpawnEvent> SpawnEvents = new List<ScoreSpawnEvent>(20);
    public int lastCashEarned = 0;
    public bool isLoggedInGameServices;
    public static bool isMuted;
    public static int runsSinceGameOpened;
    private string _deviceOS;

    [HideInInspector]
    public bool SupportHQ;

    public void Awake()
    {
        //#################### RESOLUCIÓN DE LA PANTALLA ####################
        if (!PlayerPrefs.HasKey("ScreenRes"))
        {
            // Captured on the first launch only, as text such as "1920x1080"; later starts read it
            // back below.
            int currentWidth, height = Screen.currentResolution.height;
            currentWidth = Screen.currentResolution.width;
            PlayerPrefs.SetString("ScreenRes", currentWidth.ToString() + "x" + height.ToString());
        }
        deviceScreenResolution = PlayerPrefs.GetString("ScreenRes");


        //#################### ADVERTISING MANAGEMENT ####################
        LoadFromMainScene.LoadedFromMain = true;
        Advertisement.Initialize(gameID);

        _instance = this;

        //#################### DEVICE GAME QUALITY MANAGEMENT ####################
        if (!PlayerPrefs.HasKey("BatterySaver")) ShadowDeviceSettings();
        // ShadowDeviceSettings runs only while PlayerPrefs has no BatterySaver key. The Android
        // and fallback branches write that key, so there it runs on the first launch only; the iOS
        // branch writes nothing, so it runs at every start.
        if (!PlayerPrefs.HasKey("BatterySaver")) ShadowDeviceSettings();

        GameLayers.Initialise();

        SwitchLanguage();

        LoadedGameScene = GameScene.Desert;
        // Loaded additively so the persistent scene stays at index 0 and the gameplay scene
        // becomes index 1. The scene is made active a frame later, because a scene loaded this way
        // is not available until the next frame.
        SceneManager.LoadScene((int)LoadedGameScene, LoadSceneMode.Additive);
        StartCoroutine(SetActiveScene());

        InitializeSpawnList();

        ItemsSetup();

        MainCamera = Camera.main;

        // Time scale is restored here; LoadScene sets it to 0 while loading.
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Matches on the lowercased system string and returns "android" or "ios", or the whole
    /// lowercased string for other platforms.
    /// </summary>
    public string GetDeviceOS()
    {
        _deviceOS = SystemInfo.operatingSystem.ToLower();
        if (_deviceOS.Contains("android")) return "android";
        else if (_deviceOS.Contains("iphone") || _deviceOS.Contains("ipad") || _deviceOS.Contains("ios")) return "ios";
        else return _deviceOS;
    }

    public void ShadowDeviceSettings()
    {
        Debug.Log("OperatingSystem=" + GetDeviceOS());

        switch (GetDeviceOS())
        {
            case "android":
                {
                    // Takes the two characters after the first '-', so a string like "Android OS 9
                    // / API-28 (...)" gives 28.
                    int apiLevel = int.Parse(SystemInfo.operatingSystem.Split('-')[1].Substring(0, 2));

                    // Any one of these failing puts the device on low quality; high quality needs
                    // shader level 50+, 1024 MB or more graphics memory, 5+ cores and API 24+.
                    if (SystemInfo.graphicsShaderLevel < 50 ||
                        SystemInfo.graphicsMemorySize < 1024 ||
                        SystemInfo.processorCount < 5 ||
                        apiLevel < 24)
                    {
                        SupportHQ = false;
                        PlayerPrefs.SetInt("SupportHQ", 0);
                        PlayerPrefs.SetInt("BatterySaver", 1);
                        Application.targetFrameRate = LQ_Framerate;
                        QualitySettings.shadows = ShadowQuality.Disable;
                        batterySaver = true;
                    }
                    else
                    {
                        SupportHQ = true;
                        PlayerPrefs.SetInt("SupportHQ", 1);
                        PlayerPrefs.SetInt("BatterySaver", 0);
                        Application.targetFrameRate = HQ_Framerate;
                        QualitySettings.shadows = ShadowQuality.HardOnly;
                        batterySaver = false;
                    }
                    break;
                }
            // iOS keeps its current settings and stores no BatterySaver key.
            case "ios":
                break;
            default:
                Debug.Log("default");
                PlayerPrefs.SetInt("BatterySaver", 0);
                Application.targetFrameRate = UnlockedFramerate;
                QualitySettings.shadows = ShadowQuality.HardOnly;
                batterySaver = false;
                break;
        }
        System.GC.Collect();
    }

    private int IosVersion(string deviceGeneration)
    {
        string versionNumber = string.Empty;
        // Digits are appended, and each non-digit replaces what was collected with "9": "12" gives
        // 12 and "iPad5" gives 95.
        for (int i = 0; i < deviceGeneration.Length; i++)
        {
            char character = deviceGeneration[i];
            if (character >= '0' && character <= '9')
            {
                versionNumber = versionNumber + character;
            }
            else
            {
                versionNumber = "9"; //en caso de no ganar la versión setea el OS 9 adentro.
            }
        }
        return int.Parse(versionNumber);
    }

    private IEnumerator SetActiveScene()
    {
        yield return null;
        // Index 1 is the gameplay scene loaded after the persistent one.
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));
    }

    protected void OnApplicationQuit()
    {
        PlayerPrefs.SetInt("GameStatus", (int)GameStatus.Finish);
    }

    protected Version GetOSVersion()
    {
        string os = SystemInfo.operatingSystem;
        // Reads from the first digit on. "iOS 12.4.1" gives 12.4, "iOS 12" 12.0, no digit 0.0. A
        // major or minor part longer than two digits gives 0 for that part and the parts after it.
        int index = os.IndexOfAny("0123456789".ToCharArray());
        if (index < 0) { return new Version(0, 0); }
        // The appended ".0." makes sure both searches find a dot: "12" becomes "12.0.", giving
        // major 12 and minor 0.
        os = os.Substring(index) + ".0.";
        index = os.IndexOf(".", StringComparison.Ordinal);
        if (index > 2) { return new Version(0, 0); }
        int major = int.Parse(os.Substring(0, index));
        os = os.Substring(index + 1);

        index = os.IndexOf(".", StringComparison.Ordinal);
        if (index > 2) { return new Version(major, 0); }
        int minor = int.Parse(os.Substring(0, index));
        return new Version(major, minor);
    }

    public void ChangeScene(GameScene gameScene)
    {
        // Asking for the scene already loaded skips reloading and only returns to the in-game
        // screen.
        if (LoadedGameScene != gameScene)
        {
            if (WillChangeScene != null) WillChangeScene(gameScene);

            ScreenManager.Instance.ChangeScreen(GameScreens.LoadingScreen);
            StartCoroutine(LoadScene(gameScene));
        }
        else
        {
            ScreenManager.Instance.ChangeScreen(GameScreens.InGame);
        }
    }

    public IEnumerator LoadScene(GameScene gameScene)
    {
        // The persistent scene becomes active first so the scene being unloaded is never the
        // active one.
        SceneManager.SetActiveScene(SceneManager.GetSceneAt(0));
        SceneManager.UnloadSceneAsync((int)LoadedGameScene);

        LoadedGameScene = gameScene;
        yield return null;

        // Game time is frozen during loading; frame-based waits below still advance at time scale
        // 0.
        Time.timeScale = 0f;

        var ao = SceneManager.LoadSceneAsync((int)gameScene, LoadSceneMode.Additive);

        // cargando
        while (!ao.isDone)
        {
            yield return null;
        }

        for (int i = 0; i < 5; i++)
        {
            yield return null;
        }

        // The car is restarted only after the new scene is in place; it is then moved to a spawn
        // point from that scene once the scene is active.
        CarScript.Instance.Start();

        SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));

        SpawnCarInRandomPosition();

        // Remove Spotlight
        DiekarGameplay.instance.RemoveSpotlight();


        if (SceneChanged != null) SceneChanged(gameScene);

        ScreenManager.Instance.ChangeScreen(GameScreens.InGame);

        Time.timeScale = 1f;

        // Consumables are checked again only when one was found or is running.
        if (ConsumableManager.Instance.activeConsumableFound ||
            ConsumableManager.Instance.isConsumableActive)
            ConsumableManager.Instance.CheckActiveConsumable();

        ToggleWorm();

        StartCoroutine(CheckForStartingError());
    }

    public static bool CheckLoadedScene(GameScene scene)
    {
        if (GameManager.LoadedGameScene != scene)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Waits until the end of the frame, then, if the gameplay scene is loaded, treats a car that
    /// reports started as a failed start and calls ChangeScene for the current scene. If the scene
    /// is not loaded yet, it starts a fresh copy of itself to check again.
    /// </summary>
    public IEnumerator CheckForStartingError()
    {
        yield return new WaitForEndOfFrame();
        Debug.Log("[CHECK] Checking for starting error.");

        bool error = false;
        string errorMsg = string.Empty;
        if (SceneManager.GetSceneAt(1).isLoaded)
        {
            error = CarScript.Instance.started;
            errorMsg = "Car has started.";

            if (error == true)
            {
                Debug.LogError("[ERROR] Something's gone wrong: " + errorMsg + " Last scene was reloaded");
                ChangeScene(LoadedGameScene);
                StopCoroutine(CheckForStartingError());
            }
            else
            {
                Debug.Log("[CHECK] No error detected.");
            }
        }
        else
        {
            StartCoroutine(CheckForStartingError());
        }

        yield break;
    }

    public void ItemsSetup()
    {
        // Resetting the index lets score-triggered spawns fire again in the new session.
        spawnEventIndex = 0;

        if (RestoreSceneObjects != null)
            RestoreSceneObjects();
        RestoreSceneObjects = null;

        _activeCar = PlayerPrefs.GetInt("ActiveCar", 0);
        // Defaults are car 0 and gear 5; both indices must be valid in ItemManager's mesh arrays.
        _activeGear = PlayerPrefs.GetInt("ActiveGear", 5);

        if (activeCar)
            Destroy(activeCar);

        if (activeGear)
            Destroy(activeGear);

        // Parenting under the first root object of scene 0 keeps the car and gear in the
        // persistent scene when gameplay scenes are swapped.
        var persistentRoot = SceneManager.GetSceneAt(0).GetRootGameObjects()[0];

        activeCar = Instantiate(
            Singleton<ItemManager>.Instance.carMesh[_activeCar],
            Vector3.zero,
            Quaternion.identity,
            persistentRoot.transform
            );

        activeGear = Instantiate(
            Singleton<ItemManager>.Instance.gearMesh[_activeGear],
            Vector3.zero,
            Quaternion.identity,
            persistentRoot.transform
            );

        if (activeCar != null)
        {
            activeCar.AddComponent(typeof(AudioListener));

            if (activeGear != null)
                activeGear.SetActive(true);
        }

        SpawnCarInRandomPosition();

        if (DiekarGameplay.instance != null)
        {
            DiekarGameplay.instance.Setup();
        }

        CameraScript.Instance.Init();
    }

    protected void InitializeSpawnList()
    {
        // Ascending order is required by UpdateScore, which stops at the first event outside the
        // score range; ties keep their list order.
        spawnEvents = SpawnEvents.OrderBy(o => o.TargetScore).ToArray();
    }

    public void Init()
    {
        SpawnCarInRandomPosition();

        // Set before carDamage because the damage setter divides by carMaxDamage during a run.
        carMaxDamage = CarScript.Instance.carResistance;
        carDamage = 0;
        health = 1;
        playerCash = PlayerPrefs.GetInt("PlayerCash");
        // Passes the score guard because 0 is not an increase. UpdateScore then fires nothing,
        // since no target can be at or above the old score and below 0.
        playerScore = 0;
        playerStars = 0;

        InGameScreen.Instance.UpdateValues();
    }

    public void ToggleWorm()
    {
        // Arena hides the worm, every other scene shows it; both paths first put it in Wait.
        if (LoadedGameScene == GameScene.Arena)
        {
            if (Worm.instance != null)
            {
                Worm.instance.SetStatus(Worm.Status.Wait);
                Worm.instance.gameObject.SetActive(false);
            }
        }
        else
        {
            if (Worm.instance != null)
            {
                Worm.instance.SetStatus(Worm.Status.Wait);
                Worm.instance.gameObject.SetActive(true);
            }
        }
    }

    protected void UpdateScore(float previousScore, float newScore)
    {
        // Fires each event whose TargetScore lies in [previous, new) and stops at the first that
        // doesn't. For example, with targets 100, 250 and 400 and the score going from 90 to 260,
        // the events at 100 and 250 fire, the index becomes 2, and 400 waits.
        while (this.spawnEventIndex < spawnEvents.Length)
        {
            var spawnEvent = spawnEvents[spawnEventIndex];
            if (spawnEvent.TargetScore >= previousScore && spawnEvent.TargetScore < newScore)
            {
                EnemyManager.Instance.SpawnEnemy(spawnEvent.EnemyToSpawn);
                spawnEventIndex++;
            }
            else { break; }
        }
    }

    public void SpawnCarInRandomPosition()
    {
        // Does nothing without a car; the camera reset follows the move so it frames the new spot.
        if (CarScript.Instance != null)
        {
            CarScript.Instance.transform.position = SpawnPoints.GetRandomSpawnPosition();
            CameraScript.Instance.ResetCamera();

            if (LoadedGameScene == GameScene.Diekar)
            {
                StartCoroutine(WaitForUndestructableSensor());
            }
        }
    }

    public IEnumerator WaitForUndestructableSensor()
    {
        // Checks once per end of frame, starting a fresh copy of itself until
        // UndestructableSensor.Instance exists, then starts its tile check.
        yield return new WaitForEndOfFrame();

        if (UndestructableSensor.Instance != null)
        {
            StartCoroutine(UndestructableSensor.Instance.CheckStartingTiles());
            StopCoroutine(WaitForUndestructableSensor());
        }
        else
        {
            StartCoroutine(WaitForUndestructableSensor());
        }
    }

    public static int GetTopScore(GameScene scene)
    {
        // Desert uses the key without a suffix; Main and Clean have no best score and return -1.
        switch (scene)
        {
            case GameScene.Winter:
                return PlayerPrefs.GetInt("PlayerBestScoreWinter", 0);
            case GameScene.Desert:
                return PlayerPrefs.GetInt("PlayerBestScore", 0);
            case GameScene.Arena:
                return PlayerPrefs.GetInt("PlayerBestScoreArena", 0);
            case GameScene.Diekar:
                return PlayerPrefs.GetInt("PlayerBestScoreDiekar", 0);
        }
        return -1;
    }

    public void SaveScore()
    {
        PlayerPrefs.SetInt("PlayerScore", playerScore);

        int playerBestScoreDesert = PlayerPrefs.GetInt("PlayerBestScore", 0);
        int playerBestScoreWinter = PlayerPrefs.GetInt("PlayerBestScoreWinter", 0);
        int playerBestScoreArena = PlayerPrefs.GetInt("PlayerBestScoreArena", 0);
        int playerBestScoreDiekar = PlayerPrefs.GetInt("PlayerBestScoreDiekar", 0);
        // The total starts from the stored bests; a new best adds only its gain. For example,
        // Desert 300 and Winter 200 give 500, and a Desert run of 450 makes it 650 and reports it.
        int playerBestTotalScore = (playerBestScoreDesert + playerBestScoreWinter + playerBestScoreArena + playerBestScoreDiekar);

        switch (LoadedGameScene)
        {
            case GameScene.Desert:
                if (playerScore > playerBestScoreDesert)
                {
                    PlayerPrefs.SetInt("PlayerBestScore", playerScore);
                    playerBestTotalScore += playerScore - playerBestScoreDesert;
                    playerBestScoreDesert = playerScore;
                    NativeOSManager.Instance.SaveScore(playerBestTotalScore);
                }

                playerBestScore = playerBestScoreDesert;
                break;
            case GameScene.Winter:
                if (playerScore > playerBestScoreWinter)
                {
                    PlayerPrefs.SetInt("PlayerBestScoreWinter", playerScore);
                    playerBestTotalScore += playerScore - playerBestScoreWinter;
                    playerBestScoreWinter = playerScore;
                    NativeOSManager.Instance.SaveScore(playerBestTotalScore);
                }

                playerBestScore = playerBestScoreWinter;
                break;
            case GameScene.Arena:
                if (playerScore > playerBestScoreArena)
                {
                    PlayerPrefs.SetInt("PlayerBestScoreArena", playerScore);
                    playerBestTotalScore += playerScore - playerBestScoreArena;
                    playerBestScoreArena = playerScore;
                    NativeOSManager.Instance.SaveScore(playerBestTotalScore);
                }

                playerBestScore = playerBestScoreArena;
                break;
            case GameScene.Diekar:
                if (playerScore > playerBestScoreDiekar)
                {
                    PlayerPrefs.SetInt("PlayerBestScoreDiekar", playerScore);
                    playerBestTotalScore += playerScore - playerBestScoreDiekar;
                    playerBestScoreDiekar = playerScore;
                    NativeOSManager.Instance.SaveScore(playerBestTotalScore);
                }

                playerBestScore = playerBestScoreDiekar;
                break;
        }

        // The local total shadows the field, so it is copied back here; in Main or Clean the total
        // is updated while playerBestScore keeps its old value.
        this.playerBestTotalScore = playerBestTotalScore;
    }

    public void Rumble()
    {
        Handheld.Vibrate();
    }

    public void StartMusic()
    {
        // Rewinds so the music always starts from the beginning.
        musicSource.time = 0f;
        musicSource.Play();
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    protected void OnApplicationPause(bool pauseStatus)
    {
        // A false pauseStatus means the app is resuming; the pause modal opens only during a run
        // with no modal already open.
        if (gameStatus == GameStatus.During  
            && !pauseStatus 
            && ScreenManager.Instance.currentModal == null)
        {
            ScreenManager.Instance.OpenModal(ModalScreen.ModalScreens.ModalPause);
        }
    }

    private void SwitchLanguage()
    {
    }

    public static void TriggerBusted()
    {
        InGameScreen.Instance.TriggerBusted();
    }
}
