/*
 * Shows the oil packs for sale. EnterScreen resets the scroll and layout position and fills each
 * OilElement's price text from NativeOSManager. Each buy button passes its element index, and the
 * matching BundleId goes to BuyItem. The static IdToData table pairs each store id with an oil
 * amount and a Cars value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OilScreen : GameScreen
{
    public Scrollbar Scrollbar;
    public RectTransform LayoutGroup;
    public OilElement[] OilElements;
    /// <summary>
    /// Filled once by the static constructor before OilScreen is first used; keyed by the same kind
    /// of id that OilElement.BundleId holds.
    /// </summary>
    public static readonly Dictionary<string, OilData> IdToData;

    static OilScreen()
    {
        IdToData = new Dictionary<string, OilData>
        {
            {"com.torvitix.furyroad.oilpack250",  new OilData(250,    0)},
            {"com.torvitix.furyroad.oilpack500",  new OilData(500,    1)},
            {"com.torvitix.furyroad.oilpack1000", new OilData(1000,   2)},
            {"com.torvitix.furyroad.oilpack2500", new OilData(2500,   3)},
            {"com.torvitix.furyroad.oilpack5000", new OilData(5000,   4)},
            {"com.torvitix.furyroad.oilpack10000",new OilData(10000,  5)},
        };
    }
    
    [System.Serializable]
    public class OilElement
    {
            public Text PriceField;
            public string BundleId;
    }

    public class OilData
    {
        public readonly int Oil;
        public readonly int Cars;

        public OilData(int oil, int cars)
        {
            Oil = oil;
            Cars = cars;
        }
    }
    public override void EnterScreen()
    {
        screenType = GameScreens.OilSelection;
        Scrollbar.value = 0.99f; // don't 1f because OnScrollChange doesn't trigger
        GetPricesData();
        Vector3 position = LayoutGroup.localPosition;
        // Puts the layout group back at y = -90 each time the screen opens, so it starts in the
        // same place whatever was scrolled before.
        position.y = -90;
        LayoutGroup.localPosition = position;
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    public void GoBackButton()
    {
        Singleton<ScreenManager>.Instance.ChangeScreen(Singleton<ScreenManager>.Instance.previousScreen);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero);
    }

    /// <summary>
    /// id is a position in OilElements, not a key of IdToData; an id outside the array throws
    /// before any purchase starts.
    /// </summary>
    public void BuyOilButtonPressed(int id)
    {
        // Based on received id, buy the corresponding oil pack
        Singleton<NativeOSManager>.Instance.BuyItem(OilElements[id].BundleId);
    }

    public void GetPricesData()
    {
        // Runs for every element on each EnterScreen, so prices are fetched again every time the
        // screen opens.
        for(int i = 0; i < OilElements.Length; ++i)
        {
            Debug.Log("OilScreen=" + OilElements[i].BundleId);
            OilElements[i].PriceField.text = Singleton<NativeOSManager>.Instance.GetPrice(OilElements[i].BundleId).ToString();
        }
    }

    protected void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            GoBackButton();
    }


}
