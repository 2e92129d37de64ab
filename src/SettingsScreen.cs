using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// The options screen. InGameScreen opens it either through ScreenManager or, during a run, as an
/// overlay by activating it and calling EnterScreen itself.
/// </summary>
public class SettingsScreen : GameScreen
{
    public Toggle muteToggle;
    public Toggle batterySaverToggle;
    public Toggle touchPressureToggle;

    /// <summary>
    /// The switches show the stored options, read the way InGameScreen and CarUserControl read
    /// them.
    /// </summary>
    public override void EnterScreen()
    {
        screenType = GameScreens.Settings;
        muteToggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt("MuteOption", 0) == 1);
        batterySaverToggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt("BatterySaver", 0) == 1);
        touchPressureToggle.SetIsOnWithoutNotify(PlayerPrefs.GetInt("TouchPressure") == 1);
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    public void SetMute(bool muted)
    {
        PlayerPrefs.SetInt("MuteOption", muted ? 1 : 0);
        GameManager.isMuted = muted;
        AudioListener.volume = muted ? 0 : 1;
    }

    /// <summary>
    /// InGameScreen applies the stored choice when it is entered next.
    /// </summary>
    public void SetBatterySaver(bool on)
    {
        PlayerPrefs.SetInt("BatterySaver", on ? 1 : 0);
    }

    public void SetTouchPressure(bool on)
    {
        PlayerPrefs.SetInt("TouchPressure", on ? 1 : 0);
        FindObjectOfType<CarUserControl>().RefreshSettings();
    }

    public void RestorePurchases()
    {
        Singleton<NativeOSManager>.Instance.RestoreCompletedTransactions(true);
    }

    /// <summary>
    /// Opened as an overlay during a run, ScreenManager never left the in-game screen, so the
    /// overlay only closes; otherwise the in-game screen is entered again.
    /// </summary>
    public void GoBack()
    {
        if (Singleton<ScreenManager>.Instance.currentScreen.screenType == GameScreens.Settings)
            Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.InGame);
        else
            ExitScreen();
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }
}
