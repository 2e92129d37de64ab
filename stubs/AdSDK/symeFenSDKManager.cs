// Stand-in for the ad SDK's symeFenSDKManager (the SDK's scene singleton: settings, helpers, the
// interstitial panel and the internal-interstitial manager). A plain ad stand-in: it serves no
// campaigns of its own; campaigns come only from the promotions URL setting
// (constants.configs.kAdHocPromotionsUrl, env AD_PROMOTIONS_URL).
//
// The interstitial manager is the game's own AdManager class, which this assembly cannot name:
// `adManager` is typed dynamic, and Awake creates it by reflection (the global-namespace type
// named "AdManager" with a parameterless constructor, in any loaded assembly).
//
// Kept in PlayerPrefs: the time the app was last paused or quit (PAUSE_TIMESTAMP_KEY, round-trip
// "o" format) and whether the app has run before (FIRST_EXECUTION_KEY).
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using RBConstants;
using UnityEngine;

public class symeFenSDKManager : MonoBehaviour
{
	public const string PAUSE_TIMESTAMP_KEY = "SYMEFEN_PAUSE_TIMESTAMP";
	public const string FIRST_EXECUTION_KEY = "SYMEFEN_FIRST_EXECUTION_DONE";

	public static symeFenSDKManager Instance { get; private set; }

	public Constants constants = new Constants ();

	/// <summary>The interstitial panel: RawImage + RectTransform, child 0 the close button, under a parent that may hold a "Background".</summary>
	public GameObject interstitialPanel;

	[NonSerialized] public PELRETIX.Utils utils;
	[NonSerialized] public RBSDK.NetworkUtils nerworkUtils;

	/// <summary>The game's AdManager instance (created in Awake).</summary>
	[NonSerialized] public dynamic adManager;

	private void Awake ()
	{
		Instance = this;
		if (constants == null) {
			constants = new Constants ();
		}
		utils = new PELRETIX.Utils (this);
		nerworkUtils = new RBSDK.NetworkUtils (this);
		adManager = CreateAdManager ();
	}

	private static object CreateAdManager ()
	{
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
			Type type = assembly.GetType ("AdManager", false);
			if (type == null || type.GetConstructor (Type.EmptyTypes) == null) {
				continue;
			}
			try {
				return Activator.CreateInstance (type);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
			}
		}
		Debug.LogWarning ("[symeFenSDK] No AdManager type found; internal interstitials are off.");
		return null;
	}

	private void OnApplicationPause (bool paused)
	{
		if (paused) {
			utils.SetTimestamp (PAUSE_TIMESTAMP_KEY);
		}
	}

	private void OnApplicationQuit ()
	{
		utils.SetTimestamp (PAUSE_TIMESTAMP_KEY);
	}

	/// <summary>Shows an internal interstitial if the AdManager's checks allow one.</summary>
	public void ShowInterstitial ()
	{
		if (adManager != null) {
			adManager.ShowInterstitialIfNeeded (false);
		}
	}

	/// <summary>The screen's diagonal in inches (Screen.dpi, or 160 dpi when the device reports none).</summary>
	public float GetScreenInches ()
	{
		float dpi = Screen.dpi > 0f ? Screen.dpi : 160f;
		float width = Screen.width / dpi;
		float height = Screen.height / dpi;
		return Mathf.Sqrt (width * width + height * height);
	}

	public DateTime GetPauseTimestamp ()
	{
		return utils.GetTimestamp (PAUSE_TIMESTAMP_KEY);
	}

	public bool IsFirstExecution ()
	{
		return PlayerPrefs.GetInt (FIRST_EXECUTION_KEY, 0) == 0;
	}

	public void SetFirstExecution ()
	{
		PlayerPrefs.SetInt (FIRST_EXECUTION_KEY, 1);
	}
}
