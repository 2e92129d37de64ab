/// <summary>
/// ScreenManager.currentScreen is a GameScreens value (Result and Shop have no screen object), and
/// callers read it as currentScreen.screenType; this gives the value that member.
/// </summary>
public static class GameScreensExtensions
{
    extension(GameScreens screen)
    {
        public GameScreens screenType => screen;
    }
}
