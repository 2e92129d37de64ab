// Stand-in for UnityEngine's PlayerPrefs (engine core, see README): a JSON file at PlayerPrefs.FilePath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    public class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static string s_Path = Environment.GetEnvironmentVariable("GAME_PLAYERPREFS") is string e && e.Length > 0 ? e : Path.GetFullPath("playerprefs.json");
        static Store s_Store;
        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { WriteIndented = true, NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };

        /// <summary>Host setting: the file the prefs live in.</summary>
        public static string FilePath { get => s_Path; set { s_Path = value; s_Store = null; } }
        internal static void ClearCache() => s_Store = null;

        static Store Data
        {
            get
            {
                if (s_Store != null) return s_Store;
                try { s_Store = File.Exists(s_Path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(s_Path), s_Json) : null; }
                catch (Exception ex) { Debug.LogWarning("PlayerPrefs: cannot read " + s_Path + ": " + ex.Message); }
                return s_Store ??= new Store();
            }
        }
        static void Remove(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }

        /// <summary>
        /// Each Set and DeleteKey call writes the whole file at once here, while Unity keeps
        /// changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; Save(); }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { s_Store = new Store(); Save(); }
        public static void Save()
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(s_Path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(s_Path, JsonSerializer.Serialize(Data, s_Json));
        }
    }
}
