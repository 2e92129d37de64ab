using System;
using System.IO;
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
            GameScenes.Boot(prefsPath ?? NewPrefsPath());
        }

        public static void Run(float seconds) { EngineLoop.Run(seconds); }

        /// <summary>Boots and runs until the in-game screen shows its pre-start menu.</summary>
        public static void ToPreStart(string prefsPath = null)
        {
            Start(prefsPath);
            Xunit.Assert.True(GameScenes.RunUntil(() => ScreenManager.Instance != null
                && ScreenManager.Instance.currentScreen == GameScreens.InGame
                && GameManager.gameStatus == GameManager.GameStatus.Start, 15f));
            EngineLoop.Run(0.5f);
        }
    }
}
