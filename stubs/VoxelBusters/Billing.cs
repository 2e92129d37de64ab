// Stand-in for VoxelBusters Native Plugins' Billing (in-app purchases through the device store).
// Plain store stand-in that ANSWERS UNPAID: product requests are answered with the products as
// registered (price 0, no currency); a purchase finishes FAILED unless a test called
// Billing.TestSetNextPurchaseResult first; a restore returns only what this store has sold
// (non-consumables) plus what a test named with Billing.TestSetRestorableProducts.
// All answers arrive through the static events on a following frame.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using VoxelBusters.NativePlugins.Internal;

namespace VoxelBusters.NativePlugins
{
	public class Billing
	{
		public delegate void RequestForBillingProductsCompletion (BillingProduct[] _products, string _error);

		public delegate void BuyProductCompletion (BillingTransaction _transaction);

		public delegate void RestorePurchasesCompletion (BillingTransaction[] _transactions, string _error);

		public static event RequestForBillingProductsCompletion DidFinishRequestForBillingProductsEvent;

		public static event BuyProductCompletion DidFinishProductPurchaseEvent;

		public static event RestorePurchasesCompletion DidFinishRestoringPurchasesEvent;

		// The store's side (kept for the whole process, like a store account).
		private static readonly Dictionary<string, BillingProduct> s_storeProducts = new Dictionary<string, BillingProduct> ();
		private static readonly List<string> s_owned = new List<string> ();
		private static readonly List<string> s_restorable = new List<string> ();
		private static eBillingTransactionState? s_nextPurchaseResult;

		#region Test hooks (never called by the game)

		/// <summary>TEST ONLY: the state the next purchase finishes with (once); without it a purchase FAILS.</summary>
		public static void TestSetNextPurchaseResult (eBillingTransactionState state)
		{
			s_nextPurchaseResult = state;
		}

		/// <summary>TEST ONLY: product identifiers the account owns, returned by the next restores.</summary>
		public static void TestSetRestorableProducts (params string[] productIdentifiers)
		{
			s_restorable.Clear ();
			s_restorable.AddRange (productIdentifiers);
		}

		/// <summary>TEST ONLY: forgets everything the store knows (products, sales, test settings).</summary>
		public static void TestReset ()
		{
			s_storeProducts.Clear ();
			s_owned.Clear ();
			s_restorable.Clear ();
			s_nextPurchaseResult = null;
		}

		#endregion

		// Listeners of components a reset world destroyed are dropped (a new process has none).
		private static T Live<T> (T handlers) where T : System.Delegate
		{
			if (handlers != null) {
				foreach (System.Delegate d in handlers.GetInvocationList ()) {
					if (d.Target is UnityEngine.Object o && o == null) {
						handlers = (T)System.Delegate.Remove (handlers, d);
					}
				}
			}
			return handlers;
		}

		public void RequestForBillingProducts (BillingProduct[] _products)
		{
			List<BillingProduct> answered = new List<BillingProduct> ();
			if (_products != null) {
				foreach (BillingProduct product in _products) {
					if (product == null || string.IsNullOrEmpty (product.ProductIdentifier)) {
						continue;
					}
					answered.Add (product);
				}
			}
			NPDeferredCalls.NextFrame (() => {
				foreach (BillingProduct product in answered) {
					product.Price = 0f;
					product.CurrencyCode = string.Empty;
					product.LocalizedPrice = product.Price.ToString ("0.00", CultureInfo.InvariantCulture);
					s_storeProducts [product.ProductIdentifier] = product;
				}
				if ((DidFinishRequestForBillingProductsEvent = Live (DidFinishRequestForBillingProductsEvent)) != null) {
					DidFinishRequestForBillingProductsEvent (answered.ToArray (), null);
				}
			});
		}

		public BillingProduct GetStoreProduct (string _productID)
		{
			BillingProduct product;
			return _productID != null && s_storeProducts.TryGetValue (_productID, out product) ? product : null;
		}

		public bool IsProductPurchased (string _productID)
		{
			return s_owned.Contains (_productID);
		}

		public void BuyProduct (BillingProduct _product)
		{
			string productID = _product.ProductIdentifier;
			bool consumable = _product.IsConsumable;
			NPDeferredCalls.NextFrame (() => {
				eBillingTransactionState state = s_nextPurchaseResult ?? eBillingTransactionState.FAILED;
				s_nextPurchaseResult = null;
				BillingTransaction transaction;
				if (state == eBillingTransactionState.FAILED) {
					transaction = new BillingTransaction (productID, state, eBillingTransactionVerificationState.NOTCHECKED, "The payment was not made.");
				} else {
					transaction = new BillingTransaction (productID, state, eBillingTransactionVerificationState.SUCCESS, null);
					if (state == eBillingTransactionState.PURCHASED && !consumable && !s_owned.Contains (productID)) {
						s_owned.Add (productID);
					}
				}
				Debug.Log ("[Billing] Purchase of " + productID + " finished: " + state);
				if ((DidFinishProductPurchaseEvent = Live (DidFinishProductPurchaseEvent)) != null) {
					DidFinishProductPurchaseEvent (transaction);
				}
			});
		}

		public void RestorePurchases ()
		{
			NPDeferredCalls.NextFrame (() => {
				foreach (string id in s_restorable) {
					if (!s_owned.Contains (id)) {
						s_owned.Add (id);
					}
				}
				List<BillingTransaction> transactions = new List<BillingTransaction> ();
				foreach (string id in s_owned) {
					transactions.Add (new BillingTransaction (id, eBillingTransactionState.RESTORED, eBillingTransactionVerificationState.SUCCESS, null));
				}
				if ((DidFinishRestoringPurchasesEvent = Live (DidFinishRestoringPurchasesEvent)) != null) {
					DidFinishRestoringPurchasesEvent (transactions.ToArray (), null);
				}
			});
		}
	}
}
