using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// What the job tests share: a fresh save, typed commands run as host runs them, and whether a dialog is open.
internal static class Commands
{
    // Starts the game as host does (with its --scene, on that scene) on a fresh save holding what savedData writes.
    internal static void Fresh(Action savedData = null, bool debugBuild = false, string scene = null)
    {
        string prefs = Path.Combine(Path.GetTempPath(), "game-tests.prefs.json");
        Environment.SetEnvironmentVariable("GAME_PREFS", prefs);
        File.Delete(prefs);
        Engine.Reset();
        savedData?.Invoke();
        PlayerPrefs.Save();
        Game.Boot(0, debugBuild, scene);
    }

    // Runs each command; none may answer with an error or log an exception.
    internal static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            var exceptions = Engine.LoggedExceptions;
            Assert.Null(Game.Execute(command));
            Assert.True(exceptions == Engine.LoggedExceptions, "an exception was logged by: " + command);
        }
    }

    internal static bool IsOpen<T>() where T : DialogBase
    {
        return DialogManager.Instance.GetDialog<T>().IsOpen;
    }
}
