/*
 * Wraps one promotional campaign read from JSON. It downloads the campaign's image for the current
 * screen orientation into a per-campaign file. It then decides from that file, an installed-app
 * check and a stored view counter whether an interstitial may be shown. Last, it sizes, animates
 * and reveals the interstitial panel held by symeFenSDKManager. ShowInterstitial reads the cached
 * file directly, so it needs the download to have finished. Static state (the saved time scale and
 * a temporary EventSystem) is shared by all campaigns and released by DismissInterstitial.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using UnityEngine.UI;
using RBConstants;
using RBSDK;
using UnityEngine.EventSystems;

public class AdCampaign {

    public const string CAMPAIGN_ID = "campaign_id";
    public const string PROTOCOL = "protocol";
    public const string STATUS = "status";
    public const string ICON_URL = "icon_url";
    public const string STORE_URL = "store_url";
    public const string IMAGE_URL_PORTRAIT = "image_url_portrait";
    public const string IMAGE_URL_LANDSCAPE = "image_url_landscape";
    public const string REPEAT = "repeat";

    /// <summary>
    /// Prefix for the PlayerPrefs key that counts how often this campaign has been shown; the
    /// campaign id is appended to it.
    /// </summary>
    private const string REPEAT_COUNTER_TAG = "REPEAT_COUNTER_";
    /// <summary>
    /// Created by ShowInterstitial only when the scene has no EventSystem, so the close button can
    /// receive clicks; DismissInterstitial destroys it.
    /// </summary>
    private static GameObject _tempEventSystem;

    public AdCampaign (SimpleJSON.JSONNode json) {
        campaignId = (string) json [CAMPAIGN_ID];
        protocol = (string) json [PROTOCOL];
        status = json [STATUS].AsInt;
        iconUrl = (string) json [ICON_URL];
        storeUrl = (string) json [STORE_URL];
        imageUrlPortrait = (string) json [IMAGE_URL_PORTRAIT];
        imageUrlLandscape = (string) json [IMAGE_URL_LANDSCAPE];
        repeatValue = json [REPEAT].AsInt;
        // Starts the image download as soon as the campaign is built, choosing the portrait or
        // landscape URL from the orientation at that moment.
        CacheIfNeeded ();
    }

    public string campaignId { get; private set; }

    public string protocol { get; private set; }

    public int status { get; private set; }

    public string iconUrl { get; private set; }

    public string storeUrl { get; private set; }

    public string imageUrlPortrait { get; private set; }

    public string imageUrlLandscape { get; private set; }

    public int repeatValue { get; private set; }

    public string PNGCachePath { 
        get {
            // GetFileName keeps only the last path segment of the id, so an id such as "a/b" is
            // stored as "b" under the persistent data folder.
            return Application.persistentDataPath + "/" + Path.GetFileName (this.campaignId);
        } 
        private set {
        }
    }

    public string repeatCounterKey { 
        get {
            return REPEAT_COUNTER_TAG + this.campaignId;
        } 
        private set {
        }
    }

    /// <summary>
    /// Callback given to FetchBytesFromUrl; it overwrites any earlier file at the cache path.
    /// </summary>
    private void StorePNG (byte[] bytes) {
        File.WriteAllBytes (this.PNGCachePath, bytes);
        symeFenSDKManager.Instance.utils.DebugLog ("PNG successfully saved to " + this.PNGCachePath);
    }

    public bool IsPNGCached () {
        // Files of 100 bytes or less count as not cached, so CacheIfNeeded fetches them again.
        return File.Exists (this.PNGCachePath) && (new FileInfo (this.PNGCachePath)).Length > 100;
    }

    public void CacheIfNeeded () {
        if (!IsPNGCached ()) {
            String imageToBeCached = RBSDK.Utils.GetOrientation () == Utils.Orientation.Portrait ? imageUrlPortrait : imageUrlLandscape;
            symeFenSDKManager.Instance.nerworkUtils.FetchBytesFromUrl (StorePNG, imageToBeCached);
        }
    }

    /// <summary>
    /// Counts one showing. With repeatValue 2 and a stored 0, successive calls return true (stored
    /// 1), true (stored 2), then false, leaving 2 unchanged. A missing key reads as 0.
    /// </summary>
    public bool ShiftRepeatCounter () {
        int counter = PlayerPrefs.GetInt (this.repeatCounterKey);
        counter += 1;
        if (counter > this.repeatValue) {
            return false;
        } else {
            PlayerPrefs.SetInt (this.repeatCounterKey, counter);
            return true;
        }
    }

    /// <summary>
    /// Each flag switches one check on, and a check that is off never blocks. An uncached image or
    /// an installed app (matched by protocol) returns false; otherwise the repeat counter decides.
    /// </summary>
    public bool CanShowInterstitial (bool considerImageCaching, bool considerAppInstallation, bool considerRepeatCounter) {
        bool cachedImage = true;
        if (considerImageCaching) {
            cachedImage = IsPNGCached ();
        }
        bool appInstalled = false;
        if (considerAppInstallation) {
            appInstalled = symeFenSDKManager.Instance.utils.IsAppInstalled (this.protocol);
        }
        bool counterOK = true;
        if (considerRepeatCounter) {
            counterOK = ValidRepeatCounter ();
        }
        if (!cachedImage || appInstalled) {
            return false;
        } else {
            return counterOK;
        }
    }

    private bool ValidRepeatCounter () {
        int counter = PlayerPrefs.GetInt (this.repeatCounterKey, 0);
        // With repeatValue 0 or less this is never true, so the campaign is blocked whenever the
        // counter is considered.
        return counter < repeatValue;
    }

    /// <summary>
    /// Stores 0 as the count, which ValidRepeatCounter and ShiftRepeatCounter then read.
    /// </summary>
    public void ResetRepeatValue () {
        PlayerPrefs.SetInt (this.repeatCounterKey, 0);
    }

    /// <summary>
    /// Time scale in effect before the pause; shared by every campaign and restored by
    /// DismissInterstitial.
    /// </summary>
    private static float _savedTimeScale = 1.0f;

    public IEnumerator ShowInterstitial (float delay) {
        // Real-time wait, so the delay still runs out while the game's time scale is 0.
        yield return new WaitForSecondsRealtime(delay);

        var tex = new Texture2D (1, 1, TextureFormat.ARGB32, false);
        // LoadImage replaces the 1x1 placeholder with the PNG's own size, which the layout below
        // reads.
        tex.LoadImage (File.ReadAllBytes (this.PNGCachePath));
        RawImage img = symeFenSDKManager.Instance.interstitialPanel.GetComponent<RawImage> ();
        img.texture = tex;

        // Screens of 6 inches or less, and images whose orientation differs from the screen, get
        // the larger fraction.
        float desiredImageScale = symeFenSDKManager.Instance.GetScreenInches () <= 6.0f ? 0.915625f : 0.68619794f;
        Utils.Orientation imgOrientation = img.texture.height <= img.texture.width ? Utils.Orientation.Landscape : Utils.Orientation.Portrait;
        if (imgOrientation != Utils.GetOrientation ()) {
            desiredImageScale = 0.915625f;
        }

        float imageScaleRatio = (float)img.texture.height / (float)img.texture.width;

        int scaledImageWidthIfPortrait = (int)(Screen.width * desiredImageScale);
        int scaledImageHeightIfLandscape = (int)(Screen.height * desiredImageScale);
        RectTransform panel = symeFenSDKManager.Instance.interstitialPanel.GetComponent<RectTransform> ();
        // The image keeps its aspect ratio. In portrait the width is fixed: a 1080 px screen ×
        // 0.915625 gives 988 px wide, and a 1000×1500 image (ratio 1.5) becomes 1482 px tall. In
        // landscape the height is fixed and the width is that height divided by the ratio.
        if (Utils.GetOrientation () == Utils.Orientation.Portrait) {
            panel.sizeDelta = new Vector2 (scaledImageWidthIfPortrait, scaledImageWidthIfPortrait * imageScaleRatio);
        } else {
            panel.sizeDelta = new Vector2 (scaledImageHeightIfLandscape / imageScaleRatio, scaledImageHeightIfLandscape);
        }

        RectTransform rtrnInterstitial = symeFenSDKManager.Instance.interstitialPanel.transform as RectTransform;
        Transform trnCloseButton = rtrnInterstitial.GetChild (0);
        // Pins the close button, which is the panel's first child, to the panel's top-left corner.
        trnCloseButton.localPosition = new Vector3 (rtrnInterstitial.rect.xMin, rtrnInterstitial.rect.yMax, trnCloseButton.localPosition.z);
        Button btnCloseButton = trnCloseButton.gameObject.GetComponent<Button> ();
        var scaledImageSize = Utils.GetOrientation () != Utils.Orientation.Portrait ? scaledImageHeightIfLandscape : scaledImageWidthIfPortrait;
        // About one eighth of the fixed image side, e.g. 988 / 8 + 0.5 = 124 px; anything under 48
        // px becomes 48.
        float closeButtonsize = scaledImageSize / 8f + 0.5f;
        // fix case of weird downscaling - size calculation fails
        closeButtonsize = closeButtonsize / 160f < 0.3f ? 48 : closeButtonsize;
        btnCloseButton.image.rectTransform.sizeDelta = new Vector2 (closeButtonsize, closeButtonsize);

        if (EventSystem.current == null) {
            _tempEventSystem = new GameObject ("EventSystem", typeof(EventSystem));
            _tempEventSystem.gameObject.AddComponent<StandaloneInputModule> ();
        }

        // The optional Background sibling fades only to 0.75 alpha, while the panel fades to full
        // opacity; both use the configured animation length.
        var background = symeFenSDKManager.Instance.interstitialPanel.transform.parent.Find ("Background");
        if (background != null) {
            background.gameObject.SetActive (true);
            symeFenSDKManager.Instance.StartCoroutine (ImageTransition (background.gameObject.GetComponent<RawImage> (), symeFenSDKManager.Instance.constants.configs.kInternalInterstitialAnimation, 0.75f));
        }
        symeFenSDKManager.Instance.interstitialPanel.gameObject.SetActive (true);
        symeFenSDKManager.Instance.StartCoroutine (ImageTransition (symeFenSDKManager.Instance.interstitialPanel.GetComponent<RawImage> (), 
            symeFenSDKManager.Instance.constants.configs.kInternalInterstitialAnimation, 1.0f));

        // Reports a view as soon as the animations start; OpenUrl reports the click.
        symeFenSDKManager.Instance.nerworkUtils.AnalyticsInterstitialHit (this.protocol, RBSDK.NetworkUtils.EventLabel.View);
    }

    private IEnumerator ImageTransition (RawImage image, float duration, float max_alpha) {
        // Saves and zeroes the time scale only when it is above 0. The background and panel
        // transitions both call this, and the check keeps the second call from overwriting the
        // saved value with 0.
        if (symeFenSDKManager.Instance.constants.configs.kEnablePauseOnInterstitial && Time.timeScale > 0.0f) {
            _savedTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
        }
        image.canvas.rootCanvas.scaleFactor = 0.1f;
        image.color = new Color (image.color.r, image.color.g, image.color.b, 0.1f);
        // Scale and alpha both start at 0.1 and grow at rates that reach their targets after
        // duration seconds. Unscaled time keeps the animation running while paused, and each value
        // is clamped at its target.
        float changePerSecondAlpha = max_alpha / duration;
        float changePerSecondScale = 1.0f / duration;
        float totalTime = 0.0f;
        while (totalTime < duration) {
            totalTime += Time.unscaledDeltaTime;
            image.color = new Color (image.color.r, image.color.g, image.color.b, image.color.a + Time.unscaledDeltaTime * changePerSecondAlpha);
            image.canvas.rootCanvas.scaleFactor = image.canvas.rootCanvas.scaleFactor + Time.unscaledDeltaTime * changePerSecondScale;
            if (image.canvas.rootCanvas.scaleFactor >= 1.0f) {
                image.canvas.rootCanvas.scaleFactor = 1.0f;
            }
            if (image.color.a >= max_alpha) {
                image.color = new Color (image.color.r, image.color.g, image.color.b, max_alpha);
            }
            yield return new WaitForEndOfFrame ();
        }
        // Snaps to the final values, which also covers a duration of 0 where the loop never runs,
        // and only then reveals the close button.
        image.canvas.rootCanvas.scaleFactor = 1.0f;
        image.color = new Color (image.color.r, image.color.g, image.color.b, max_alpha);
        if (symeFenSDKManager.Instance.interstitialPanel.transform.childCount > 0) {
            var closeButtonTransform = symeFenSDKManager.Instance.interstitialPanel.transform.GetChild (0);
            closeButtonTransform.gameObject.SetActive (true);
        }
    }

    public void OpenUrl () {
        symeFenSDKManager.Instance.nerworkUtils.AnalyticsInterstitialHit (this.protocol, RBSDK.NetworkUtils.EventLabel.Click);
        Application.OpenURL (storeUrl);
    }

    /// <summary>
    /// Static and shared by all campaigns. It restores the saved time scale, removes the temporary
    /// EventSystem, hides the background, close button and panel, then notifies adManager.
    /// </summary>
    public static void DismissInterstitial () {
        if (symeFenSDKManager.Instance.constants.configs.kEnablePauseOnInterstitial) {
            Time.timeScale = _savedTimeScale;
        }
        if (_tempEventSystem != null) {
            UnityEngine.Object.DestroyImmediate (_tempEventSystem, true);
            _tempEventSystem = null;
        }
        var background = symeFenSDKManager.Instance.interstitialPanel.transform.parent.Find ("Background");
        if (background != null) {
            background.gameObject.SetActive (false);
        }
        symeFenSDKManager.Instance.interstitialPanel.transform.GetChild (0).gameObject.SetActive (false);
        symeFenSDKManager.Instance.interstitialPanel.gameObject.SetActive (false);
        symeFenSDKManager.Instance.adManager.InterstitialDismissed ();
    }

}
