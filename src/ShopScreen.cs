using UnityEngine;

/// <summary>
/// The car and gear shop. It shows one item (a car, or a gear when showingGear is set, at
/// itemIndex in ItemManager's arrays); NativeOSManager calls back into it when a purchase ends.
/// </summary>
public class ShopScreen : GameScreen
{
    /// <summary>
    /// The shop's purchase buttons.
    /// </summary>
    public GameObject buttons;

    public bool showingGear;
    public int itemIndex;

    public static ShopScreen Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    public override void EnterScreen()
    {
        Instance = this;
        screenType = GameScreens.Shop;
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    /// <summary>
    /// Shows the purchase buttons again once a purchase has ended.
    /// </summary>
    public void ShowButtons()
    {
        buttons.SetActive(true);
    }

    /// <summary>
    /// Gives the player the item the shop is showing.
    /// </summary>
    public void UnlockItem()
    {
        if (showingGear)
            ItemManager.Instance.AddGear(itemIndex);
        else
            ItemManager.Instance.AddCar(itemIndex);
    }
}
