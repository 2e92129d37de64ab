/// <summary>
/// The full-size screens of the game. Unavailable comes first so that it is the default value:
/// the screen the game starts on, and what a screen's screenType reads until it is set.
/// </summary>
public enum GameScreens
{
    Unavailable,
    InGame,
    LoadingScreen,
    MapSelection,
    OilSelection,
    Reload,
    Result,
    Gift,
    FreeGift,
    Settings,
    Shop
}
