using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LauncherHost
{
    /// <summary>
    /// Starts the launcher scene: LauncherHost ROOT REMOTE_URL [--launch-anyway] [--timeout SECONDS].
    /// ROOT is the launcher's root folder, REMOTE_URL the update server (127.0.0.1). With
    /// --background in place of ROOT it starts the game scene instead (see RunGame).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: LauncherHost ROOT REMOTE_URL [--launch-anyway] [--timeout SECONDS]");
                Console.Error.WriteLine("       LauncherHost --background REMOTE_URL [--check-every SECONDS] [--confirm | --cancel] [--debug-report] [--timeout SECONDS]");
                return 2;
            }
            // Error reports go to the update server's host unless another address is given.
            if (Environment.GetEnvironmentVariable("LAUNCHER_ERROR_WEBHOOK_URL") == null)
            {
                Environment.SetEnvironmentVariable("LAUNCHER_ERROR_WEBHOOK_URL", args[1].TrimEnd('/') + "/error-report");
            }
            int timeoutIndex = Array.IndexOf(args, "--timeout");
            double timeout = timeoutIndex > 0 ? double.Parse(args[timeoutIndex + 1]) : 60;

            if (args[0] == "--background")
            {
                return RunGame(args, timeout);
            }

            var scene = LauncherScene.Build(args[0], args[1], args.Contains("--launch-anyway"), 1);
            bool ended = scene.Run(TimeSpan.FromSeconds(timeout));
            Console.WriteLine(!ended ? "The launcher scene stays." : Application.isQuitting ? "The launcher quit." : "Scene loaded: " + SceneManager.loadedSceneIndex);
            return 0;
        }

        /// <summary>
        /// The game scene with the background updater: LauncherHost --background REMOTE_URL
        /// [--check-every SECONDS] [--confirm | --cancel] [--debug-report] [--timeout SECONDS].
        /// </summary>
        private static int RunGame(string[] args, double timeout)
        {
            int checkIndex = Array.IndexOf(args, "--check-every");
            float checkTimeout = checkIndex > 0 ? float.Parse(args[checkIndex + 1]) : 60;
            bool? confirm = args.Contains("--confirm") ? true : args.Contains("--cancel") ? false : null;

            var scene = LauncherScene.BuildGame(args[1], checkTimeout);
            bool quit = scene.RunGame(TimeSpan.FromSeconds(timeout), confirm, args.Contains("--debug-report"));
            Console.WriteLine(quit ? "Application quit." : "The game scene stays.");
            return 0;
        }
    }
}
