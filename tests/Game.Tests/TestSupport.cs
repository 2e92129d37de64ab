using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Example;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Boots the game through the example's scenes with PlayerPrefs in a temp file.</summary>
    public static class Boot
    {
        public static string NewPrefsPath()
        {
            return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".json");
        }

        public static void Start(string prefsPath = null)
        {
            RestoreGameStatics();
            GameScenes.Boot(prefsPath ?? NewPrefsPath());
            UnityEngine.Random.InitState(7);
        }

        static Dictionary<FieldInfo, object> firstValues;

        /// <summary>
        /// Every boot in this process starts as a new process would: the game's static values are
        /// put back to their first values, its static lists and maps to their first contents.
        /// </summary>
        static void RestoreGameStatics()
        {
            var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var game = typeof(GameManager).Assembly;
            var types = new HashSet<Type>();
            foreach (var type in game.GetTypes())
            {
                if (!type.ContainsGenericParameters) types.Add(type);
                // Closed generic bases (Singleton<GameManager>, CustomRoutine<OilCycle>) hold statics too.
                for (var b = type.BaseType; b != null; b = b.BaseType)
                    if (b.IsConstructedGenericType && !b.ContainsGenericParameters && b.Assembly == game) types.Add(b);
            }
            var fields = new List<FieldInfo>();
            foreach (var type in types)
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var f in type.GetFields(flags))
                    if (!f.IsLiteral) fields.Add(f);
            }
            bool first = firstValues == null;
            if (first) firstValues = new Dictionary<FieldInfo, object>();
            foreach (var f in fields)
            {
                var value = f.GetValue(null);
                if (first)
                {
                    firstValues[f] = value is IList l ? new ArrayList(l) : value is IDictionary d ? new Hashtable(d) : value;
                    continue;
                }
                firstValues.TryGetValue(f, out var v);
                if (value is IList list && !list.IsFixedSize && v is ArrayList items)
                {
                    list.Clear();
                    foreach (var item in items) list.Add(item);
                }
                else if (value is IDictionary map && v is Hashtable entries)
                {
                    map.Clear();
                    foreach (DictionaryEntry e in entries) map.Add(e.Key, e.Value);
                }
                else if (!f.IsInitOnly && (f.FieldType.IsValueType || f.FieldType == typeof(string) || v == null))
                    f.SetValue(null, v);
            }
        }

        public static void Run(float seconds) { EngineLoop.Run(seconds); }

        /// <summary>Boots to the pre-start menu and presses the start button.</summary>
        public static void StartRun(string prefsPath = null)
        {
            ToPreStart(prefsPath);
            UnityEngine.EventSystems.EventSystem.Click(GameObject.Find("StartButton"));
            EngineLoop.Run(0.2f);
        }

        /// <summary>Puts the player's car (stopped) onto the point and lets the physics steps see it.</summary>
        public static void DriveTo(Vector3 at, float seconds = 0.1f)
        {
            CarScript.Instance.transform.position = at;
            CarScript.Instance.Rigidbody.velocity = Vector3.zero;
            EngineLoop.Run(seconds);
        }

        /// <summary>Boots and runs until the in-game screen shows its pre-start menu.</summary>
        public static void ToPreStart(string prefsPath = null)
        {
            Start(prefsPath);
            Xunit.Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance != null && ScreenManager.Instance.currentScreen != null
                && ScreenManager.Instance.currentScreen.screenType == GameScreens.InGame
                && GameManager.gameStatus == GameManager.GameStatus.Start, 15f));
            EngineLoop.Run(0.5f);
        }
    }
}
