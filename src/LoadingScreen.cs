/*
 * Freezes game time and mutes audio while shown and pulses an Image's alpha. On leaving it
 * restores time and volume, keeping the mute setting, then notifies listeners and hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : GameScreen
{
    public float PulseTime = 3;
    public Image Image;

    protected void Update()
    {
        // Unscaled time keeps the pulse running while EnterScreen holds timeScale at 0; the modulo
        // wraps timer into [0, PulseTime).
        timer += Time.unscaledDeltaTime;
        timer %= PulseTime;

        var radians = timer * Mathf.PI * 2 / PulseTime;
        // Alpha swings from 0.5 to 1.5; e.g. PulseTime 3 and timer 0.75 give radians π/2 and alpha
        // 1.5.
        var alpha = 1f + Mathf.Sin(radians) * 0.5f;

        var color = Image.color;
        color.a = alpha;
        Image.color = color;
    }
    float timer = 0;

    #region Implementations
    public override void EnterScreen()
    {
        Time.timeScale = 0.0f;
        AudioListener.volume = 0f;
        screenType = GameScreens.LoadingScreen;
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        Time.timeScale = 1f;
        if (GameManager.isMuted)
        {
            AudioListener.volume = 0.0f;
        }
        else
        {
            AudioListener.volume = 1f;
        }
        ScreenTransition();
        ExitScreen();
    }
    #endregion
}
