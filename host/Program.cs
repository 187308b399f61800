// The start: does the Unity player's part (see README).
using System;
using System.Globalization;

namespace Host
{
    /// <summary>
    /// Starts the game with the options from the command line, then runs commands read line by line
    /// from standard input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Returns 2 with a usage line for any unknown argument, or when --seed or --scene has no
        /// value after it. With no arguments the seed is 0, debug is off and the scene is null.
        /// </summary>
        public static int Main(string[] args)
        {
            int seed = 0;
            bool debugBuild = false;
            string scene = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--seed" && i + 1 < args.Length)
                {
                    // The seed is parsed with the invariant culture; text that is not a number
                    // makes int.Parse throw.
                    seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else if (args[i] == "--debug-build")
                {
                    debugBuild = true;
                }
                else if (args[i] == "--scene" && i + 1 < args.Length)
                {
                    // The index moves past the value, so it is not read again as an option.
                    scene = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--seed N] [--debug-build] [--scene NAME] < commands");
                    return 2;
                }
            }
            // Boot runs before anything is printed, so the "ready" line names the scene that Boot
            // loaded.
            Game.Boot(seed, debugBuild, scene);
            Console.WriteLine("> ready: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            string line;
            // Runs until input ends. Each line is executed, and its output printed if it is not
            // null.
            while ((line = Console.ReadLine()) != null)
            {
                var output = Game.Execute(line);
                if (output != null)
                {
                    Console.WriteLine(output);
                }
                // "quit", with surrounding spaces trimmed, is still passed to Execute before the
                // loop stops; a quit that the engine requests stops it as well.
                if (line.Trim() == "quit" || UnityEngine.Engine.QuitRequested)
                {
                    break;
                }
            }
            return 0;
        }
    }
}
