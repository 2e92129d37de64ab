using System;
using UnityEngine;

/// <summary>
/// The pause dialog. Opening it stops game time; Resume (the resume button) dismisses it, which
/// gives time back and raises ResumeGame.
/// </summary>
public class ModalPause : ModalScreen
{
    /// <summary>
    /// Raised when the game resumes from this pause.
    /// </summary>
    public static event Action ResumeGame;

    private float timeScaleBeforePause = 1f;

    public override void EnterScreen()
    {
        screenType = ModalScreens.ModalPause;

        // The time scale in use (a slow motion, say) is kept and put back on resume.
        timeScaleBeforePause = Time.timeScale;
        Time.timeScale = 0f;
        GameManager.isGamePaused = true;
    }

    public override void LeaveScreen()
    {
        Time.timeScale = timeScaleBeforePause;
        GameManager.isGamePaused = false;

        if (ResumeGame != null)
            ResumeGame();
    }

    /// <summary>
    /// The resume button's handler.
    /// </summary>
    public void Resume()
    {
        Singleton<ScreenManager>.Instance.DismissModal(true);
    }
}
