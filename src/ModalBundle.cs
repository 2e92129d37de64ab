/*
 * Shows one purchasable bundle in a modal. SetObjectData stores the bundle index and fills in the
 * price from the native store data. BuyBundle starts the purchase for that bundle's id, and
 * DismissButton closes the modal through ScreenManager. Awake makes the most recently awakened
 * instance the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModalBundle : ModalScreen
{
    [HideInInspector] public int bundleIndex;

    public Text bundlePriceTxt;
    public Button bundleBuyBtn;
    public Button backBtn;

    public static ModalBundle Instance { get; private set; } // This class is a singleton

    #region Implementations
    public override void EnterScreen()
    {
        screenType = ModalScreens.ModalBundle;
    }

    public override void LeaveScreen()
    {
    }
    #endregion

    private void Awake()
    {
        Instance = this;
    }

    public override void SetObjectData(object data)
    {
        // data must be a boxed int; unboxing anything else throws. The index selects the entry of
        // BundleManager's bundle list used here and in BuyBundle.
        bundleIndex = (int)data;
        SetupModal(true);
    }

    protected virtual void SetupModal(bool setupIsOKCancelButtons = true)
    {
        // Without store item data the price text is blanked and the buy button is made
        // non-interactable, so the button cannot start a purchase until prices exist.
        if (NativeOSManager.Instance.itemDataAvailable)
        {
            bundleBuyBtn.interactable = true;
            string bundleID = BundleManager.Instance.bundle[bundleIndex].bundleId;

            Debug.Log("BUNDLE BUNDLE: "+bundleID);

            string priceString = NativeOSManager.Instance.itemPricesByBundleId[bundleID];
            bundlePriceTxt.text = priceString;
        }
        else
        {
            bundlePriceTxt.text = string.Empty;
            bundleBuyBtn.interactable = false;
        }
    }

    public void BuyBundle()
    {
        NativeOSManager.Instance.BuyItem(BundleManager.Instance.bundle[bundleIndex].bundleId);
    }

    public void DismissButton()
    {
        ScreenManager.Instance.DismissModal(true);
    }
}
