// Stand-in for Unity's services (engine module, see README): UnityEngine.Advertisements
// (Advertisement, ShowOptions, ShowResult), UnityEngine.Analytics (Analytics, AnalyticsResult) and
// Unity.LiveTune (LiveTune, LT_SceneSnapshot). Nothing leaves the machine: every call is recorded
// in public lists for the host and tests. An ad "shown" answers Skipped unless the host or a test
// set another result with Advertisement.SetShowResult.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        static ShowResult result = ShowResult.Skipped;

        /// <summary>Each Initialize call: the game id and whether in test mode.</summary>
        public static readonly List<(string gameId, bool testMode)> initializations = new List<(string, bool)>();
        /// <summary>Each Show call's placement id (null for the default placement).</summary>
        public static readonly List<string> shows = new List<string>();

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }
        public static bool isShowing => false;
        public static bool testMode { get; private set; }
        public static bool debugMode { get; set; }
        public static string gameId { get; private set; }
        public static string version => "stand-in";

        /// <summary>Host/test: the result every later Show gives its callback.</summary>
        public static void SetShowResult(ShowResult showResult) => result = showResult;
        /// <summary>Host/test: forgets calls and state; Show answers Skipped again.</summary>
        public static void ResetRecords() { initializations.Clear(); shows.Clear(); isInitialized = false; testMode = false; gameId = null; result = ShowResult.Skipped; }

        public static void Initialize(string gameId) => Initialize(gameId, false);
        public static void Initialize(string gameId, bool testMode)
        {
            initializations.Add((gameId, testMode));
            Advertisement.gameId = gameId; Advertisement.testMode = testMode;
            isInitialized = true;
        }

        public static bool IsReady() => isInitialized;
        public static bool IsReady(string placementId) => isInitialized;

        public static void Show() => Show(null, null);
        public static void Show(ShowOptions showOptions) => Show(null, showOptions);
        public static void Show(string placementId) => Show(placementId, null);
        public static void Show(string placementId, ShowOptions showOptions)
        {
            shows.Add(placementId);
            showOptions?.resultCallback?.Invoke(isInitialized ? result : ShowResult.Failed);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0, NotInitialized = 1, AnalyticsDisabled = 2, TooManyItems = 3, SizeLimitReached = 4, TooManyRequests = 5, InvalidData = 6, UnsupportedPlatform = 7 }

    public static class Analytics
    {
        /// <summary>Every custom event sent: its name and data (null when none).</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string, IDictionary<string, object>)>();
        /// <summary>Every transaction sent.</summary>
        public static readonly List<(string productId, decimal amount, string currency)> transactions = new List<(string, decimal, string)>();

        public static bool enabled { get; set; } = true;

        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, (IDictionary<string, object>)null);
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            events.Add((customEventName, eventData == null ? null : new Dictionary<string, object>(eventData)));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            transactions.Add((productId, amount, currency));
            return AnalyticsResult.Ok;
        }
    }
}

namespace Unity.LiveTune
{
    /// <summary>The scene's snapshot settings object (the scene provides one).</summary>
    public class LT_SceneSnapshot : MonoBehaviour
    {
        static LT_SceneSnapshot s_Instance;
        public string snapshotName = "";
        public static LT_SceneSnapshot instance => s_Instance ? s_Instance : s_Instance = UnityEngine.Object.FindObjectOfType<LT_SceneSnapshot>();
        void Awake() { if (!s_Instance) s_Instance = this; }
    }

    /// <summary>Timed performance snapshots: one runs until its seconds of unscaled time pass or EndSnapshot.</summary>
    public static class LiveTune
    {
        static float endsAt = float.NegativeInfinity;
        /// <summary>Each snapshot started: its name and length in seconds.</summary>
        public static readonly List<(string name, float seconds)> snapshots = new List<(string, float)>();

        public static void StartTimedSnapshot(string snapshotName, float seconds)
        {
            snapshots.Add((snapshotName, seconds));
            endsAt = Time.unscaledTime + seconds;
        }

        public static bool IsSnapshotRunning() => Time.unscaledTime < endsAt;
        public static void EndSnapshot() => endsAt = float.NegativeInfinity;
    }
}
