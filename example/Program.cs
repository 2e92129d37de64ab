// The start: plays the host's part. Boots the game through the scenes in Scenes/, runs the engine's
// frame loop, sets the device's input from the lines typed on standard input (one line for each game
// second once the game shows its first screen: "left", "right", "both" for touches on that half of
// the screen, "up" or "down" for a finger that swipes that way and lifts at the second's end, key
// names such as "UpArrow" or "Escape", or the name of an active object to tap it, separated by
// spaces; an empty line or no input holds nothing), and prints one line of the game's state each
// game second.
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
                bool ready = ScreenManager.Instance != null && ScreenManager.Instance.currentScreen != null;
                lock (lines) if (ready && lines.Count > 0) held = lines.Dequeue();
                RunSecond(held);
                Console.WriteLine(StateLine(second));
            }
            Application.Quit(); // the player closes the game when its seconds have run out
            return 0;
        }

        /// <summary>
        /// Plays one game second of the player's input line: its taps at once, then its held touches
        /// and keys, or its swipe (a finger that moves a sixth of the screen's height up or down, frame
        /// by frame, slowing to a stop, and lifts on the second's last frame).
        /// </summary>
        public static void RunSecond(string line)
        {
            int swipe = ApplyInput(line);
            var from = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            var last = from;
            int frames = Mathf.Max(3, Mathf.RoundToInt(1f / EngineLoop.FrameStep));
            for (int i = 0; i < frames; i++)
            {
                if (swipe != 0)
                {
                    var at = from + new Vector2(0, swipe * Screen.height / 6f * Mathf.SmoothStep(0f, 1f, Mathf.Min(i, frames - 2) / (frames - 2f)));
                    var phase = i == 0 ? TouchPhase.Began : i == frames - 1 ? TouchPhase.Ended : TouchPhase.Moved;
                    Input.SetTouches(new Touch { fingerId = 0, position = at, deltaPosition = at - last, phase = phase });
                    last = at;
                }
                EngineLoop.Frame();
            }
        }

        /// <summary>Taps the line's named objects and sets what the player holds during the next game
        /// second; answers the swipe it asks for (1 up, -1 down, 0 none).</summary>
        public static int ApplyInput(string line)
        {
            Input.ClearAll();
            if (string.IsNullOrWhiteSpace(line)) return 0;
            var touches = new List<Touch>();
            int swipe = 0;
            foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (word == "left" || word == "both")
                    touches.Add(new Touch { fingerId = touches.Count, position = new Vector2(Screen.width * 0.25f, Screen.height * 0.5f), phase = TouchPhase.Stationary });
                if (word == "right" || word == "both")
                    touches.Add(new Touch { fingerId = touches.Count, position = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f), phase = TouchPhase.Stationary });
                if (word == "up" || word == "down") swipe = word == "up" ? 1 : -1;
                else if (Enum.TryParse<KeyCode>(word, true, out var key)) Input.SetKey(key, true);
                else if (word != "left" && word != "right" && word != "both") Tap(word);
            }
            if (touches.Count > 0) Input.SetTouches(touches.ToArray());
            return swipe;
        }

        /// <summary>A finger on the active object of that name, as the engine's event system gives it.</summary>
        static void Tap(string name)
        {
            var target = GameObject.Find(name);
            if (target) UnityEngine.EventSystems.EventSystem.Click(target);
            else Console.WriteLine($"[input] no active object named {name}: nothing tapped");
        }

        /// <summary>One line of the game's state: level, screen, modal, status, score, cash, damage, stars, enemies alive.</summary>
        public static string StateLine(int second)
        {
            var intro = UnityEngine.Object.FindObjectOfType<IntroScreen>();
            if (intro) return $"[{second,3}s] scene=Intro logo={(intro.logoGameImg.enabled ? "game" : "studio")}";
            var gm = GameManager.Instance;
            var screens = ScreenManager.Instance;
            int enemies = 0;
            foreach (var e in UnityEngine.Object.FindObjectsOfType<EnemyCar>())
                if (e.gameObject.activeInHierarchy) enemies++;
            return $"[{second,3}s] scene={SceneManager.GetActiveScene().name} level={GameManager.LoadedGameScene} screen={(screens && screens.currentScreen ? screens.currentScreen.screenType.ToString() : "-")} " +
                   $"modal={(screens && screens.currentModal ? screens.currentModal.screenType.ToString() : "-")} " +
                   $"status={GameManager.gameStatus} score={(gm ? gm.playerScore : 0)} cash={(gm ? gm.playerCash : 0)} " +
                   $"damage={(gm ? gm.carDamage : 0):0.#} stars={(gm ? gm.playerStars : 0)} enemies={enemies}";
        }
    }
}
