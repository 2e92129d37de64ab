/*
 * Exercises services the game reaches outside the scene. These are promoted-ad campaigns fetched
 * over HTTP, cached to disk and shown as an interstitial; prices, a notification, leaderboard
 * scores, a Firebase token and sign-in; localized fonts and art; and the localization table's
 * coverage. Serve runs a loopback HttpListener that answers from a callback and logs each path;
 * AD_PROMOTIONS_URL points the game at it. Until runs engine frames while sleeping in real time,
 * so the background replies can arrive. Each test undoes its environment, installed-app, file,
 * log-handler or language changes in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Example;
using Firebase.Messaging;
using I2.Loc;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ServiceTests
    {
        /// <summary>Serves answer(path) on a free 127.0.0.1 port until disposed, logging each path asked.</summary>
        static HttpListener Serve(ConcurrentQueue<string> log, Func<string, string, byte[]> answer, out string url)
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // An out parameter cannot be used inside a lambda, so the URL is copied to a local for
            // the answer callback.
            string root = url;
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContextAsync throws once the listener is disposed, which ends the serving
                    // loop.
                    try { ctx = await listener.GetContextAsync(); } catch { return; }
                    log.Enqueue(ctx.Request.Url.AbsolutePath);
                    var body = answer(root, ctx.Request.Url.AbsolutePath);
                    // A null answer is sent as a 404 with no body; anything else is sent as a 200
                    // with those bytes.
                    ctx.Response.StatusCode = body == null ? 404 : 200;
                    if (body != null) await ctx.Response.OutputStream.WriteAsync(body);
                    ctx.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>Runs frames, giving the HTTP answers real time, until the condition holds (10 s at most).</summary>
        static bool Until(Func<bool> condition)
        {
            // The 10 s limit is wall-clock time, not engine time; the 1 ms sleep gives the server
            // task time to reply.
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > 10) return false;
                EngineLoop.Frame();
                Thread.Sleep(1);
            }
            return true;
        }

        [Fact]
        public void AdsAreFetchedCachedAndShownOnTheNextStart()
        {
            // A unique id per run keeps cache files and pref entries left by other runs from
            // matching.
            string id = "test-" + Guid.NewGuid().ToString("N");
            var image = new Texture2D(64, 48);
            // Filling the image with varied colours keeps its PNG from compressing to a tiny file.
            for (int x = 0; x < 64; x++) for (int y = 0; y < 48; y++) image.SetPixel(x, y, new Color(x / 64f, y / 48f, x * y % 5 / 5f));
            var png = image.EncodeToPNG(); // more than the 100 bytes a cached image needs
            var log = new ConcurrentQueue<string>();
            // A paused campaign, one whose app is installed, then six active ones: five are kept.
            using var server = Serve(log, (root, path) => path == "/campaigns"
                ? System.Text.Encoding.UTF8.GetBytes("[" + string.Join(",", Enumerable.Range(0, 8).Select(i =>
                    $"{{\"campaign_id\":\"{id}-{i}\",\"protocol\":\"{id}-app{i}\",\"status\":{(i == 0 ? 0 : 1)},\"repeat\":3," +
                    $"\"store_url\":\"{root}store\",\"image_url_portrait\":\"{root}img/{i}p.png\",\"image_url_landscape\":\"{root}img/{i}.png\"}}")) + "]")
                : path.StartsWith("/img/") ? png : null, out string url);
            Environment.SetEnvironmentVariable("AD_PROMOTIONS_URL", url + "campaigns");
            // Campaign 1's protocol is listed as installed, so that campaign is skipped.
            PELRETIX.Utils.InstalledApps.Add(id + "-app1");
            // One cache file is expected per kept campaign, named by id and index 2 to 6, in the
            // persistent data path.
            var files = Enumerable.Range(2, 5).Select(i => Path.Combine(Application.persistentDataPath, id + "-" + i)).ToArray();
            var prefs = Boot.NewPrefsPath();
            try
            {
                Boot.Start(prefs);
                Assert.True(Until(() => files.All(File.Exists)));
                Assert.Equal(("109855", false), Advertisement.initializations.Last());
                // Sorted, the log holds the campaign list and the landscape image of each kept
                // campaign, with no portrait images and none for 0, 1 or 7.
                Assert.Equal(new[] { "/campaigns", "/img/2.png", "/img/3.png", "/img/4.png", "/img/5.png", "/img/6.png" }, log.OrderBy(p => p));
                // Campaign 7 is dropped from the images but still stored in the cached JSON.
                Assert.Contains(id + "-7", PlayerPrefs.GetString("CACHED_JSON"));
                Assert.False(symeFenSDKManager.Instance.interstitialPanel.activeSelf);

                // Next start, the app having been in the background for three minutes.
                PlayerPrefs.SetString(symeFenSDKManager.PAUSE_TIMESTAMP_KEY, DateTime.Now.AddMinutes(-3).ToString("o", CultureInfo.InvariantCulture));
                // With this pause timestamp and first-execution flag saved, the second boot goes
                // on to show the interstitial.
                PlayerPrefs.SetInt(symeFenSDKManager.FIRST_EXECUTION_KEY, 1);
                PlayerPrefs.Save();
                Boot.Start(prefs);
                Assert.True(GameScenes.RunUntil(() => Object.FindObjectOfType<symeFenSDKManager>() is var s && s != null && s.interstitialPanel.activeSelf, 15));
                var sdk = symeFenSDKManager.Instance;
                var panel = sdk.interstitialPanel;
                // No new requests on the second start: the ad is served from the cache.
                Assert.Equal(6, log.Count);
                // The first kept campaign is shown, from the cached 64-pixel-wide image, with time
                // stopped.
                Assert.Equal(id + "-2", ((AdManager)sdk.adManager).currentAd.campaignId);
                Assert.Equal(64, panel.GetComponent<RawImage>().texture.width);
                Assert.Equal(0f, Time.timeScale);

                EngineLoop.Run(1f);
                EventSystem.Click(panel); // a tap on the ad's image opens the campaign's store page
                Assert.Equal(url + "store", Application.OpenedUrls.Last());
                // The panel's first child closes it, which restores normal time.
                EventSystem.Click(panel.transform.GetChild(0).gameObject);
                Assert.False(panel.activeSelf);
                Assert.Equal(1f, Time.timeScale);
                // The manager knows it was dismissed: with no wait between ads, the next one shows.
                sdk.constants.configs.kInternalInterstitialInterval = 0;
                sdk.ShowInterstitial();
                EngineLoop.Run(1.5f);
                Assert.True(panel.activeSelf);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AD_PROMOTIONS_URL", null);
                PELRETIX.Utils.InstalledApps.Remove(id + "-app1");
                foreach (var f in files) File.Delete(f);
                // Time is reset in case an assert failed while the ad had it stopped.
                Time.timeScale = 1f;
            }
        }

        [Fact]
        public void AReplyThatIsNoCampaignListIsNotCachedAndTheNextStartAsksAgain()
        {
            var log = new ConcurrentQueue<string>();
            // Every path gets a JSON object instead of a campaign list.
            using var server = Serve(log, (root, path) => System.Text.Encoding.UTF8.GetBytes("{\"error\":\"busy\"}"), out string url);
            Environment.SetEnvironmentVariable("AD_PROMOTIONS_URL", url + "campaigns");
            var prefs = Boot.NewPrefsPath();
            try
            {
                Boot.Start(prefs);
                // Waits for the first request, then runs a further second of frames so the reply
                // reaches the game.
                Assert.True(Until(() => !log.IsEmpty));
                var watch = Stopwatch.StartNew();
                Until(() => watch.Elapsed.TotalSeconds > 1); // the reply reaches the game
                Assert.Equal("", PlayerPrefs.GetString("CACHED_JSON"));
                Boot.Start(prefs);
                Assert.NotNull(symeFenSDKManager.Instance.adManager);
                // Nothing was cached, so the second start sends a second request.
                Assert.True(Until(() => log.Count == 2));
            }
            finally
            {
                Environment.SetEnvironmentVariable("AD_PROMOTIONS_URL", null);
            }
        }

        [Fact]
        public void DeviceServicesSignInReportScoresLoadPricesAndScheduleOneReminder()
        {
            // A notification is scheduled before boot, so the Single check below shows the boot
            // leaves exactly one.
            NPBinding.NotificationService.ScheduleLocalNotification(new CrossPlatformNotification()); // left by an earlier run
            var logs = new List<string>();
            // Log lines are captured to catch the sign-in failure message.
            Application.LogCallback keep = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += keep;
            try
            {
                Boot.ToPreStart();
                var native = NativeOSManager.Instance;
                Assert.True(native.itemDataAvailable);
                // 103 prices are loaded; the first OilScreen id is priced "0.00".
                Assert.Equal(103, native.itemPricesByBundleId.Count);
                Assert.Equal("0.00", native.itemPricesByBundleId[OilScreen.IdToData.Keys.First()]);
                var note = Assert.Single(NPBinding.NotificationService.ScheduledNotifications.Values);
                // The one reminder fires between 23.9 and 24 hours from now.
                Assert.InRange((note.FireDate - DateTime.Now).TotalHours, 23.9, 24);
                Assert.DoesNotContain("Notif", note.AlertBody);
                Assert.Equal(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound, NPBinding.NotificationService.RegisteredTypes);

                GameManager.Instance.playerScore = 120;
                // SaveScore reports the score to the "Points" leaderboard as a long.
                GameManager.Instance.SaveScore();
                var score = GameServices.ReportedScores.Last();
                Assert.Equal(("Points", 120L), (score.LeaderboardGlobalID, score.Value));

                FirebaseMessaging.RaiseTokenReceived("token-42");
                Assert.Equal("Firebase token: token-42", GameObject.Find("FirebaseToken").GetComponent<Text>().text);

                // Forced to logged in, a failing sign-in from the settings clears the flag and
                // logs a line starting with "Sign-In Failed".
                GameManager.Instance.isLoggedInGameServices = true;
                EventSystem.Click(GameObject.Find("OptionsButton"));
                EventSystem.Click(GameObject.Find("SignInButton"));
                EngineLoop.Run(0.1f);
                Assert.False(GameManager.Instance.isLoggedInGameServices);
                Assert.Contains(logs, l => l.StartsWith("Sign-In Failed"));
            }
            finally
            {
                Application.logMessageReceived -= keep;
            }
        }

        [Theory]
        [InlineData("zh", false)]
        [InlineData("ja", true)]
        [InlineData("en", false)]
        public void LanguageSwapsFontsLogoAndEndArt(string code, bool busted)
        {
            // The language is set before booting so the boot reads it; it is reset to English in
            // finally.
            LocalizationManager.CurrentLanguageCode = code;
            try
            {
                Boot.ToPreStart();
                // Chinese and Japanese use a title font of 32 at y 6 and a 3D character size of
                // 0.8; English uses 40, 2 and 1.1. Only Chinese takes the Chinese logo.
                bool cjk = code != "en";
                var title = GameObject.Find("Title").GetComponent<Text>();
                Assert.Equal(cjk ? 32 : 40, title.fontSize);
                Assert.Equal(cjk ? 6 : 2, title.rectTransform.anchoredPosition.y);
                Assert.Equal(cjk ? 0.8f : 1.1f, GameObject.Find("Label3D").GetComponent<TextMesh>().characterSize);
                var swap = Object.FindObjectOfType<LogoSwap>();
                Assert.Same(code == "zh" ? swap.chineseLogo : swap.europeanLogo, swap.logoToSwap.sprite);

                var screen = InGameScreen.Instance;
                EventSystem.Click(GameObject.Find("StartButton"));
                EngineLoop.Run(0.5f);
                // Japanese ends the run by a bust, the others by full damage; the art index is 1
                // for zh, 2 for ja and 0 otherwise.
                if (busted) GameManager.TriggerBusted();
                else GameManager.Instance.carDamage = GameManager.Instance.carMaxDamage;
                var art = busted ? new[] { screen.bustedSprite, screen.bustedSpriteChinese, screen.bustedSpriteJapanese }
                    : new[] { screen.wastedSprite, screen.wastedSpriteChinese, screen.wastedSpriteJapanese };
                Assert.Same(art[code == "zh" ? 1 : code == "ja" ? 2 : 0], screen.wastedImg.sprite);
            }
            finally
            {
                LocalizationManager.CurrentLanguageCode = "en";
            }
        }

        [Fact]
        public void EveryTermTheCodeUsesHasEnglishText()
        {
            // The source tree is found two levels above this test file's folder.
            string src = Path.GetFullPath(Path.Combine(Here(), "../../src"));
            // A term's key is the first comma-separated field of each line after the header row.
            var keys = File.ReadAllLines(Path.Combine(src, "Resources/I2Languages.csv")).Skip(1).Select(l => l.Split(',')[0]).ToHashSet();
            // Matches ScriptLocalization.Get("key"), with or without a space before the bracket,
            // or "key".Localized(). Only one group captures per match, so joining both groups
            // gives the key.
            var pattern = new Regex("ScriptLocalization\\.Get ?\\(\"([^\"]+)\"\\)|\"([^\"]+)\"\\.Localized\\(\\)");
            foreach (var file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
                foreach (Match m in pattern.Matches(File.ReadAllText(file)))
                    Assert.True(keys.Contains(m.Groups[1].Value + m.Groups[2].Value), Path.GetFileName(file) + ": " + m.Value);
            // One term is also checked for its English text.
            Assert.Equal("Collect {0} oil", ScriptLocalization.Get("Missions/Collect Oil"));
        }

        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time, and the folder is taken
        /// from it.
        /// </summary>
        static string Here([CallerFilePath] string path = "") => Path.GetDirectoryName(path);
    }
}
