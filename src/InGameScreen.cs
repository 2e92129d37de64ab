/*
 * Runs the in-game HUD and the pre-race menu. EnterScreen applies the saved audio, frame-rate and
 * shadow settings, and resets the game when arriving from a fresh launch, the shop or a reload.
 * StartGame moves the shared static GameManager.gameStatus from Start to During. PUpdate,
 * registered in OnEnable, reads that status every frame to start the run, tick the score, punish a
 * blocked car, flash the radioactive icon and open pause. TriggerBusted and TriggerWasted set the
 * status to Finish, save the score, pick a localized end sprite and run WastedAnimation, which
 * slows time and then switches to the Result screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using I2.Loc;
using Unity.LiveTune;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

public class InGameScreen : GameScreen, IPUpdate
{
	public GameObject logo;
	
	public GameObject startButtons;
	public GameObject startMissions;
	public GameObject driveInfo;

    public Sprite bustedSprite;
	public Sprite wastedSprite;

    public Sprite bustedSpriteChinese;
    public Sprite bustedSpriteJapanese;

    public Sprite wastedSpriteChinese;
    public Sprite wastedSpriteJapanese;

    public GameObject WinterGradient;
    public GameObject checkPoint;
    private RectTransform _checkpointRect;
    private Text _checkpoinText;
    public Color checkpoinTextColor;

    public GameObject wastedScreen;

    public UnityEngine.UI.Image wastedImg;
    public UnityEngine.UI.Image wastedBg;
    public Transform wastedTransform;
    public Color wastedStartColor;
    public Color wastedEndColor;

    public Text scoreTxt;
	public Text cashTxt;

    public RectTransform scoreRectTransform;
    public RectTransform cashRectTransform;

    public Image selectItemBtnImg;
	public Image selectMapBtnImg;

	public bool showRadiactiveIcon = false;
	private float radiactiveFlashTime = 0.2f;
	public Image radiactiveIcon;
	private float radiactiveTimer = 0f;

    public GameObject inGameLayer;
    public Transform oilDropFinalPos;

    /// <summary>
    /// Assigned both in Awake and in EnterScreen, so other scripts can reach this screen as soon as
    /// the object wakes.
    /// </summary>
    public static InGameScreen Instance { get; private set; }
    private Vector3 scoreNormalSize = new Vector3(1, 1, 1);
    /// <summary>
    /// Starting scale for the score and cash pop: DOScale(...).From() jumps to 2.4 and shrinks back
    /// to 1.
    /// </summary>
    private Vector3 scoreBigSize = new Vector3(2.4f, 2.4f, 1);
    /// <summary>
    /// Grows by three times deltaTime while driving; each time it passes 1 a point is added, so the
    /// score rises about three points per second.
    /// </summary>
    private float scoreTimer = 0;


    public GameObject Settings;

    public override void EnterScreen()
    {
		if(LiveTune.IsSnapshotRunning()){
			LiveTune.EndSnapshot();
		}
        // Caches the checkpoint rect and its first child's Text; ShowCheckpointText uses both, so
        // it needs EnterScreen to have run first.
        _checkpointRect = checkPoint.GetComponent<RectTransform>();
        _checkpoinText = checkPoint.transform.GetChild(0).GetComponent<Text>();
        // The winter gradient is shown only in the Winter scene and hidden in every other scene.
        WinterGradient.SetActive(GameManager.LoadedGameScene == GameManager.GameScene.Winter);

		Instance = this;
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.EngineStart, 0.2f, Vector3.zero, true, true);

		screenType = GameScreens.InGame;
		PlayerPrefs.SetInt("WatchedVideo", 0);

        // A MuteOption of 1 mutes by zeroing the global AudioListener volume; any other value,
        // including a missing key (default 0), restores full volume.
        if (PlayerPrefs.GetInt("MuteOption", 0) == 1)
        {
            GameManager.isMuted = true;
            AudioListener.volume = 0;
        }
        else
        {
            GameManager.isMuted = false;
            AudioListener.volume = 1;
        }

		// With battery saver on, the target frame rate ends at the low-quality value and shadows
		// are disabled.
		if (PlayerPrefs.GetInt("BatterySaver", 0) == 1)
		{
            if (PlayerPrefs.GetInt("SupportHQ") == 1)
                Application.targetFrameRate = GameManager.HQ_Framerate;
            else
                Application.targetFrameRate = GameManager.LQ_Framerate;
			Application.targetFrameRate = GameManager.LQ_Framerate;
			QualitySettings.shadows = ShadowQuality.Disable;
			Singleton<GameManager>.Instance.batterySaver = true;
		}
		else
		{
            // SupportHQ is read with a default of 0, so a missing key gives the low-quality frame
            // rate.
            if (PlayerPrefs.GetInt("SupportHQ") == 1)
                Application.targetFrameRate = GameManager.HQ_Framerate;
            else
                Application.targetFrameRate = GameManager.LQ_Framerate;
			QualitySettings.shadows = ShadowQuality.HardOnly;
			Singleton<GameManager>.Instance.batterySaver = false;
		}

        // On pressure-capable devices, TouchPressure defaults to 1 the first time, and the car
        // control object is asked to refresh its settings.
        if(Input.touchPressureSupported)
        {
            if (!PlayerPrefs.HasKey("TouchPressure"))
                PlayerPrefs.SetInt("TouchPressure", 1);
            
            FindObjectOfType<UnityStandardAssets.Vehicles.Car.CarUserControl>().RefreshSettings();
        }

        // A fresh launch, a return from the shop or a reload counts as a new run. The game is
        // reinitialized and the status is reset to Start, so the menu waits for input.
        if(Singleton<ScreenManager>.Instance.previousScreen == GameScreens.Unavailable ||
           Singleton<ScreenManager>.Instance.previousScreen == GameScreens.Shop ||
           Singleton<ScreenManager>.Instance.previousScreen == GameScreens.Reload)
        {
            driveInfo.SetActive(false);

            Singleton<GameManager>.Instance.Init();
            GameManager.gameStatus = GameManager.GameStatus.Start;
			if(LiveTune.IsSnapshotRunning()){
				LiveTune.EndSnapshot();
			}
        }

        // Returning from settings only hides the driving HUD. Nothing is reset.
        if(Singleton<ScreenManager>.Instance.previousScreen == GameScreens.Settings)
        {
            driveInfo.SetActive(false);
        }

        // Only a fresh launch or a reload counts toward runsSinceGameOpened. The doubles-unlock
        // check runs 0.1 seconds later.
        if(Singleton<ScreenManager>.Instance.previousScreen == GameScreens.Unavailable ||
           Singleton<ScreenManager>.Instance.previousScreen == GameScreens.Reload)
        {
            GameManager.runsSinceGameOpened++;
            Singleton<BundleManager>.Instance.CheckForBundleOpening();
            Utils.CallDelayCoroutine(delegate ()
            {
                Singleton<UnlockableManager>.Instance.CheckForDoublesUnlock();
            }, 0.1f);
        }

        // When the PlayForEverGear gear is available and the Garbage car is still locked, the car
        // is unlocked and a message is shown. On later entries the car is no longer locked, so the
        // message appears once.
        if (Singleton<ItemManager>.Instance.Initialized)
        {
            if (Singleton<ItemManager>.Instance.IsGearAvailable((int)GearScript.Perks.PlayForEverGear) && Singleton<ItemManager>.Instance.IsCarLocked((int)Autos.Garbage))
            {
                Singleton<ModalManager>.Instance.ShowMessage("Otomo " + ScriptLocalization.Get("Unlocked"));
                Singleton<ItemManager>.Instance.UnlockCar((int)Autos.Garbage);
            }
        }
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
		ExitScreen();
    }

#region Button Functions
    /// <summary>
    /// Pops the checkpoint banner from zero to full scale, fades its text, then hides it. The
    /// tweens use unscaled time through SetUpdate(true), while the WaitForSeconds waits follow
    /// Time.timeScale.
    /// </summary>
    public IEnumerator ShowCheckpointText(float scaleDuration, float fadeDuration)
    {
        // Restores the text colour, because the previous call faded its alpha to 0.
        _checkpoinText.color = checkpoinTextColor;
        checkPoint.transform.localScale = Vector3.zero;
        checkPoint.SetActive(true);

        _checkpointRect.DOScale(1, scaleDuration).SetUpdate(true);
        yield return new WaitForSeconds(scaleDuration);

        _checkpoinText.DOFade(0, fadeDuration).SetUpdate(true);
        yield return new WaitForSeconds(fadeDuration);

        checkPoint.SetActive(false);

    }

    public void OpenCarsScreen()
    {
		Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Shop);
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

	public void OpenMapScreen()
	{
		Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.MapSelection);
		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
	}

	public void OpenWeaponsScreen()
    {
		Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Shop);
    }

    /// <summary>
    /// During a run, settings open as an overlay on this screen, so the run is not left. Otherwise
    /// a normal screen change happens.
    /// </summary>
    public void OpenOptionsScreen()
    {
        if(GameManager.gameStatus == GameManager.GameStatus.During)
        {
            Settings.SetActive(true);

            Settings.GetComponent<SettingsScreen>().EnterScreen();
        }
        else
        {
			Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Settings);
		}

		Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

    public void OpenResultScreen()
    {
		Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Result);
    }

    /// <summary>
    /// Called from the UI, or from PUpdate on an arrow key while the status is Start. Setting
    /// During here is what makes PUpdate start scoring. The LiveTune snapshot is timed for 120
    /// seconds.
    /// </summary>
    public void StartGame()
    {
		LiveTune.StartTimedSnapshot(LT_SceneSnapshot.instance.snapshotName, 120);


	    // Alpha is forced to 1 before the 0.5-second fade-out, so the fade starts from a visible
	    // logo even if OnEnable's fade-in is still running.
	    var logoImage = logo.GetComponent<Image>();
		    var logoColor = logoImage.color;
		    logoColor.a = 1;
		    logoImage.color = logoColor;
	    logoImage.DOFade(0, 0.5f);
        // SmokyGear increments smokeSelection and NitroGear increments nitroSelection.
        if(PlayerPrefs.GetInt("ActiveGear", 0) == (int)GearScript.Perks.SmokyGear)
        {
            Singleton<UnlockableManager>.Instance.smokeSelection ++;
        }
        if(PlayerPrefs.GetInt("ActiveGear", 0) == (int)GearScript.Perks.NitroGear)
        {
            Singleton<UnlockableManager>.Instance.nitroSelection ++;
        }

		GameManager.gameStatus = GameManager.GameStatus.During;
		driveInfo.SetActive(true);
		startButtons.SetActive(false);
		startMissions.SetActive(false);
		CarScript.Instance.CarStart();
        Singleton<CameraScript>.Instance.SetCamera();
		Singleton<MusicManager>.Instance.PlayMusic(MusicManager.Track.Ingame);
        Singleton<TribalDrumsManager>.Instance.Start();
        // The analytics event names the car and gear with Unity's "(Clone)" suffix stripped and
        // whitespace trimmed.
        var eventName = "StartGame";
        var eventData = new Dictionary<string, object>
        {
            {
                "car",
                Singleton<GameManager>.Instance.activeCar.name.Replace("(Clone)", string.Empty).Trim()
            },
            {
                "gear",
                Singleton<GameManager>.Instance.activeGear.name.Replace("(Clone)", string.Empty).Trim()
            }
        };
		Analytics.CustomEvent( eventName, eventData);

		// In the Arena scene, the arena is set up and then waits secondsWithoutEnemies before
		// spawning, using a coroutine run on this screen.
		if (GameManager.LoadedGameScene == GameManager.GameScene.Arena)
        {
            var arena = Singleton<Arena>.Instance;
            arena.SceneSetup();
            this.StartCoroutine(arena.WaitSecondsForSpawn(arena.secondsWithoutEnemies));
        }
        DalnorelGameplay.instance.Restart();
    }

    public void PauseButton()
    {
		Singleton<ScreenManager>.Instance.OpenModal(ModalScreen.ModalScreens.ModalPause, string.Empty);
    }

    public void UpdateValues()
    {
		cashTxt.text = Singleton<GameManager>.Instance.playerCash.ToString();
		scoreTxt.text = Singleton<GameManager>.Instance.playerScore.ToString();
    }

    /// <summary>
    /// With a gear active, TriggerEmp gets the first chance, and Busted runs only if it returns
    /// false. Without a gear, Busted runs directly.
    /// </summary>
    public void TriggerBusted()
    {
        if (Singleton<GameManager>.Instance.activeGear)
        {
            if (!GearScript.Instance.TriggerEmp())
                Busted();
        }
        else
            Busted();
    }
	
    /// <summary>
    /// The nuclear gear effect fires when a gear is present, but it does not stop the run from
    /// ending. The car stops and explodes, and the score is saved.
    /// </summary>
    public void TriggerWasted()
    {
        if(Singleton<GameManager>.Instance.activeGear != null)
            GearScript.Instance.TriggerNuclear();

		GameManager.gameStatus = GameManager.GameStatus.Finish;
        CarScript.Instance.CarStop();
		CarScript.Instance.Explode();
		Singleton<GameManager>.Instance.SaveScore();
        Singleton<UnlockableManager>.Instance.wastedTimes++;

        // "zh" and "ja" get localized sprites and every other language code gets the default.
        // Busted reuses this same image component.
        switch(I2.Loc.LocalizationManager.CurrentLanguageCode)
        {
            case "zh":
                wastedImg.sprite = wastedSpriteChinese;
                break;
            case "ja":
                wastedImg.sprite = wastedSpriteJapanese;
                break;
            default:
                wastedImg.sprite = wastedSprite;
                break;
        }

        WastedAnimation();
    }

	public void Busted()
	{
        // With debugNoBusted set, it returns before anything changes, so the run continues.
        if (Singleton<GameManager>.Instance.debugNoBusted)
            return;

		GameManager.gameStatus = GameManager.GameStatus.Finish;
        CarScript.Instance.CarStop();
		Singleton<GameManager>.Instance.SaveScore();
        Singleton<UnlockableManager>.Instance.bustedTimes++;

        switch(I2.Loc.LocalizationManager.CurrentLanguageCode)
        {
            case "zh":
                wastedImg.sprite = bustedSpriteChinese;
                break;
            case "ja":
                wastedImg.sprite = bustedSpriteJapanese;
                break;
            default:
                wastedImg.sprite = bustedSprite;
                break;
        }

        WastedAnimation();
    }

	/// <summary>
	/// Mutes the radioactive-area sound and shows the end overlay. Unless TimeFreezeGear is active,
	/// timeScale is tweened from 1 to 0.33 and fixedDeltaTime from 0.02 to 0.006 over one unscaled
	/// second.
	/// </summary>
	private void WastedAnimation()
    {
        Singleton<SfxManager>.Instance.radioactiveArea.volume = 0;
		wastedScreen.SetActive(true);
		startButtons.SetActive(false);
		driveInfo.SetActive(false);

        if(PlayerPrefs.GetInt("ActiveGear", 0) != (int)GearScript.Perks.TimeFreezeGear)
        {
		    DG.Tweening.DOTween.To(x => { Time.timeScale = x; }, 1, 0.33f, 1).SetUpdate(true);
		    DG.Tweening.DOTween.To(x => { Time.fixedDeltaTime = x; }, 0.02f, 0.006f, 1).SetUpdate(true);
        }

        // The sprite starts transparent at double size. At 2 seconds it turns opaque and scales
        // from 2 to 1 in 0.1 seconds.
        wastedImg.color = new Color(1, 1, 1, 0);
		wastedBg.color = wastedStartColor;

        // show logo with big size, and alpha zero
        wastedTransform.transform.localScale = new Vector3(2, 2, 1);

        DG.Tweening.Sequence wastedSequence = DOTween.Sequence();
        // Timeline: endgame music at 0.7 s, background colour at 1 s, sprite shown at 2 s, sprite
        // fade from 3.5 s to 4 s. SetUpdate(true) applies to the whole sequence, so these are real
        // seconds despite the slowdown.
        wastedSequence.InsertCallback(0.7f, ()=>
        {
            Singleton<MusicManager>.Instance.PlayMusic(MusicManager.Track.Endgame);
            Singleton<TribalDrumsManager>.Instance.Stop();
        });
        wastedSequence.Insert(1, wastedBg.DOColor(wastedEndColor, 0.2f)).SetUpdate(true);
        wastedSequence.InsertCallback(2, ()=>
        {
            wastedImg.color = new Color(1, 1, 1, 1);
        });
        wastedSequence.Insert(2, wastedTransform.DOScale(new Vector3(1, 1, 1), 0.1f)).SetUpdate(true);
        // Insert returns the sequence, so OnComplete fires after the whole sequence. It restores
        // timeScale 1 and fixedDeltaTime 0.02 whether or not time was slowed, then goes to the
        // Result screen.
        wastedSequence.Insert(3.5f, wastedImg.DOFade(0, 0.5f)).SetUpdate(true).OnComplete(()=>
        {
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Page, 0.5f, Vector3.zero, true, false);
			Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Result);
		});
    }

#endregion

	protected void Awake()
	{
		Instance = this;
	}

	protected void Start()
    {
        OilDrop.Instance.inGameLayer = inGameLayer;
        OilDrop.Instance.oilDropFinalPos = oilDropFinalPos;
    }

	protected void OnEnable()
	{
        // ResetSize is subscribed to the pause modal's resume event and unsubscribed in OnDisable.
        ModalPause.ResumeGame += ResetSize;

        ResetSize();

        Singleton<MusicManager>.Instance.PlayMusic(MusicManager.Track.Menu);

        // set selectItemBtn fade animation
        selectItemBtnImg.DOKill();
        Color color = selectItemBtnImg.color;
        color.a = 1;
        selectItemBtnImg.color = color;
        selectItemBtnImg.DOFade(0.1f, 0.5f).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo);

        // select select map btn animation
        selectMapBtnImg.DOKill();
        color = selectMapBtnImg.color;
        color.a = 1;
        selectMapBtnImg.color = color;
        selectMapBtnImg.DOFade(0.1f, 0.5f).SetEase(Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(0.5f);

        // After a fresh launch, missions appear after 3 seconds. After a reload they appear at
        // once. Both cases are skipped if no StartMissionsManager instance exists.
        if(Singleton<ScreenManager>.Instance.previousScreen == GameScreens.Unavailable)
        {
            Utils.CallDelayCoroutine(delegate
            {
                if(StartMissionsManager.Instance)
                    StartMissionsManager.Instance.ShowMissions();
            }, 3f);
        }

        if(Singleton<ScreenManager>.Instance.previousScreen == GameScreens.Reload)
        {
            if(StartMissionsManager.Instance)
                StartMissionsManager.Instance.ShowMissions();
        }

        var logoImage = logo.GetComponent<Image>();
        var logoColor = logoImage.color;
        logoColor.a = 0;
        logoImage.color = logoColor;
        logoImage.DOKill();
        logoImage.DOFade(1, 0.5f);

		driveInfo.SetActive(false);
		startButtons.SetActive(true);
		startMissions.SetActive(true);
		wastedScreen.SetActive(false);

		// Registers PUpdate for per-frame calls. OnDisable removes it, so only an enabled screen
		// is updated.
		DefaultPUpdate.AddConstantPUpdate(this);
	}

	protected void OnDisable()
	{
		DefaultPUpdate.RemoveConstantPUpdate(this);
        ModalPause.ResumeGame -= ResetSize;
    }

	public void PUpdate()
	{
		if (GameManager.gameStatus == GameManager.GameStatus.Start)
		{
			// Any arrow key starts the run while the status is Start.
			if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow))
			{
				StartGame();
			}
		}

		if (GameManager.gameStatus == GameManager.GameStatus.During)
		{
			scoreTimer += Time.deltaTime * 3;

			// Once carBlockedCounter exceeds 8 on ice or 5 elsewhere, 999 damage is added on every
			// frame it stays over.
			float blockedLimit = CarScript.Instance.CarController.IsOnIce ? 8f : 5f;
			if (CarScript.Instance.carBlockedCounter > blockedLimit)
			{
				Singleton<GameManager>.Instance.carDamage += 999;
			}

			// Example: at 60 fps, deltaTime × 3 ≈ 0.05 per frame, so a point is added about every
			// 21 frames. Resetting to 0 discards the excess.
			if (scoreTimer > 1)
			{
				Singleton<GameManager>.Instance.playerScore += 1;
				scoreTimer = 0f;
			}

			// The icon toggles every 0.2 seconds. When the flag is off, the icon is hidden and the
			// timer cleared, so the next flash begins with a full interval.
			if (showRadiactiveIcon)
			{
				radiactiveTimer += Time.deltaTime;
				if (radiactiveTimer > radiactiveFlashTime)
				{
					radiactiveIcon.enabled = !radiactiveIcon.enabled;
					radiactiveTimer = 0;
				}
			}
			else
			{
				radiactiveIcon.enabled = false;
				radiactiveTimer = 0;
			}

			// Escape opens pause only while timeScale is above zero.
			if(Input.GetKeyDown(KeyCode.Escape) && Time.timeScale > 0f)
			{
				PauseButton();
			}
		}
	}

    void ResetSize()
    {
        scoreRectTransform.localScale = scoreNormalSize;
        cashRectTransform.localScale = scoreNormalSize;
    }

    /// <summary>
    /// Snaps to normal size and kills any running tween, then From() jumps the rect to 2.4 and
    /// shrinks it to 1 over 0.2 seconds, so rapid calls restart cleanly.
    /// </summary>
    public void EnlargeScoreAnim()
    {
        scoreRectTransform.localScale = scoreNormalSize;
        scoreRectTransform.DOKill();
        scoreRectTransform.DOScale(scoreBigSize, 0.2f).From();
    }

    public void EnlargeCashAnim()
    {
        cashRectTransform.localScale = scoreNormalSize;
        cashRectTransform.DOKill();
        cashRectTransform.DOScale(scoreBigSize, 0.2f).From();
    }
}
