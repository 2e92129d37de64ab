/*
 * Keeps up to five promotional campaigns parsed from JSON and decides when to show one as an
 * interstitial. The constructor loads the JSON cached in PlayerPrefs. It asks the server for new
 * JSON when there is no cache or the cache is older than kJsonCacheLimit minutes, and ParseJson is
 * the callback for the reply. ShowInterstitialIfNeeded runs a chain of gates and resets repeat
 * counters when all are capped. It then picks a campaign through GetInterstitialToShow and
 * schedules it with a delay. InterstitialDismissed must be called when the ad closes, or checked
 * calls keep stopping at the on-screen gate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using PELRETIX;
using PELRETIX.NetworkUtils;

public class AdManager
{
    /// <summary>
    /// Cap on campaigns ParseJson keeps from one reply; later entries in the array are dropped once
    /// five are taken.
    /// </summary>
    private const int MAX_LIST_COUNTER = 5;
    /// <summary>
    /// PlayerPrefs timestamp key written when the first pass of GetInterstitialToShow picks an ad;
    /// IsTimeOver measures the wait from it.
    /// </summary>
    private const string TIMESTAMP_TAG = "INTERSTITIAL_TIMESTAMP";
    private const string CACHED_JSON_TAG = "CACHED_JSON";
    private const string CACHED_JSON_DATE_TAG = "CACHED_JSON_DATE";

    private List<AdCampaign> _adList;
    
    /// <summary>
    /// Set when ShowInterstitialIfNeeded hands an ad to ShowInterstitial and cleared only by
    /// InterstitialDismissed.
    /// </summary>
    private bool isInterstitialOnScreen;
    
    public AdCampaign currentAd { get; private set; }
    
    public AdManager()
    {
        _adList = new List<AdCampaign>();

        var cachedJson = PlayerPrefs.GetString(CACHED_JSON_TAG, string.Empty);
        var lastCacheTime = symeFenSDKManager.Instance.utils.GetTimestamp(CACHED_JSON_DATE_TAG);
        
        if (!string.IsNullOrEmpty(cachedJson))
        {
            symeFenSDKManager.Instance.utils.DebugLog("Cached json: " + cachedJson);
            // The cached copy is parsed with shouldCache false so that reading it neither rewrites
            // the cache nor moves its timestamp, which keeps the age check below meaningful.
            ParseJson(JSON.Parse(cachedJson), false);

            // For example, with a limit of 60 and a cache written at 10:00, a manager built at
            // 11:00 or later fetches again, while the cached list serves in the meantime.
            if (lastCacheTime == default(DateTime) ||
                DateTime.Now >= lastCacheTime.AddMinutes(symeFenSDKManager.Instance.constants.configs.kJsonCacheLimit))
                RequestJsonFromServer();
        }
        else
            RequestJsonFromServer();
    }

    private void RequestJsonFromServer()
    {
        string os_version = SystemBridge.GetOSVersion();

        var os = "none";

        if (Application.platform == RuntimePlatform.Android)
            os = symeFenSDKManager.Instance.constants.configs.kIsAmazon ? "AMZ" : "AND";
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            os = "IOS";
        
        // Only the OS version is URL-escaped; os stays "none" on platforms other than Android and
        // iPhone.
        string url = string.Format("{0}?os_ver={1}&os={2}&c={3}&l={4}&sdk_ver={5}&h={6}&w={7}&v={8}&cmd=interstitial&country={9}",
            symeFenSDKManager.Instance.constants.configs.kAdHocPromotionsUrl,
            WWW.EscapeURL(os_version),
            os,
            symeFenSDKManager.Instance.constants.configs.kAppShortName,
            Application.systemLanguage,
            symeFenSDKManager.Instance.constants.configs.kSDKVersion,
            Screen.height,
            Screen.width,
            Application.version,
            symeFenSDKManager.Instance.utils.GetISO3Country()
        );
        
        symeFenSDKManager.Instance.utils.DebugLog(url);
        
        symeFenSDKManager.Instance.nerworkUtils.FetchJsonFromUrl(ParseJson, url, true);
    }

    /// <summary>
    /// Keeps at most MAX_LIST_COUNTER campaigns with status 1 whose app is not installed; an empty
    /// result, or a reply that is no list, leaves the previous list (and cache) in place.
    /// </summary>
    private void ParseJson(JSONNode json, bool shouldCache)
    {
        if (!(json is JSONArray))
            return;

        var newAdList = new List<AdCampaign>();
        // The raw array is cached before any filtering, so a reply whose campaigns are all
        // filtered out still replaces the stored JSON and its date.
        if (shouldCache)
            CacheJson(json);

        var listCounter = MAX_LIST_COUNTER;
        foreach (var node in json as JSONArray)
        {
            var element = node as JSONNode;
            if (element["status"].AsInt == 0 || symeFenSDKManager.Instance.utils.IsAppInstalled(element["protocol"]))
                continue;

            // Statuses other than 0 and 1 are neither added nor counted.
            if (element["status"].AsInt == 1)
            {
                listCounter--;
                newAdList.Add(new AdCampaign(element));
            }

            // Checked after every element, so with seven eligible entries the first five in array
            // order are kept.
            if (listCounter == 0)
                break;
        }

        if (newAdList.Any())
            _adList = newAdList;
    }

    private AdCampaign GetInterstitialToShow()
    {
        List<AdCampaign> eligibleAdCampaignList = new List<AdCampaign>();
        foreach (var ad in _adList)
        {
            // First pass: the earliest eligible campaign in list order wins, so the server's
            // ordering sets priority.
            if (ad.status == 1 && ad.CanShowInterstitial(true, true, true))
            {
                eligibleAdCampaignList.Add(ad);
            }
        }
        
        if (eligibleAdCampaignList.Any())
        {
            // The repeat counter advances only when the device reports connectivity, but the
            // interval timestamp is stored either way.
            if (Application.internetReachability != NetworkReachability.NotReachable)
                eligibleAdCampaignList[0].ShiftRepeatCounter();
            
            symeFenSDKManager.Instance.utils.SetTimestamp(TIMESTAMP_TAG);
            
            return eligibleAdCampaignList[0];
        }

        // If there no more campaigns to show, show apps that finished repeatCounter too
        foreach (var ad in _adList)
        {
            if (ad.status == 1 && ad.CanShowInterstitial(true, true, false))
            {
                eligibleAdCampaignList.Add(ad);
            }
        }
        
        if (eligibleAdCampaignList.Any())
        {
            // Random.Range with ints excludes the upper bound, so three candidates give index 0, 1
            // or 2. This fallback neither stores the timestamp nor shifts a counter.
            return eligibleAdCampaignList[UnityEngine.Random.Range(0, eligibleAdCampaignList.Count)];
        }
        
        return null;
    }

    public void ShowInterstitialIfNeeded(bool skipInterstitialChecks)
    {
        if (!skipInterstitialChecks)
        {
            // With no pause timestamp stored, or one less than two minutes old, checked calls show
            // nothing.
            if (symeFenSDKManager.Instance.GetPauseTimestamp() == default(DateTime) ||
                DateTime.Now < symeFenSDKManager.Instance.GetPauseTimestamp().AddMinutes(2))
            {
                symeFenSDKManager.Instance.utils.DebugLog("Interstitial check failure: symeFenSDKManager.Instance.GetPauseTimestamp");
                return;
            }
            
            if (isInterstitialOnScreen)
            {
                symeFenSDKManager.Instance.utils.DebugLog("Interstitial check failure: Interstitial is on screen");
                return;
            }

            // The flag is recorded and the call returns, so the first checked call of a first
            // execution never shows an ad.
            if (symeFenSDKManager.Instance.IsFirstExecution())
            {
                symeFenSDKManager.Instance.SetFirstExecution();
                symeFenSDKManager.Instance.utils.DebugLog("Interstitial check failure: It's the first execution of the app");
                return;
            }

            if (!IsTimeOver())
            {
                symeFenSDKManager.Instance.utils.DebugLog("Interstitial check failure: Wait time between internal interstitial not over yet");
                return;
            }

            if (!_adList.Any())
            {
                symeFenSDKManager.Instance.utils.DebugLog("Interstitial check failure: Internal Interstitial Campaign list is empty");
                return;
            }
        }
        
        // Runs even when the checks are skipped; an empty list counts as all capped, and the reset
        // then touches nothing.
        if (AreAllRepeatCountersCapped())
            ResetRepeatValues();

        // Can be null, for example when skipInterstitialChecks bypassed the empty-list gate.
        var ad = GetInterstitialToShow();
        
        if (ad != null)
        {
            ShowInterstitial(ad);
            isInterstitialOnScreen = true;
        }
        else
        {
            symeFenSDKManager.Instance.utils.DebugLog("No campaign ad to show");
        }
    }

    private bool IsTimeOver()
    {
        // A missing timestamp counts as over; with an interval of 10 and a last pick at 12:00,
        // this is true only after 12:10.
        return symeFenSDKManager.Instance.utils.GetTimestamp(TIMESTAMP_TAG) != default(DateTime) ? 
        DateTime.Now > symeFenSDKManager.Instance.utils.GetTimestamp(TIMESTAMP_TAG).AddMinutes(symeFenSDKManager.Instance.constants.configs.kInternalInterstitialInterval) : true;
    }

    private bool AreAllRepeatCountersCapped()
    {
        foreach (var ad in _adList)
        {
            // Only status-1 campaigns are tested, with the first flag off; any one that passes
            // means some counter is still open.
            if (ad.status == 1 && ad.CanShowInterstitial(false, true, true))
                return false;
        }
 
        return true;
    }

    private void ResetRepeatValues()
    {
        foreach (var ad in _adList)
        {
            ad.ResetRepeatValue();
        }
    }

    private void ShowInterstitial(AdCampaign ad)
    {
        // Set before the delayed coroutine runs, so currentAd already names the chosen campaign
        // during the kInternalInterstitialDelay wait.
        currentAd = ad;
        
        symeFenSDKManager.Instance.utils.ExecuteCoroutine(ad.ShowInterstitial,
            symeFenSDKManager.Instance.constants.configs.kInternalInterstitialDelay);
    }

    private void CacheJson(JSONNode json)
    {
        PlayerPrefs.SetString(CACHED_JSON_TAG, json.ToString());
        symeFenSDKManager.Instance.utils.SetTimestamp(CACHED_JSON_DATE_TAG);
        
        symeFenSDKManager.Instance.utils.DebugLog("Caching json: " + json.ToString());
    }

    public void InterstitialDismissed()
    {
        isInterstitialOnScreen = false;
    }
}
