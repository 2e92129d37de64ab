// Stand-in for VoxelBusters Native Plugins' BillingProduct (a store product and its store info).
namespace VoxelBusters.NativePlugins
{
	public class BillingProduct
	{
		public string Name { get; private set; }

		public bool IsConsumable { get; private set; }

		/// <summary>The identifier for the platform the game runs on (iOS id on iPhone, else Android id).</summary>
		public string ProductIdentifier { get; private set; }

		public PlatformID[] PlatformIDs { get; private set; }

		/// <summary>Store info, filled in when the store answers a request for this product.</summary>
		public float Price { get; internal set; }

		public string LocalizedPrice { get; internal set; }

		public string CurrencyCode { get; internal set; }

		public static BillingProduct Create (string name, bool isConsumable, params PlatformID[] platformIDs)
		{
			BillingProduct product = new BillingProduct ();
			product.Name = name;
			product.IsConsumable = isConsumable;
			product.PlatformIDs = platformIDs ?? new PlatformID[0];
			PlatformID.ePlatform wanted = UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer
				? PlatformID.ePlatform.IOS : PlatformID.ePlatform.ANDROID;
			foreach (PlatformID id in product.PlatformIDs) {
				if (id != null && id.Platform == wanted) {
					product.ProductIdentifier = id.Value;
				}
			}
			if (product.ProductIdentifier == null && product.PlatformIDs.Length > 0 && product.PlatformIDs [0] != null) {
				product.ProductIdentifier = product.PlatformIDs [0].Value;
			}
			return product;
		}

		public override string ToString ()
		{
			return "[BillingProduct: Name=" + Name + ", ProductIdentifier=" + ProductIdentifier + ", LocalizedPrice=" + LocalizedPrice + "]";
		}
	}
}
