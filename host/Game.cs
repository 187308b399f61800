// The Unity player's part: boots the game on the engine stand-in and passes typed commands on.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Game
    {
        // The episode's map scene (EpisodeParams of episode 1).
        public const string MapSceneName = "Work_ep1";

        // Frames run after each command, so that what it starts (dialog animations, scene loads) settles.
        public const int FramesAfterCommand = 30;

        // Boots as the player does and opens the first scene (another one as a developer opens it in the editor and presses play).
        public static void Boot(int seed = 0, bool debugBuild = false, string scene = null)
        {
            // Engine.Reset comes first so every boot starts on a fresh engine. The flags, the seed
            // and every scene registration are then set before Boot.Run and the first LoadScene.
            Engine.Reset();
            Engine.IsDebugBuild = debugBuild;
            // Passing any scene name marks the run as an editor run. A null scene keeps the player
            // path and loads EpisodeSelection.
            Engine.IsEditor = scene != null;
            // Seeding Unity's random generator means the same seed repeats the same sequence of
            // random draws.
            UnityEngine.Random.InitState(seed);
            Engine.RegisterScene("EpisodeSelection", Scenes.EpisodeSelection);
            Engine.RegisterScene("TextQuest", TextQuestScene.Build);
            Engine.RegisterScene("MainMenu", MainMenuScene.Build);
            Engine.RegisterScene("TestDrawing", MainMenuScene.TestScene);
            Engine.RegisterScene("Demo", MainMenuScene.TestScene);
            Engine.RegisterScene("DemoScene1", MainMenuScene.TestScene);
            Engine.RegisterScene(MapSceneName, MapScene.Build);
            M3Scene.Register();
            Engine.RegisterScene("Combat", CombatScene.Build);
            Host.Boot.Run();
            SceneManager.LoadScene(scene ?? "EpisodeSelection");
            Frames(FramesAfterCommand);
        }

        static void Frames(int n)
        {
            // The loop stops early once the engine reports a quit, so a quit raised mid-run ends
            // the stepping. An n of zero or less runs no frame.
            for (int i = 0; i < n && !Engine.QuitRequested; i++)
            {
                Engine.Step();
            }
        }

        // The active object at a hierarchy path; "Name#2" picks the second active child of that name.
        public static GameObject Find(string path)
        {
            // Paths without any '#' go straight to Engine.Find, and the segment walk below runs
            // only when some segment has one.
            if (!path.Contains("#"))
            {
                return Engine.Find(path);
            }
            Transform t = null;
            // For example, "Canvas/Button#2" first picks the first active root named Canvas. It
            // then skips one active child named Button and returns the next.
            foreach (var part in path.Split('/'))
            {
                var hash = part.LastIndexOf('#');
                var name = hash < 0 ? part : part.Substring(0, hash);
                // A segment without '#' counts as #1. "#0" also gives the first match, because
                // Skip with a count below one skips nothing.
                var nth = hash < 0 ? 1 : int.Parse(part.Substring(hash + 1), CultureInfo.InvariantCulture);
                // The first segment searches root transforms only; each later segment searches
                // only the direct children of the previous match.
                var candidates = t == null
                    ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(x => x.parent == null)
                    : Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i));
                t = candidates.Where(x => x.name == name && x.gameObject.activeInHierarchy).Skip(nth - 1).FirstOrDefault();
                // If any one segment has no match, the whole path fails, and Execute reports that
                // as "no active object".
                if (t == null)
                {
                    return null;
                }
            }
            return t.gameObject;
        }

        /// <summary>
        /// The world x and y of the object's transform serve as the pointer position; z is dropped.
        /// </summary>
        static Vector2 Screen(GameObject go)
        {
            var p = go.transform.position;
            return new Vector2(p.x, p.y);
        }

        // Runs one typed command; returns what it prints (the screen dump for show, or an error).
        public static string Execute(string line)
        {
            // Runs of spaces collapse into one separator. Blank lines and lines starting with '#'
            // return null and run no frames.
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return null;
            }
            var cmd = words[0].ToLowerInvariant();
            GameObject a = null, b = null;
            float pressure = 0;
            // hold's last word may be the touch's pressure.
            bool pressed = cmd == "hold" && words.Length > 2 && float.TryParse(words[words.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out pressure);
            if (pressed)
            {
                words = words.Take(words.Length - 1).ToArray();
            }
            if (cmd == "click" || cmd == "hold" || cmd == "tap" || cmd == "drag")
            {
                if (words.Length < (cmd == "drag" ? 3 : 2))
                {
                    return "usage: " + cmd + (cmd == "drag" ? " PATH PATH" : cmd == "hold" ? " PATH [PRESSURE]" : " PATH");
                }
                // A path may hold spaces, but for drag's two paths.
                a = Find(cmd == "drag" ? words[1] : string.Join(" ", words.Skip(1)));
                b = cmd == "drag" ? Find(words[2]) : a;
                if (a == null || b == null)
                {
                    // Only a drag can find a but not b, so words[2] exists whenever it is read
                    // here.
                    return "no active object at " + (a == null ? words[1] : words[2]);
                }
            }
            switch (cmd)
            {
                case "click":
                    UIInput.Click(a);
                    break;
                case "hold":
                    // The touch pressure is set just around Hold and cleared right after, so later
                    // commands see no touch.
                    Engine.Touch(pressed ? pressure : (float?)null);
                    UIInput.Hold(a);
                    Engine.Touch(null);
                    break;
                case "tap":
                case "drag":
                    Engine.PointerDown(Screen(a));
                    // A tap holds the pointer for one frame and releases it on the same object,
                    // since b equals a. A drag holds for three frames on the source, then three on
                    // the target.
                    Frames(cmd == "drag" ? 3 : 1);
                    if (cmd == "drag")
                    {
                        // The held pointer moves onto the target before it is released.
                        Engine.PointerDown(Screen(b));
                        Frames(3);
                    }
                    Engine.PointerUp(Screen(b));
                    break;
                case "key":
                    KeyCode key;
                    if (words.Length < 2 || !Enum.TryParse(words[1], true, out key))
                    {
                        return "usage: key KEYCODE (e.g. key Escape)";
                    }
                    Engine.KeyDown(key);
                    // The single Step lets the key read as down for one frame before it is
                    // released.
                    Engine.Step();
                    Engine.KeyUp(key);
                    break;
                case "wait":
                    float seconds;
                    if (words.Length < 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        return "usage: wait SECONDS";
                    }
                    Engine.Run(seconds);
                    // A wait skips the settling frames, because Engine.Run already advances the
                    // engine. Show, quit and every error return also skip them.
                    return null;
                case "show":
                    return Engine.Dump();
                case "pause":
                case "resume":
                    // Pause and resume send the same message, with true for pause and false for
                    // resume.
                    Engine.SendToAll("OnApplicationPause", cmd == "pause");
                    break;
                case "quit":
                    Engine.Quit();
                    return null;
                default:
                    return "unknown command: " + cmd + " (click, hold, tap, drag, key, wait, show, pause, resume, quit)";
            }
            // Each command that breaks out of the switch runs FramesAfterCommand frames before
            // returning.
            Frames(FramesAfterCommand);
            return null;
        }
    }
}
