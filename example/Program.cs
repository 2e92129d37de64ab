// The start: plays the host's part. Boots the game through the scenes in Scenes/, runs the engine's
// frame loop, sets the device's input from the lines typed on standard input (one line for each game
// second once the game shows its first screen: "left", "right", "both" for touches on that half of
// the screen, or key names such as "UpArrow" or "Escape", separated by spaces; an empty line or no
// input holds nothing), and prints one line of the game's state each game second.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int seconds = args.Length > 0 && int.TryParse(args[0], out var s) ? s : 30;
            var lines = new Queue<string>();
            Task.Run(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    lock (lines) lines.Enqueue(line);
            });

            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[scene] loaded {scene.buildIndex} {scene.name} ({mode})");
            GameScenes.Boot(Environment.GetEnvironmentVariable("GAME_PLAYERPREFS"));
            for (int second = 1; second <= seconds; second++)
            {
                // The device takes input once the game shows its first screen.
                string held = null;
                bool ready = ScreenManager.Instance != null && ScreenManager.Instance.currentScreen != GameScreens.Unavailable;
                lock (lines) if (ready && lines.Count > 0) held = lines.Dequeue();
                ApplyInput(held);
                float end = Time.unscaledTime + 1f;
                while (Time.unscaledTime < end - 0.0001f) EngineLoop.Frame();
                Console.WriteLine(StateLine(second));
            }
            return 0;
        }

        /// <summary>Sets what the player holds during the next game second.</summary>
        public static void ApplyInput(string line)
        {
            Input.ClearAll();
            if (string.IsNullOrWhiteSpace(line)) return;
            var touches = new List<Touch>();
            foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (word == "left" || word == "both")
                    touches.Add(new Touch { fingerId = touches.Count, position = new Vector2(Screen.width * 0.25f, Screen.height * 0.5f), phase = TouchPhase.Stationary });
                if (word == "right" || word == "both")
                    touches.Add(new Touch { fingerId = touches.Count, position = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f), phase = TouchPhase.Stationary });
                if (Enum.TryParse<KeyCode>(word, true, out var key)) Input.SetKey(key, true);
            }
            if (touches.Count > 0) Input.SetTouches(touches.ToArray());
        }

        /// <summary>One line of the game's state: screen, status, score, cash, damage, stars, enemies alive.</summary>
        public static string StateLine(int second)
        {
            var intro = UnityEngine.Object.FindObjectOfType<IntroScreen>();
            if (intro) return $"[{second,3}s] scene=Intro logo={(intro.logoGameImg.enabled ? "game" : "studio")}";
            var gm = GameManager.Instance;
            var screens = ScreenManager.Instance;
            int enemies = 0;
            foreach (var e in UnityEngine.Object.FindObjectsOfType<EnemyCar>())
                if (e.gameObject.activeInHierarchy) enemies++;
            return $"[{second,3}s] scene={SceneManager.GetActiveScene().name} screen={(screens ? screens.currentScreen.ToString() : "-")} " +
                   $"status={GameManager.gameStatus} score={(gm ? gm.playerScore : 0)} cash={(gm ? gm.playerCash : 0)} " +
                   $"damage={(gm ? gm.carDamage : 0):0.#} stars={(gm ? gm.playerStars : 0)} enemies={enemies}";
        }
    }
}
