/*
 * Connects the game to the native store, local notifications and the leaderboard service. Start
 * collects every car, gear and bundle with a non-empty store id, plus the oil ids, and builds
 * billing products from them. It requests these in fixed batches, and each successful request
 * callback records prices for the batch that just loaded and requests the next one. BuyItem stores
 * the wanted id and requests that one product; the request callback starts the purchase. The
 * transaction handler then grants cars, oil, bundles or unlocks based on the screen that is
 * showing, and restores pass each returned id to the item and bundle managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.NotificationServiceCore;
using I2.Loc;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class NativeOSManager : Singleton<NativeOSManager>
{
	//Variables Configuration
	public bool itemDataAvailable;
	/// <summary>
	/// Localized price strings keyed by store id, filled one batch at a time in
	/// AndroidRequestProducts.
	/// </summary>
	public Dictionary<string, string> itemPricesByBundleId = new Dictionary<string, string> ();

	private Dictionary<string, BillingProduct> itemBillingProductByBundleId = new Dictionary<string, BillingProduct>();

	/// <summary>
	/// Name, price and currency copied from productsInfo by BuyItem and passed to
	/// Analytics.Transaction when a purchase succeeds; they keep their previous values if the id
	/// has not been loaded.
	/// </summary>
	private string lastPurchaseName;
	private decimal lastPurchasePrice;
	private string lastPurchaseCurrency;

	/// <summary>
	/// Set by RestoreCompletedTransactions and cleared after the restore callback shows its message
	/// once.
	/// </summary>
	private bool showRestoreText = false;

	/// <summary>
	/// Parallel lists: index i of each describes the same product, in the order cars, gears,
	/// bundles, oil.
	/// </summary>
	List<string> productName = new List<string> ();
	List<string> productBundleId = new List<string> ();
	List<bool> productConsumable = new List<bool> ();
	BillingProduct[] totalProducts;

	/// <summary>
	/// Fixed batches of 19, 19, 19, 19, 19 and 8 products, 103 in all, requested one after another.
	/// </summary>
	BillingProduct[] products1 = new BillingProduct[19];
	BillingProduct[] products2 = new BillingProduct[19];
	BillingProduct[] products3 = new BillingProduct[19];
	BillingProduct[] products4 = new BillingProduct[19];
	BillingProduct[] products5 = new BillingProduct[19];
	BillingProduct[] products6 = new BillingProduct[8];

	public string[] notificationPhrases;

	/// <summary>
	/// Store name, price text and currency code per product id, read by BuyItem to fill the
	/// last-purchase fields.
	/// </summary>
	private Dictionary<string, string[]> productsInfo = new Dictionary<string, string[]> ();

	/// <summary>
	/// Index of the batch whose request has just completed; AndroidRequestProducts advances it from
	/// 0 up to 6.
	/// </summary>
	private int requestNum;

	public string[] BuyOilBundleIds;

	/// <summary>
	/// Id that the next product request callback should buy; emptied after that callback runs.
	/// </summary>
	private string buyRequestBundleId;

	void Awake ()
	{
		// Registers this component as the Singleton base's instance as soon as it wakes.
		_instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		// Only entries with a non-empty iOS id become products, and the same id is used for both
		// Android and iOS; cars, gears and bundles are created non-consumable.
		for (int i = 0; i < ItemManager.Instance.carMesh.Length; i++) {
			if (ItemManager.Instance.carIosBundleId [i] != string.Empty) {
				productName.Add (ItemManager.Instance.carName [i]);
				productBundleId.Add (ItemManager.Instance.carIosBundleId [i]);
				productConsumable.Add (false);
			}
		}
		for (int i = 0; i < ItemManager.Instance.gearMesh.Length; i++) {
			if (ItemManager.Instance.gearIosBundleId [i] != string.Empty) {
				productName.Add (ItemManager.Instance.gearName [i]);
				productBundleId.Add (ItemManager.Instance.gearIosBundleId [i]);
				productConsumable.Add (false);
			}
		}
		for (int i = 0; i < BundleManager.Instance.bundle.Length; i++) {
			if (BundleManager.Instance.bundle [i].bundleId != string.Empty) {
				productName.Add (BundleManager.Instance.bundle [i].name);
				productBundleId.Add (BundleManager.Instance.bundle [i].bundleId);
				productConsumable.Add (false);
			}
		}
		// Oil ids are consumable so they can be bought repeatedly, and each id also serves as the
		// product name.
		for (int i = 0; i < BuyOilBundleIds.Length; i++) {
			if (BuyOilBundleIds [i] != string.Empty) {
				productName.Add (BuyOilBundleIds [i]);
				productBundleId.Add (BuyOilBundleIds [i]);
				productConsumable.Add (true);
			}
		}

		totalProducts = new BillingProduct[productName.Count];
		for (int i = 0; i < productName.Count; i++) {
			totalProducts [i] = BillingProduct.Create (productName [i], productConsumable [i], PlatformID.Android (productBundleId [i]), PlatformID.IOS (productBundleId [i]));
		}


		// Requires totalProducts to hold at least 103 products, because Array.Copy throws when the
		// source range runs past its end; products beyond index 102 go into no batch.
		System.Array.Copy (totalProducts, 0, products1, 0, 19);
		System.Array.Copy (totalProducts, 19, products2, 0, 19);
		System.Array.Copy (totalProducts, 38, products3, 0, 19);
		System.Array.Copy (totalProducts, 57, products4, 0, 19);
		System.Array.Copy (totalProducts, 76, products5, 0, 19);
		System.Array.Copy (totalProducts, 95, products6, 0, 8);


		// Only the first batch is requested here; OnDidFinishProductsRequest chains the rest.
		NPBinding.Billing.RequestForBillingProducts (products1);

		// Clearing earlier notifications before scheduling leaves a single pending reminder per
		// launch, fired once 86400 seconds (24 × 3600) later with no repeat.
		NPBinding.NotificationService.CancelAllLocalNotification ();
		NPBinding.NotificationService.RegisterNotificationTypes (NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
		NPBinding.NotificationService.ScheduleLocalNotification (CreateNotification (24 * 3600, eNotificationRepeatInterval.NONE));
	}

	/// <summary>
	/// Signs in the local user and sets GameManager.isLoggedInGameServices from the callback, so
	/// the flag changes only when the platform answers.
	/// </summary>
	public void InitializeGameCenter ()
	{
		// Authenticate local user.

		NPBinding.GameServices.LocalUser.Authenticate ((success, error) => {
			// Result.
			if (success) {
				Debug.Log ("Sign-In Successfully");
				Debug.Log ("Local User Details : " + NPBinding.GameServices.LocalUser.ToString ());

				GameManager.Instance.isLoggedInGameServices = true;
			} else {
				Debug.Log ("Sign-In Failed with error " + error);

				GameManager.Instance.isLoggedInGameServices = false;
			}
		});
	}

	public void OpenGameCenter ()
	{
		// Shows the all-time view of the leaderboard with global id Points; the callback only
		// logs.
		NPBinding.GameServices.ShowLeaderboardUIWithGlobalID ("Points", eLeaderboardTimeScope.ALL_TIME, (_error) => {
			// Result.
			Debug.Log ("Closed leaderboard UI.");
		});
	}

	public void SaveScore (int score)
	{
		// Scores are reported only when game services are available and are otherwise dropped
		// without notice.
		if (NPBinding.GameServices.IsAvailable ()) {
			NPBinding.GameServices.ReportScoreWithGlobalID ("Points", score, (_success, _error) => {
				Debug.Log ("Closed leaderboard UI.");
			});
		}
	}

	#region EVENTS
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the static billing events from calling
	/// a disabled component.
	/// </summary>
	void OnEnable ()
	{
		// Add event listeners.
		Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
		Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
		Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
	}

	void OnDisable ()
	{
		// Remove event listeners.
		Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
		Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
		Billing.DidFinishRestoringPurchasesEvent -= OnDidFinishRestoringPurchases;
	}

	/// <summary>
	/// Handles the completion of every product request: both the batched loading started in Start
	/// and the single-product requests from BuyItem.
	/// </summary>
	void OnDidFinishProductsRequest (BillingProduct[] _regProductsList, string _error)
	{
		Debug.Log ("Ho finito di richiedere i prodotti");
		if (_error != null) {
			Debug.Log ("ERRORE!");
			Debug.Log (_error);
			itemDataAvailable = false;
		} else {
			// On success, moves the batch chain forward by recording the batch that just loaded
			// and requesting the next one.
			AndroidRequestProducts ();
			itemDataAvailable = true;
		}

		// buyRequestBundleId starts null, which also passes this test; the loop then finds no
		// match and the field is reset to empty. When BuyItem has set an id, the matching returned
		// product is bought.
		if (buyRequestBundleId != string.Empty) {
			for (int i = 0; i < _regProductsList.Length; i++) {
				if (_regProductsList [i].ProductIdentifier == buyRequestBundleId) {
					NPBinding.Billing.BuyProduct (_regProductsList [i]);
				}
			}
			buyRequestBundleId = string.Empty;
		}
	}

	void AndroidRequestProducts ()
	{
		// Each case requests the next batch before reading the one just loaded. Example: with
		// requestNum 0, products2 is requested, the 19 entries of products1 are recorded, and
		// requestNum becomes 1. Case 5 records products6 and requests nothing, so once requestNum
		// is 6 later calls match no case.
		switch (requestNum) {
		case 0:
			Debug.Log ("---------1---------");
			NPBinding.Billing.RequestForBillingProducts (products2);
			for (int i = 0; i < products1.Length; i++) {
				Debug.Log ("1[" + i + "] - ProductID=" + products1 [i].ProductIdentifier);
				// Dictionary.Add throws on a repeated key, so each product id must be unique
				// across all batches and each batch must be recorded only once.
				itemPricesByBundleId.Add (products1 [i].ProductIdentifier, GetPrice (products1 [i].ProductIdentifier));
				// Stores the name, price and currency from the store's product record; BuyItem
				// later parses the price text as a decimal.
				productsInfo.Add (products1 [i].ProductIdentifier, new string[] { NPBinding.Billing.GetStoreProduct (products1 [i].ProductIdentifier).Name.ToString (), NPBinding.Billing.GetStoreProduct (products1 [i].ProductIdentifier).Price.ToString (), NPBinding.Billing.GetStoreProduct (products1 [i].ProductIdentifier).CurrencyCode });
			}
			requestNum++;
			break;
		case 1:
			Debug.Log ("---------2---------");
			NPBinding.Billing.RequestForBillingProducts (products3);
			for (int i = 0; i < products2.Length; i++) {
				Debug.Log ("2[" + i + "] - ProductID=" + products2 [i].ProductIdentifier);
				itemPricesByBundleId.Add (products2 [i].ProductIdentifier, GetPrice (products2 [i].ProductIdentifier));
				productsInfo.Add (products2 [i].ProductIdentifier, new string[] { NPBinding.Billing.GetStoreProduct (products2 [i].ProductIdentifier).Name.ToString (), NPBinding.Billing.GetStoreProduct (products2 [i].ProductIdentifier).Price.ToString (), NPBinding.Billing.GetStoreProduct (products2 [i].ProductIdentifier).CurrencyCode });
			}
			requestNum++;
			break;
		case 2:
			Debug.Log ("---------3---------");
			NPBinding.Billing.RequestForBillingProducts (products4);
			for (int i = 0; i < products3.Length; i++) {
				Debug.Log ("3[" + i + "] - ProductID=" + products3 [i].ProductIdentifier);
				itemPricesByBundleId.Add (products3 [i].ProductIdentifier, GetPrice (products3 [i].ProductIdentifier));
				productsInfo.Add (products3 [i].ProductIdentifier, new string[] { NPBinding.Billing.GetStoreProduct (products3 [i].ProductIdentifier).Name.ToString (), NPBinding.Billing.GetStoreProduct (products3 [i].ProductIdentifier).Price.ToString (), NPBinding.Billing.GetStoreProduct (products3 [i].ProductIdentifier).CurrencyCode });
			}
			requestNum++;
			break;
		case 3:
			Debug.Log ("---------4---------");
			NPBinding.Billing.RequestForBillingProducts (products5);
			for (int i = 0; i < products4.Length; i++) {
				Debug.Log ("4[" + i + "] - ProductID=" + products4 [i].ProductIdentifier);
				itemPricesByBundleId.Add (products4 [i].ProductIdentifier, GetPrice (products4 [i].ProductIdentifier));
				productsInfo.Add (products4 [i].ProductIdentifier, new string[] { NPBinding.Billing.GetStoreProduct (products4 [i].ProductIdentifier).Name.ToString (), NPBinding.Billing.GetStoreProduct (products4 [i].ProductIdentifier).Price.ToString (), NPBinding.Billing.GetStoreProduct (products4 [i].ProductIdentifier).CurrencyCode });
			}
			requestNum++;
			break;
		case 4:
			Debug.Log ("---------5---------");
			NPBinding.Billing.RequestForBillingProducts (products6);
			for (int i = 0; i < products5.Length; i++) {
				Debug.Log ("5[" + i + "] - ProductID=" + products5 [i].ProductIdentifier);
				itemPricesByBundleId.Add (products5 [i].ProductIdentifier, GetPrice (products5 [i].ProductIdentifier));
				productsInfo.Add (products5 [i].ProductIdentifier, new string[] { NPBinding.Billing.GetStoreProduct (products5 [i].ProductIdentifier).Name.ToString (), NPBinding.Billing.GetStoreProduct (products5 [i].ProductIdentifier).Price.ToString (), NPBinding.Billing.GetStoreProduct (products5 [i].ProductIdentifier).CurrencyCode });
			}
			requestNum++;
			break;
		case 5:
			Debug.Log ("---------6---------");
			for (int i = 0; i < products6.Length; i++) {
				Debug.Log ("6[" + i + "] - ProductID=" + products6 [i].ProductIdentifier);
				itemPricesByBundleId.Add (products6 [i].ProductIdentifier, GetPrice (products6 [i].ProductIdentifier));
				productsInfo.Add (products6 [i].ProductIdentifier, new string[] { NPBinding.Billing.GetStoreProduct (products6 [i].ProductIdentifier).Name.ToString (), NPBinding.Billing.GetStoreProduct (products6 [i].ProductIdentifier).Price.ToString (), NPBinding.Billing.GetStoreProduct (products6 [i].ProductIdentifier).CurrencyCode });
			}
			requestNum++;
			break;
		}
	}

	/// <summary>
	/// Returns the localized price text that the billing service reports for the id.
	/// </summary>
	public string GetPrice (string bundleId)
	{
		Debug.Log ("GetPrice(" + bundleId + ") called");
		return NPBinding.Billing.GetStoreProduct (bundleId).LocalizedPrice;
	}

	/// <summary>
	/// Does not buy directly: it stores the id and requests that single product, and
	/// OnDidFinishProductsRequest buys it once the store returns it.
	/// </summary>
	public void BuyItem (string bundleId)
	{
		Debug.Log ("BUNDLE ID RICHIESTA: " + bundleId);
		buyRequestBundleId = bundleId;
		BillingProduct[] totalProducts = new BillingProduct[1];
		// The product is created consumable only while the oil selection screen is showing.
		totalProducts[0] = BillingProduct.Create (bundleId, ScreenManager.Instance.currentScreen.screenType == GameScreens.OilSelection, PlatformID.Android (bundleId), PlatformID.IOS (bundleId));

		if (productsInfo.ContainsKey(bundleId))
		{
			lastPurchaseName = productsInfo[bundleId][0];
			// decimal.Parse throws if the stored price text is not a number in the current
			// culture.
			lastPurchasePrice = decimal.Parse(productsInfo[bundleId][1]);
			lastPurchaseCurrency = productsInfo[bundleId][2];

			Debug.Log(lastPurchaseName);
			Debug.Log(lastPurchasePrice);
			Debug.Log(lastPurchaseCurrency);
		}

		// Oil is consumable, so the already-purchased check is skipped and the request is sent at
		// once.
		if (ScreenManager.Instance.currentScreen.screenType == GameScreens.OilSelection) {
			NPBinding.Billing.RequestForBillingProducts (totalProducts);
			return;
		}

		// For an owned product, the shop or bundle modal is updated locally and no store request
		// is made; on any other screen the request is still sent.
		if (NPBinding.Billing.IsProductPurchased (bundleId)) {
			if (ScreenManager.Instance.currentScreen.screenType == GameScreens.Shop) {
				ShopScreen.Instance.ShowButtons ();
				ShopScreen.Instance.UnlockItem ();
				ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Already purchased"));
				return;
			}
			if (ScreenManager.Instance.currentModal.screenType == ModalScreen.ModalScreens.ModalBundle) {
				BundleManager.Instance.BuyBundle (ModalBundle.Instance.bundleIndex);
				ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Already purchased"));
				return;
			}
		}

		NPBinding.Billing.RequestForBillingProducts (totalProducts);
	}

	/// <summary>
	/// The three screen checks are independent rather than exclusive, so more than one branch can
	/// run for a single transaction. A null transaction shows an error message, while a transaction
	/// that fails verification shows nothing.
	/// </summary>
	void OnDidFinishTransaction (BillingTransaction billingTransaction)
	{
		if (ScreenManager.Instance.currentScreen.screenType == GameScreens.Shop) {
			ShopScreen.Instance.ShowButtons ();
			if (billingTransaction != null) {
				if (billingTransaction.VerificationState == eBillingTransactionVerificationState.SUCCESS) {
					if (billingTransaction.TransactionState == eBillingTransactionState.PURCHASED) {
						ShopScreen.Instance.UnlockItem ();
						ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Thank you for your purchase"));
						// Uses the values BuyItem copied for this purchase; restored purchases are
						// not reported.
						Analytics.Transaction(lastPurchaseName,lastPurchasePrice,lastPurchaseCurrency);
					} else if (billingTransaction.TransactionState == eBillingTransactionState.RESTORED) {
						ShopScreen.Instance.UnlockItem ();
						ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Purchase restored"));
					}
				}
			} else {
				ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Purchase error"));
			}
		}

		if (ScreenManager.Instance.currentScreen.screenType == GameScreens.OilSelection) {
			if (billingTransaction != null) {
				if (billingTransaction.VerificationState == eBillingTransactionVerificationState.SUCCESS && billingTransaction.TransactionState == eBillingTransactionState.PURCHASED) {
					ExecuteOilTransition (billingTransaction);
					ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Thank you for your purchase"));
					Analytics.Transaction(lastPurchaseName,lastPurchasePrice,lastPurchaseCurrency);
				}
			} else {
				ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Purchase error"));
			}
		}

		// Bundle purchases are detected by any ModalBundle being present in the scene, not by
		// checking the current modal.
		if (FindObjectOfType<ModalBundle> () != null) {
			if (billingTransaction != null) {
				if (billingTransaction.VerificationState == eBillingTransactionVerificationState.SUCCESS && billingTransaction.TransactionState == eBillingTransactionState.PURCHASED) {
					BundleManager.Instance.BuyBundle (ModalBundle.Instance.bundleIndex);
					ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Thank you for your purchase"));
					Analytics.Transaction(lastPurchaseName,lastPurchasePrice,lastPurchaseCurrency);
				}
			} else {
				ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Purchase error"));
			}
		}

		// Runs after every transaction, whether or not it succeeded.
		UnlockableManager.Instance.CheckForDoublesUnlock ();
	}

	/// <summary>
	/// Grants an oil pack: data.Cars random cars drawn without replacement from cars that are
	/// neither Mysterious nor Locked in carAvailability, then adds data.Oil to playerCash. Example:
	/// with 3 eligible cars and data.Cars of 5, all three are added and the remaining draws are
	/// skipped. An id missing from OilScreen.IdToData grants nothing.
	/// </summary>
	private void ExecuteOilTransition (BillingTransaction billingTransaction)
	{
		List<int> randomCars = new List<int> ();
		var PlayerVehiclesRarity = ItemManager.Instance.carAvailability;
		for (int i = 0; i < ItemManager.Instance.carAvailability.Count; i++) {
			var val = ItemManager.Instance.carRarity [i];
			if (val != ItemManager.Rarity.Mysterious) {
				if (PlayerVehiclesRarity [i] != ItemManager.ItemAvailability.Locked) {
					randomCars.Add (i);
				}
			}
		}

		OilScreen.OilData data;
		if (OilScreen.IdToData.TryGetValue (billingTransaction.ProductIdentifier, out data)) {
			for (int i = 0; i < data.Cars; i++) {
				if (randomCars.Count > 0) {
					int randomResult = Random.Range (0, randomCars.Count);
					int carIndex = randomCars [randomResult];
					randomCars.RemoveAt (randomResult);
					ItemManager.Instance.AddCar (carIndex);
				}

			}
			GameManager.Instance.playerCash += data.Oil;
		}

	}

	/// <summary>
	/// Each restored id is passed to both item restore and bundle restore, because the product list
	/// mixes ids from both. The confirmation appears only if the restore was started with showText
	/// true, and only once.
	/// </summary>
	void OnDidFinishRestoringPurchases (BillingTransaction[] _transactions, string _error)
	{
		if (_transactions != null) {
			foreach (BillingTransaction _transaction in _transactions) {
				Debug.Log (_transaction.ProductIdentifier);
				ItemManager.Instance.RestoreItem (_transaction.ProductIdentifier);
				BundleManager.Instance.RestoreBundles (_transaction.ProductIdentifier);
			}
			if (showRestoreText) {
				showRestoreText = false;
				ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Purchase restored"));
			}
		} else {
			ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Purchase error"));
		}

		UnlockableManager.Instance.CheckForDoublesUnlock ();
	}

	public void RestoreCompletedTransactions (bool showText = false)
	{
		// The flag is stored before starting the restore because the result arrives later through
		// OnDidFinishRestoringPurchases.
		showRestoreText = showText;
		NPBinding.Billing.RestorePurchases ();
	}
	#endregion

	// Create custom notification.

	CrossPlatformNotification CreateNotification (long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
	{
		// Create user data.
		IDictionary _customData = new Dictionary<string, string> ();
		_customData ["data"] = "custom data";

		// Create platform specific notification data.
		CrossPlatformNotification.iOSSpecificProperties _iosProperty = new CrossPlatformNotification.iOSSpecificProperties ();
		_iosProperty.HasAction = false;
		_iosProperty.AlertAction = "alert action";

		CrossPlatformNotification.AndroidSpecificProperties _androidProperty = new CrossPlatformNotification.AndroidSpecificProperties ();
		_androidProperty.ContentTitle = "Fury Roads Survivor";
		_androidProperty.TickerText = "Fury Roads Survivor";

		// Build notification.
		CrossPlatformNotification _notification = new CrossPlatformNotification ();
		// Random.Range with int arguments excludes the upper bound, so the key is one of Notif0 to
		// Notif4.
		_notification.AlertBody = ScriptLocalization.Get ("Notif" + Random.Range (0, 5)); // Message that will be displayed on notification banner.
		_notification.FireDate = System.DateTime.Now.AddSeconds (_fireAfterSec);	// Time after which notification will be scheduled.
		_notification.RepeatInterval = _repeatInterval;			// Repeat pattern.
		_notification.SoundName = "Notification.mp3";			// Notification sound.
		_notification.UserInfo = _customData;					// Additional metadata that helps us to identify which notification has user clicked on.
		_notification.iOSProperties = _iosProperty;				// iOS specific notifications.
		_notification.AndroidProperties = _androidProperty;		// Android specific notifications.

		return _notification;
	}


}
