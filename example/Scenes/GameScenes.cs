// The host's scenes: each build index the game loads (see GameManager.GameScene) is code that
// creates the GameObjects, components and serialized values the game's code reads.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class GameScenes
    {
        public const int Intro = 0, Main = 1, Desert = 2, Winter = 3, Arena = 4, Diekar = 5, Clean = 6;

        /// <summary>Registers every scene under its build index.</summary>
        public static void RegisterAll()
        {
            SceneManager.Register(Intro, "Intro", IntroScene.Build);
            SceneManager.Register(Main, "Main", MainScene.Build);
            SceneManager.Register(Desert, "Desert", LevelScenes.BuildDesert);
            SceneManager.Register(Winter, "Winter", LevelScenes.BuildWinter);
            SceneManager.Register(Arena, "Arena", LevelScenes.BuildArena);
            SceneManager.Register(Diekar, "Diekar", LevelScenes.BuildDiekar);
            SceneManager.Register(Clean, "Clean", LevelScenes.BuildClean);
        }

        /// <summary>
        /// Starts the game as the device would: a fresh engine, PlayerPrefs kept at prefsPath
        /// (when given), and scene 0 loaded.
        /// </summary>
        public static void Boot(string prefsPath = null)
        {
            EngineLoop.Reset();
            if (prefsPath != null) PlayerPrefs.FilePath = prefsPath;
            RegisterAll();
            SceneManager.LoadScene(Intro);
        }

        /// <summary>Runs frames until the condition holds or the game seconds run out.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                EngineLoop.Frame();
            }
            return true;
        }
    }
}
