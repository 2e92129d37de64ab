using UnityEngine;

/// <summary>
/// The screen a run ends on (InGameScreen's wasted and busted ends). It leads on to another run
/// through Reload, to the Gift and FreeGift screens and to the oil shop; those come back here.
/// </summary>
public class ResultScreen : GameScreen
{
    public override void EnterScreen()
    {
        screenType = GameScreens.Result;
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    public void PlayAgain()
    {
        OpenScreen(GameScreens.Reload);
    }

    public void OpenGiftScreen()
    {
        OpenScreen(GameScreens.Gift);
    }

    public void OpenFreeGiftScreen()
    {
        OpenScreen(GameScreens.FreeGift);
    }

    public void OpenOilScreen()
    {
        OpenScreen(GameScreens.OilSelection);
    }

    void OpenScreen(GameScreens screen)
    {
        Singleton<ScreenManager>.Instance.ChangeScreen(screen);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }
}
