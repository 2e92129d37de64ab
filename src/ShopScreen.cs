using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The car and gear shop. It shows one item (a car, or a gear when showingGear is set, at
/// itemIndex in ItemManager's arrays), walking ItemManager's display order; NativeOSManager calls
/// back into it when a purchase ends.
/// </summary>
public class ShopScreen : GameScreen
{
    /// <summary>
    /// The shop's buttons (browse, choose, buy, back), hidden while a purchase runs so the shown
    /// item cannot change before it is unlocked.
    /// </summary>
    public GameObject buttons;
    public GameObject chooseButton;
    public GameObject buyButton;

    /// <summary>
    /// Shown when the item on show is the player's active car or gear.
    /// </summary>
    public GameObject chosenMark;

    public Text nameTxt;
    public Text stateTxt;

    public bool showingGear;
    public int itemIndex;

    // Position of the shown item in carIndexOrdered or gearIndexOrdered.
    private int position;

    public static ShopScreen Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    public override void EnterScreen()
    {
        Instance = this;
        screenType = GameScreens.Shop;
        ShowItems(false);
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    /// <summary>
    /// Shows the cars, or the gears, starting at the active one.
    /// </summary>
    public void ShowItems(bool gear)
    {
        showingGear = gear;
        position = Ordered().IndexOf(ActiveItem());
        ShowItem();
    }

    public void SwitchItems()
    {
        ShowItems(!showingGear);
    }

    public void NextItem()
    {
        position = (position + 1) % Ordered().Count;
        ShowItem();
    }

    public void PreviousItem()
    {
        position = (position + Ordered().Count - 1) % Ordered().Count;
        ShowItem();
    }

    /// <summary>
    /// The item becomes ActiveCar or ActiveGear, and the player's car and gear are spawned again
    /// the way ReloadScreen does it.
    /// </summary>
    public void ChooseItem()
    {
        PlayerPrefs.SetInt(showingGear ? "ActiveGear" : "ActiveCar", itemIndex);
        Singleton<GameManager>.Instance.ItemsSetup();
        ShowItem();
    }

    /// <summary>
    /// Asks the store for the item; NativeOSManager shows the buttons again when it answers.
    /// </summary>
    public void BuyItem()
    {
        buttons.SetActive(false);
        Singleton<NativeOSManager>.Instance.BuyItem(StoreId());
    }

    public void GoBack()
    {
        Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.InGame);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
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
        ShowItem();
    }

    /// <summary>
    /// Name and state of the item at position; Available items that are not active can be chosen,
    /// NotAvailable ones with a store id bought, Locked ones neither.
    /// </summary>
    private void ShowItem()
    {
        var items = Singleton<ItemManager>.Instance;
        itemIndex = Ordered()[position];
        var state = showingGear ? items.gearAvailability[itemIndex] : items.carAvailability[itemIndex];
        bool chosen = itemIndex == ActiveItem();

        nameTxt.text = showingGear ? items.gearName[itemIndex] : items.carName[itemIndex];
        stateTxt.text = state.ToString();
        chosenMark.SetActive(chosen);
        chooseButton.SetActive(state == ItemManager.ItemAvailability.Available && !chosen);
        buyButton.SetActive(state == ItemManager.ItemAvailability.NotAvailable && StoreId() != string.Empty);
    }

    private List<int> Ordered()
    {
        return showingGear ? Singleton<ItemManager>.Instance.gearIndexOrdered : Singleton<ItemManager>.Instance.carIndexOrdered;
    }

    // The defaults are the ones GameManager.ItemsSetup spawns with.
    private int ActiveItem()
    {
        return showingGear ? PlayerPrefs.GetInt("ActiveGear", 5) : PlayerPrefs.GetInt("ActiveCar", 0);
    }

    private string StoreId()
    {
        return showingGear ? Singleton<ItemManager>.Instance.gearIosBundleId[itemIndex] : Singleton<ItemManager>.Instance.carIosBundleId[itemIndex];
    }
}
