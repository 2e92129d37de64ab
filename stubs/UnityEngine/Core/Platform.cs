// Stand-in for UnityEngine's Screen, Application and SystemInfo (engine core, see README): plain settable device facts.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42, Hugarian = 18
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        /// <summary>Host setting through SetResolution.</summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; private set; } = 320f;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// This is always the whole screen, while Unity reports an area inset for notches and
        /// rounded corners on devices that have them.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
        /// <summary>
        /// The refresh rate is always 60 here, while Unity reports the rate of the current display
        /// mode.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// This holds only the current resolution, while Unity lists every mode the display
        /// supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { currentResolution };
        /// <summary>
        /// The new size shows in width and height at once here, while Unity applies a resolution
        /// change only when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        /// <summary>
        /// preferredRefreshRate is ignored here, while Unity passes it to the display.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) => SetResolution(w, h, full);
        public static void SetResolution(int w, int h, FullScreenMode mode) { SetResolution(w, h, mode != FullScreenMode.Windowed); fullScreenMode = mode; }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        // host-settable device facts
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        /// <summary>
        /// The platform and language are settable here and default to Android and English, while in
        /// Unity they are read-only and come from the device.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.game";
        public static string bundleIdentifier => identifier;
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string unityVersion => "2019.4.0f1";
        public static string installerName => "com.android.vending";
        static string s_Persistent;
        /// <summary>
        /// This path is under the system temp folder, is created on each read and has a setter,
        /// while Unity's is read-only and is a per-application folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_Persistent == null) s_Persistent = Path.Combine(Path.GetTempPath(), "game-persistent");
                Directory.CreateDirectory(s_Persistent);
                return s_Persistent;
            }
            set => s_Persistent = value;
        }
        public static string temporaryCachePath => Path.Combine(persistentDataPath, "cache");
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>
        /// This is always true here, while Unity reports whether the player window has focus.
        /// </summary>
        public static bool isFocused => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => false;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        /// <summary>Host check: every URL the game asked to open.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// The URL is only recorded and logged here, while Unity opens it in the system browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("[Application] OpenURL " + url);
        }
        /// <summary>Host check: the game asked to quit.</summary>
        public static bool QuitRequested { get; set; }
        public static void Quit() => Quit(0);
        /// <summary>
        /// exitCode is ignored and the process keeps running here, while Unity ends the player with
        /// that code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            QuitRequested = true;
            quitting?.Invoke();
            EngineLoop.SendToAll("OnApplicationQuit");
        }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => levelIndex >= 0 && levelIndex < SceneManagement.SceneManager.sceneCountInBuildSettings;
    }

    /// <summary>
    /// Every value here is a fixed, settable default, while Unity reads these facts from the device
    /// and makes them read-only.
    /// </summary>
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string operatingSystem { get; set; } = "Android OS 9 / API-28";
        public static string deviceModel { get; set; } = "Generic Android Phone";
        public static string deviceName { get; set; } = "Android Phone";
        public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef0123456789abcdef";
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static int processorCount { get; set; } = 8;
        public static int processorFrequency { get; set; } = 2000;
        public static string processorType { get; set; } = "ARM64";
        public static string graphicsDeviceName { get; set; } = "Adreno (TM) 630";
        public static string graphicsDeviceVendor { get; set; } = "Qualcomm";
        public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 3.2";
        public static int graphicsShaderLevel { get; set; } = 50;
        public static bool supportsVibration { get; set; } = true;
        public static bool supportsAccelerometer { get; set; } = true;
        public static bool supportsGyroscope { get; set; } = true;
        public static bool supportsLocationService { get; set; } = true;
        public static int maxTextureSize { get; set; } = 8192;
    }
}
