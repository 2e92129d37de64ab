/*
 * A static helper toolkit for a Unity app. It converts colors and times, formats currency through
 * a shared culture, and caches downloaded images on disk under a hash of their address. It runs
 * delays, frame waits and repeating intervals on one persistent hidden object that is created
 * lazily. It keeps a stack of back-button callbacks, so the newest pushed handler is the one
 * popped first. Methods that use cultureInfo depend on setCultureInfo having been called, and
 * coroutine helpers that get no launcher fall back to getCaller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

public partial class Utils
{
    /// <summary>
    /// Delegate funcion
    /// </summary>
    public delegate void Action();

    /// <summary>
    /// Cached coroutine host returned by getCaller; it is found or created on first use and
    /// re-resolved when Unity reports it destroyed.
    /// </summary>
    public static EmptyBehaviour invoker;
    /// <summary>
    /// Path separator used both to build cache file paths and, in WriteAllBytes, to strip the file
    /// name off a path.
    /// </summary>
    public static string separator = "/";
    public static Color fullColor = new Color(1, 1, 1);

    // android back button
    private static Stack<Action> _nativeButtonsCallbacks = new Stack<Action>();

    public static bool isBackButtonEmpty()
    {
        return _nativeButtonsCallbacks.Count == 0;
    }

    public static void DestroyImmediateAllChildren(Transform parent)
    {
        // Iterates from the last child down, so detaching a child does not shift the indices still
        // to be visited.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            // Detaching first removes the child from parent.childCount at once, because Destroy
            // only takes effect at the end of the frame.
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    #region Regional Settings
    public const char Euro = '€';
    /// <summary>
    /// Shared by GetWeekNumber and formatCurrency; stays null until setCultureInfo is called.
    /// </summary>
    private static CultureInfo cultureInfo;


    public static void setCultureInfo(CultureInfo c)
    {
        cultureInfo = c;
    }
    #endregion

    public static int GetWeekNumber(DateTime dtPassed)
    {
        // Needs setCultureInfo first, otherwise cultureInfo is null and this throws. Weeks start
        // on Monday, and week 1 is the first week with at least four days in the new year.
        return cultureInfo.Calendar.GetWeekOfYear(dtPassed, System.Globalization.CalendarWeekRule.FirstFourDayWeek, System.DayOfWeek.Monday);
    }

    public static Color HexToColor(int pColor, float alpha = 1)
    {
        // Each channel is masked, shifted down and scaled to 0..1; for 0xFF8000, R = 255/255 = 1,
        // G = 128/255 ≈ 0.502 and B = 0.
        float R = ((pColor & 0xFF0000) >> 16) / 255.0f;
        float G = ((pColor & 0x00FF00) >> 8) / 255.0f;
        float B = ((pColor & 0x0000FF)) / 255.0f;
        return new Color(R, G, B, alpha);
    }
    /// <summary>
    /// Gets the component in parent.
    /// </summary>
    /// <returns>The component in parent.</returns>
    /// <param name="t">T.</param>
    public static T GetComponentInParent<T>(Transform t) where T : MonoBehaviour
    {

        // The search starts on t itself, then climbs parent by parent; it returns null when the
        // root is passed without a match.
        T found = null;
        while (found == null && t != null)
        {
            found = t.GetComponent<T>();
            t = t.parent;
        }
        return found;
    }
    /// <summary>
    /// Hex to color.
    /// </summary>
    /// <returns>The to color.</returns>
    /// <param name="s">S.</param>
    public static Color HexToColor(string s)
    {
        // The string must be bare hex digits such as "FF8000"; AllowHexSpecifier accepts no "#" or
        // "0x" prefix, and parse failures throw.
        return HexToColor(int.Parse(s, System.Globalization.NumberStyles.AllowHexSpecifier));
    }
    public static string ColorToHex(Color32 color)
    {
        // Writes RGB only, as uppercase two-digit hex, and drops alpha; (255,128,0) becomes
        // "FF8000".
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }
    public static Color darkenColor(Color c, float factor, float alpha = -1)
    {
        // A factor of 2 halves each channel. Alpha -1 is the sentinel for keeping the input
        // color's alpha.
        return new Color(c.r / factor, c.g / factor, c.b / factor, (alpha != -1 ? alpha : c.a));
    }
    public static Color brightenColor(Color c, float factor, float alpha = -1)
    {
        // Multiplies each channel by factor, so a factor of 1.5 raises 0.4 to 0.6; alpha follows
        // the same -1 sentinel as darkenColor.
        return new Color(c.r * factor, c.g * factor, c.b * factor, (alpha != -1 ? alpha : c.a));
    }

    #region TYPE PARSING
    /// <summary>
    /// A fresh NumberFormatInfo, so GetFloat(string) parses the same way on any device culture and
    /// does not use the current one.
    /// </summary>
    public static NumberFormatInfo floatSeparator = new NumberFormatInfo()
    {
        NumberGroupSeparator = "."
    };
    /// <summary>
    /// Gets the float.
    /// </summary>
    /// <returns>The float.</returns>
    /// <param name="s">S.</param>
    public static float GetFloat(string s)
    {
        return float.Parse(s, floatSeparator);
    }

    public static float GetFloat(double s)
    {
        // Both object and double overloads convert with the invariant culture, so a string passed
        // as object is read with "." as the decimal point.
        return System.Convert.ToSingle(s, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static float GetFloat(object s)
    {
        return System.Convert.ToSingle(s, System.Globalization.CultureInfo.InvariantCulture);
    }
    #endregion

    #region STRING UTILITY
    public static string UCFirst(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        // Only the first character is uppercased and the rest is kept as is; null or empty input
        // gives an empty string.
        return char.ToUpper(s[0]) + s.Substring(1);
    }
    #endregion

    #region IMAGE
    /// <summary>
    /// Loads the image from URL.
    /// </summary>
    /// <param name="destinationImage">Destination image.</param>
    /// <param name="imageURI">Image URI.</param>
    public static void LoadImage(Image destinationImage, string imageURI, Action OnLoaded = null)
    {
        fetchCachedImageFromUrl(imageURI, delegate (Texture2D texture)
        {
            // The Image may have been destroyed while the download ran; Unity's null check catches
            // that, and the callback then does nothing.
            if (destinationImage == null)
            {
                return;
            }

            if (texture == null)
            {
                // A null texture (empty URL, download error or GIF) falls back to a sprite bundled
                // under Resources, looked up by the same URI string.
                destinationImage.sprite = Resources.Load<Sprite>("Textures/QuestionImages/" + imageURI);
            }
            else
            {
                // The sprite covers the whole texture with its pivot at the bottom-left corner,
                // because new Vector2() is (0,0).
                destinationImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
            }
            if (OnLoaded != null)
            {
                OnLoaded();
            }
        });
    }

    public static void fetchCachedImageFromUrl(string url, Action<Texture2D> completionHandler, int width = 50, int height = 50)
    {
        if (!string.IsNullOrEmpty(url))
        {
            // The query string rides on the extension: the text after the '?' becomes the cache
            // check value. For example, "pic.png?v=2" gives extension ".png" and check "v=2".
            string[] splExtUrl = Path.GetExtension(url).Split('?');
            string[] splPath = url.Split('?');
            string fUrl = splPath[0];
            string fEx = splExtUrl[0];
            string fCheck = splExtUrl.Length > 1 ? splExtUrl[1] : string.Empty;
            // The cache name hashes the URL without its query, so the same image at a new version
            // reuses the file path and only the .ipmeta check value changes.
            string filename = Application.persistentDataPath + Utils.separator + "imgcache" + Utils.separator + "c_" + md5(fUrl) + fEx;
            string fmeta = filename + ".ipmeta";

            // A cached copy is used only when its meta file holds exactly the current check value;
            // otherwise the image is downloaded again and the cache is overwritten.
            if (File.Exists(fmeta) && _CheckCacheMeta(fmeta, fCheck))
            {
                // The 50x50 size is only the starting size; LoadImage resizes the texture to the
                // decoded image.
                Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
                texture.LoadImage(Utils.ReadAllBytes(filename));
                if (completionHandler != null)
                    completionHandler(texture);
                return;
            }
            else
                getCaller().StartCoroutine(fetchImageFromUrl(url, completionHandler, filename, fCheck));
        }
        else
        {
            if (completionHandler != null)
                completionHandler(null);
        }
    }

    private static bool _CheckCacheMeta(string fmeta, string cacheCheck)
    {
        string line;
        using (StreamReader file = new StreamReader(fmeta))
            line = file.ReadToEnd();

        // The whole meta file is compared to the check value; a URL without a query matches a meta
        // file holding an empty string.
        return line == cacheCheck;
    }

    public static IEnumerator fetchImageFromUrl(string url, Action<Texture2D> completionHandler, string filename = "", string cacheMeta = "")
    {
        WWW www = new WWW(url);
        yield return www;

        // A failed request reports null to the handler and writes nothing to the cache.
        if (www.error != null)
        {
            if (completionHandler != null)
                completionHandler(null);
        }
        else
        {
            Texture2D texture;
            // GIF responses are turned into a null texture, which LoadImage then replaces with its
            // bundled fallback sprite.
            if (www.responseHeaders["CONTENT-TYPE"].Contains("image/gif"))
                texture = null;
            else
                texture = www.texture;

            // The handler runs before the cache is written, so it sees the texture even if the
            // disk write fails afterwards.
            if (completionHandler != null)
                completionHandler(texture);

            if (filename != string.Empty && texture != null)
            {
                // The file holds PNG bytes whatever extension the name carries;
                // Texture2D.LoadImage in the cache path reads PNG and JPG alike.
                Utils.WriteAllBytes(filename, texture.EncodeToPNG());
                using (StreamWriter outputFile = new StreamWriter(filename + ".ipmeta"))
                {
                    outputFile.Write(cacheMeta);
                    outputFile.Close();
                }
            }
        }

    }
    public static byte[] ReadAllBytes(string filePath)
    {
        byte[] buffer = null;
        // A missing file returns null, and fetchCachedImageFromUrl then passes null to
        // Texture2D.LoadImage.
        if (File.Exists(filePath))
        {
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            try
            {
                int len = (int)fs.Length;
                buffer = new byte[len];
                int bytesRead;
                int next = 0;
                // Read may return fewer bytes than asked, so the loop keeps reading until the
                // buffer is full or no more data comes.
                while ((bytesRead = fs.Read(buffer, next, len - next)) > 0)
                    next += bytesRead;
            }
            catch (Exception)
            { }
            finally
            {
                fs.Close();
            }
        }
        return buffer;
    }


    public static void WriteAllBytes(string filePath, byte[] b)
    {
        if (b != null)
        {
            // The folder is found by removing "/" + file name from the path, so the path has to
            // use separator between folder and file.
            string folderPath = filePath.Replace(separator + Path.GetFileName(filePath), string.Empty);
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
            // Any old file is deleted first, so a shorter new file leaves no stale trailing bytes.
            if (File.Exists(filePath))
                File.Delete(filePath);

            using (FileStream fs = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
                fs.Write(b, 0, b.Length);
                fs.Close();
            }
        }
        else
            Debug.LogWarning("WriteAllBytes: can't save file " + filePath + ", byte[] is empty");
    }
    #endregion

    #region TIME,DATE,MONEY FORMAT
    /// <summary>
    /// Cuts to maxLength characters and then appends fillWith, so the result can be longer than
    /// maxLength; null or short text is returned unchanged.
    /// </summary>
    public static string formatTextMaxLenght(string txt, int maxLength, string fillWith = "...")
    {
        if (!string.IsNullOrEmpty(txt) && txt.Length > maxLength)
        {
            txt = txt.Substring(0, maxLength) + fillWith;
        }
        return txt;
    }
    /// <summary>
    /// Formats the time.
    /// </summary>
    /// <returns>The time.</returns>
    /// <param name="time">Time.</param>
    public static string formatTimeSeconds(int time)
    {
        return formatTimeSeconds((float)time);
    }
    public static string formatTimeSeconds(float time)
    {
        // Builds parts from the largest unit down and keeps only the first two. For 3725 s that is
        // 1h, 2m, 5s, which gives "1h 2m"; 0 gives "0s".
        var strings = new List<string>();

        int days = Mathf.FloorToInt(time / 60 / 60 / 24);
        if (days > 0)
        {
            strings.Add(days + "d");
            // Each unit found is subtracted, so the smaller units only see the remainder.
            time -= days * 60 * 60 * 24;
        }

        int hours = Mathf.FloorToInt(time / 60 / 60);
        if (hours > 0)
        {
            strings.Add(hours + "h");
            time -= hours * 60 * 60;
        }

        int minutes = Mathf.FloorToInt(time / 60);
        if (minutes > 0)
        {
            strings.Add(minutes + "m");
            time -= minutes * 60;
        }

        var secs = Mathf.FloorToInt(time);
        if (secs >= 0)
        {
            strings.Add(secs + "s");
        }

        if (strings.Count >= 2)
        {
            return string.Join(" ", strings.GetRange(0, 2).ToArray());
        }
        else
        {
            return strings.ToArray()[0];
        }
    }
    /// <summary>
    /// Formats the minutes and seconds.
    /// </summary>
    /// <returns>The minutes and seconds.</returns>
    /// <param name="secs">Secs.</param>
    public static string FormatMinutesAndSeconds(int secs)
    {
        return FormatMinutesAndSeconds((float)secs);
    }

    public static string FormatMinutesAndSeconds(float time)
    {
        int minutes = Mathf.FloorToInt(time / 60);
        // Minutes are not capped at 60. For 125 that gives minutes 2 and seconds 5, shown as
        // "2:05" with the seconds zero-padded.
        int seconds = (int)time - minutes * 60;

        return minutes + ":" + (seconds < 10 ? "0" + seconds : seconds.ToString());
    }
    /// <summary>
    /// Formats the currency.
    /// </summary>
    /// <returns></returns>
    /// <param name="c">carry Value.</param>
    public static string formatCurrency(double c, int decimalLength = 0, bool showFree = false)
    {
        if (decimalLength > 0)
            c = double.Parse(c.ToString("F" + decimalLength));

        int conv = (int)c;

        // A whole amount with no requested decimals is printed without decimals: 12 gives "12",
        // while 12.5 uses "N" with the culture's default digits. A null cultureInfo makes
        // string.Format use the current culture.
        if (((decimalLength > 0) || (c - conv) != 0))
            return string.Format(cultureInfo, "{0:N}", c);
        else
            return string.Format(cultureInfo, "{0:N0}", conv);
    }
    /// <summary>
    /// Checks the zero format currency.
    /// </summary>
    /// <param name="formattedPrice">Formatted price.</param>
    public static string CheckZeroFormatCurrency(string formattedPrice)
    {
        string numb = Regex.Replace(formattedPrice, @"[^0-9]", "");//perchè i numeri potrebbero essere come → -1.234,56€ | 1.234,56€ | 1.234€ | -0,12€

        return formattedPrice;
    }
    #endregion

    #region MATH FUNCTIONS
    /// <summary>
    /// Returns a percentual unit relative to val2 with val1 current value
    /// </summary>
    /// <param name="val1">Val1.</param>
    /// <param name="val2">Val2.</param>
    public static float getPercUnit(float val1, float val2)
    {
        // Returns a ratio and not a percentage: 25 of 200 gives 0.125. A val2 of zero follows
        // float division and gives infinity or NaN.
        return val1 / val2;
    }
    #endregion

    public static double DateTimeToUnixTimestamp(DateTime dateTime)
    {
        // The epoch is converted to local time, so the difference is taken between two local times
        // and then rounded to whole seconds.
        return Math.Round((dateTime - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds);
    }

    public static long getTimestamp()
    {
        // Rounds the double to whole seconds, then formats and parses it back to get a long.
        return long.Parse(DateTimeToUnixTimestamp(System.DateTime.Now).ToString());
    }

    #region ENCRYPTION

    public static void ListShuffle<T>(IList<T> ts)
    {
        // Fisher–Yates shuffle in place. Random.Range with int bounds excludes count, so r lies in
        // [i, count); lists with 0 or 1 item are left unchanged.
        var count = ts.Count;
        var last = count - 1;
        for (var i = 0; i < last; ++i)
        {
            var r = UnityEngine.Random.Range(i, count);
            var tmp = ts[i];
            ts[i] = ts[r];
            ts[r] = tmp;
        }
    }

    public static string md5(string input)
    {
        // Use input string to calculate MD5 hash
        MD5 md5 = MD5.Create();
        // The bytes come from Encoding.Default, so non-ASCII input can hash differently where the
        // default encoding differs.
        byte[] inputBytes = Encoding.Default.GetBytes(input);
        byte[] hashBytes = md5.ComputeHash(inputBytes);

        // Convert the byte array to hexadecimal string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32 characters.
            sb.Append(hashBytes[i].ToString("x2"));
        }
        return sb.ToString();
    }
    public static string hash(string input)
    {
        return input.GetHashCode().ToString();
    }
    public static string hexEncrypt(int value, int constant)
    {
        // Multiplies and writes the product in uppercase hex: value 5 with constant 3 gives 15,
        // shown as "F".
        return (value * constant).ToString("X");
    }
    public static string hexDecrypt(string hexValue, int constant)
    {
        // Reverses hexEncrypt by integer division: "F" with 3 gives 15 / 3, which is "5". A
        // product that is not a multiple of constant is truncated.
        return (int.Parse(hexValue, System.Globalization.NumberStyles.HexNumber) / constant).ToString();
    }
    #endregion

    #region COROUTINE
    /// <summary>
    /// Starts the coroutine.
    /// </summary>
    /// <param name="routine">Routine.</param>
    /// <param name="launcher">Launcher.</param>
    public static void StartCoroutine(IEnumerator routine, MonoBehaviour launcher = null)
    {
        // Without a launcher the coroutine runs on the shared host, so it survives scene loads but
        // not the destruction of that object.
        if (launcher == null)
        {
            launcher = getCaller();
        }
        launcher.StartCoroutine(routine);
    }
    /// <summary>
    /// Calls the delay coroutine.
    /// </summary>
    /// <param name="action">Action.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="launcher">Launcher.</param>
    public static void CallDelayCoroutine(Action action, float delay, MonoBehaviour launcher = null)
    {
        if (launcher == null)
        {
            launcher = getCaller();
        }
        launcher.StartCoroutine(_DelayCall(action, delay));
    }
    /// <summary>
    /// Corutine _s the delay call.
    /// </summary>
    /// <returns>The delay call.</returns>
    /// <param name="act">Act.</param>
    /// <param name="delay">Delay.</param>
    private static IEnumerator _DelayCall(Action act, float delay)
    {
        // WaitForSeconds uses scaled time, so Time.timeScale stretches the delay.
        yield return new WaitForSeconds(delay);
        act();
    }
    /// <summary>
    /// Calls the wait frame coroutine.
    /// </summary>
    /// <param name="action">Action.</param>
    /// <param name="frame">Frame.</param>
    /// <param name="launcher">Launcher.</param>
    public static void CallWaitFrameCoroutine(Action action, int frame = 1, MonoBehaviour launcher = null)
    {

        if (launcher == null)
        {
            launcher = getCaller();
        }
        launcher.StartCoroutine(_WaitFrameCall(action, frame));

    }
    /// <summary>
    /// Corutine _s the wait frame call.
    /// </summary>
    /// <returns>The wait frame call.</returns>
    /// <param name="act">Act.</param>
    /// <param name="frame">Frame.</param>
    static IEnumerator _WaitFrameCall(Action act, int frame)
    {
        // With frame 0 the loop is skipped, and act runs at once inside StartCoroutine, before the
        // calling method continues.
        for (int i = 0; i < frame; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        act();
    }
    /// <summary>
    /// The CoroutinePlaceHolder stop interval dictionary.
    /// </summary>
    static Dictionary<int, bool> intervals = new Dictionary<int, bool>();
    /// <summary>
    /// Stops the interval coroutine.
    /// </summary>
    /// <param name="num">Interval Number.</param>
    public static void StopIntervalCoroutine(int num)
    {
        // Unknown or already finished ids are ignored. A stopped interval ends after its current
        // wait, without another call.
        if (intervals.ContainsKey(num))
        {
            intervals[num] = false;
        }
    }
    /// <summary>
    /// The CoroutinePlaceHolder number of intervals.
    /// </summary>
    static int intervalCoroutines = 0;
    /// <summary>
    /// Calls the interval coroutine.
    /// </summary>
    /// <returns>The interval coroutine number.</returns>
    /// <param name="action">Repeated action.</param>
    /// <param name="intervalSeconds">Seconds between actions.</param>
    /// <param name="launcher">MonoBehaviour to bind coroutine.</param>
    public static int CallIntervalCoroutine(Action<int> action, float intervalSeconds, MonoBehaviour launcher = null)
    {
        if (launcher == null)
        {
            launcher = getCaller();
        }
        // The flag is added before the coroutine starts, because _IntervalCall reads
        // intervals[num] straight away.
        intervalCoroutines++;
        intervals.Add(intervalCoroutines, true);
        launcher.StartCoroutine(_IntervalCall(intervalCoroutines, action, intervalSeconds));
        return intervalCoroutines;
    }
    /// <summary>
    /// Corutine _s the interval call.
    /// </summary>
    /// <returns>The interval call.</returns>
    /// <param name="num">Interval Number.</param>
    /// <param name="act">Repeated action.</param>
    /// <param name="intervalSeconds">Seconds between actions.</param>
    static IEnumerator _IntervalCall(int num, Action<int> act, float intervalSeconds)
    {
        // The action runs right away and then once every intervalSeconds, receiving its own id so
        // it can stop itself.
        while (intervals[num])
        {
            if (act != null)
            {
                act(num);
            }
            yield return new WaitForSeconds(intervalSeconds);
        }
        intervals.Remove(num);
    }
    /// <summary>
    /// Gets the caller.
    /// </summary>
    /// <returns></returns>
    public static EmptyBehaviour getCaller()
    {
        // Unity's null check also catches a destroyed host, so a new one is found or created.
        if (invoker == null)
        {
            GameObject coRoutineCaller = GameObject.Find("CoRoutineCaller");
            if (coRoutineCaller == null)
            {
                coRoutineCaller = new GameObject("CoRoutineCaller");
                // DontDestroyOnLoad is applied only when this method creates the object, not to an
                // existing object with that name.
                UnityEngine.Object.DontDestroyOnLoad(coRoutineCaller);
                invoker = coRoutineCaller.AddComponent<EmptyBehaviour>();
            }
            else
            {
                invoker = coRoutineCaller.GetComponent<EmptyBehaviour>();
                if (invoker == null)
                {
                    invoker = coRoutineCaller.AddComponent<EmptyBehaviour>();
                }
            }
        }
        return invoker;
    }

    #endregion

    #region BACK_BUTTONS_CALLBACK
    public static Action AddNativeBackButtonOp(Action action, bool substitution = false)
    {
        Action replaced = null;

        if (substitution)
        {
            // With substitution, the newest handler is popped and returned so the caller can
            // restore it later.
            replaced = _nativeButtonsCallbacks.Pop();
        }

        // A handler is pushed only if the top entry has a different Method. The target is ignored,
        // so the same method on another instance counts as a duplicate and is skipped.
        if (_nativeButtonsCallbacks.Count == 0 || action.Method != _nativeButtonsCallbacks.Peek().Method)
        {
            _nativeButtonsCallbacks.Push(action);
        }
        return replaced;
    }
    public static Action RemoveLastNativeBackButtonOp()
    {
        // Pop on an empty stack throws, so callers can check isBackButtonEmpty first.
        Action act = _nativeButtonsCallbacks.Pop();
        Debug.Log("Remove last op " + act.Method.Name);
        return act;
    }
    public static void RemoveAllNativeBackButtonOp()
    {
        _nativeButtonsCallbacks.Clear();
    }
    #endregion

    public static void SetLayerRecursively(GameObject go, string layer)
    {
        // The layer name is turned into its index through the project's layer settings.
        SetLayerRecursively(go, LayerMask.NameToLayer(layer));
    }

    public static void SetLayerRecursively(GameObject go, int layerNumber)
    {
        go.layer = layerNumber;
        // GetComponentsInChildren with true includes inactive children and go itself, so every
        // descendant gets the layer.
        foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
        {
            child.gameObject.layer = layerNumber;
        }
    }

    #region TEXTURE

    public enum Compression
    {
        none,
        low,
        high
    }

    public static Texture2D renderTextureTo2D(Compression compress, RenderTexture from, TextureFormat format2D = TextureFormat.RGB24, bool mipmap = true, bool linear = false)
    {
        // ReadPixels reads from the active render texture, so from is made active first; it is
        // left active afterwards.
        RenderTexture.active = from;
        Texture2D newTex = new Texture2D(from.width, from.height, format2D, mipmap, linear);
        newTex.ReadPixels(new Rect(0, 0, from.width, from.height), 0, 0);
        // Apply uploads the pixels that were read before any compression.
        newTex.Apply();
        if (compress == Compression.low)
        {
            // Compress(false) is the low-quality mode and Compress(true) the high-quality one;
            // none leaves the texture uncompressed.
            newTex.Compress(false);
        }
        else if (compress == Compression.high)
        {
            newTex.Compress(true);
        }
        return newTex;
    }

    public static byte[] GetBytes(string str)
    {
        // Copies the raw UTF-16 code units, two bytes per char, with no encoding step; "AB" gives
        // 4 bytes. GetString reverses this copy.
        byte[] bytes = new byte[str.Length * sizeof(char)];
        System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    public static string GetString(byte[] bytes)
    {
        char[] chars = new char[bytes.Length / sizeof(char)];
        System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new string(chars);
    }

    public static void UnloadUnusedAssets()
    {
        Debug.Log("UnloadUnusedAssets Start");
        AsyncOperation ao = Resources.UnloadUnusedAssets();
        // Polls the unload every 0.25 s on the shared host, logs the progress and stops its own
        // interval once the operation is done.
        CallIntervalCoroutine(delegate (int num)
        {
            if (ao.isDone)
            {
                StopIntervalCoroutine(num);
                Debug.Log("UnloadUnusedAssets Done!");
            }
            else
            {
                Debug.Log("UnloadUnusedAssets " + (ao.progress * 100) + "%");
            }
        }, 0.25f);
    }

    public static void UnloadAsset(UnityEngine.Object obj)
    {
        if (obj != null)
        {
            Debug.Log("UnloadAssets " + obj.name + " " + obj.ToString());
            Resources.UnloadAsset(obj);
        }
        else
        {
            Debug.Log("UnloadAssets: l'oggetto è null!");
        }
    }
    #endregion
    /// <summary>
    /// The pattern must match the whole string. It accepts youtu.be, embed, v and watch?v= forms
    /// and captures an id of 10 to 12 word characters or hyphens.
    /// </summary>
    const string regexPattern = @"^(?:https?:\/\/)?(?:www\.)?(?:youtu\.be\/|youtube\.com(?:\/embed\/|\/v\/|\/watch\?v=|\/watch\?v=))([\w-]{10,12})$";
    public static string GetThumbUrlFromYoutubeUrl(string url)
    {
        Regex regex = new Regex(regexPattern);
        Match match = regex.Match(url);
        if (match.Success)
        {
            // Builds the high-quality thumbnail address on the image host from the captured id;
            // any other URL returns null.
            return string.Format("http://img.youtube.com/vi/{0}/hqdefault.jpg", match.Groups[1].Value);
        }
        else
        {
            return null;
        }
    }
}
