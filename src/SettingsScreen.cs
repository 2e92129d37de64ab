using UnityEngine;

/// <summary>
/// The options screen. InGameScreen opens it either through ScreenManager or, during a run, as an
/// overlay by activating it and calling EnterScreen itself.
/// </summary>
public class SettingsScreen : GameScreen
{
    public override void EnterScreen()
    {
        screenType = GameScreens.Settings;
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }
}
