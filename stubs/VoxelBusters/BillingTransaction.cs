// Stand-in for VoxelBusters Native Plugins' BillingTransaction, eBillingTransactionState and
// eBillingTransactionVerificationState (the result of a purchase or restore).
namespace VoxelBusters.NativePlugins
{
	public enum eBillingTransactionState
	{
		PURCHASED,
		FAILED,
		RESTORED,
		REFUNDED
	}

	public enum eBillingTransactionVerificationState
	{
		NOTCHECKED,
		SUCCESS,
		FAILED
	}

	public class BillingTransaction
	{
		public string ProductIdentifier { get; private set; }

		public System.DateTime TransactionDateUTC { get; private set; }

		public System.DateTime TransactionDateLocal { get; private set; }

		public string TransactionIdentifier { get; private set; }

		public eBillingTransactionState TransactionState { get; private set; }

		public eBillingTransactionVerificationState VerificationState { get; private set; }

		/// <summary>Null unless the transaction failed.</summary>
		public string Error { get; private set; }

		internal BillingTransaction (string productIdentifier, eBillingTransactionState state, eBillingTransactionVerificationState verification, string error)
		{
			ProductIdentifier = productIdentifier;
			TransactionState = state;
			VerificationState = verification;
			Error = error;
			TransactionDateUTC = System.DateTime.UtcNow;
			TransactionDateLocal = TransactionDateUTC.ToLocalTime ();
			TransactionIdentifier = System.Guid.NewGuid ().ToString ("N");
		}
	}
}
