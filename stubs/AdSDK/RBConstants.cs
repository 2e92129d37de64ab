// Stand-in for the ad SDK's RBConstants (its settings). Every address is a setting: the
// promotions URL comes from the environment variable AD_PROMOTIONS_URL (empty by default: then
// no campaign list is fetched) and the analytics URL from AD_ANALYTICS_URL (empty by default:
// then hits are only logged). All values are public fields the host or a test may change.
using System;

namespace RBConstants
{
	[Serializable]
	public class Configs
	{
		/// <summary>Campaign list address (the game appends its query). Empty: nothing is fetched.</summary>
		public string kAdHocPromotionsUrl = Environment.GetEnvironmentVariable ("AD_PROMOTIONS_URL") ?? string.Empty;

		/// <summary>Where interstitial view/click hits go. Empty: hits are only logged.</summary>
		public string kAnalyticsUrl = Environment.GetEnvironmentVariable ("AD_ANALYTICS_URL") ?? string.Empty;

		/// <summary>The app's short name sent with the campaign request.</summary>
		public string kAppShortName = Environment.GetEnvironmentVariable ("AD_APP_SHORT_NAME") ?? string.Empty;

		public string kSDKVersion = "1.0";

		public bool kIsAmazon;

		/// <summary>Minutes a cached campaign list stays fresh.</summary>
		public float kJsonCacheLimit = 60f;

		/// <summary>Minutes between two internal interstitials.</summary>
		public float kInternalInterstitialInterval = 5f;

		/// <summary>Seconds from the decision to show an interstitial to its appearance.</summary>
		public float kInternalInterstitialDelay = 1f;

		/// <summary>Seconds of the interstitial's fade/scale-in animation.</summary>
		public float kInternalInterstitialAnimation = 0.5f;

		/// <summary>Whether the game is paused (timeScale 0) while an interstitial shows.</summary>
		public bool kEnablePauseOnInterstitial = true;
	}

	[Serializable]
	public class Constants
	{
		public Configs configs = new Configs ();
	}
}
