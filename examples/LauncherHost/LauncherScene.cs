using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Launcher.Launcher.Runtime.Utils;
using Launcher.Launcher.Scripts;
using Launcher.Launcher.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LauncherHost
{
    /// <summary>
    /// The engine's part of the launcher scene: its objects built in code, the fields the scene
    /// wires, and the frames run until the scene changes or the application quits.
    /// </summary>
    public sealed class LauncherScene
    {
        public LauncherData Data { get; private set; }

        public LauncherUpdater Updater { get; private set; }

        public BackgroundLauncherUpdater BackgroundUpdater { get; private set; }

        /// <summary>
        /// The data folder is "root/Launcher/Launcher_Data", so the root is two levels above it.
        /// </summary>
        public static LauncherScene Build(string rootPath, string remoteServerUrl, bool launchAnywayOnError, int sceneToLoad)
        {
            Application.dataPath = Path.Combine(rootPath, "Launcher", "Launcher_Data");
            Application.isQuitting = false;

            var data = BuildScreen(remoteServerUrl);
            data.autoStart = true;
            data.LaunchAnywayOnError = launchAnywayOnError;

            var updater = new GameObject("LauncherUpdater").AddComponent<LauncherUpdater>();
            updater.launcherData = data;
            updater.SceneToLoad = sceneToLoad;

            return new LauncherScene { Data = data, Updater = updater };
        }

        /// <summary>
        /// The game scene: the screen's LauncherData, the updater panel and the background updater,
        /// which checks every checkTimeout seconds. Its root is a folder in the user's documents
        /// folder (on Linux, $HOME/Documents when it exists, else $HOME).
        /// </summary>
        public static LauncherScene BuildGame(string remoteServerUrl, float checkTimeout)
        {
            Application.isQuitting = false;

            var data = BuildScreen(remoteServerUrl);

            var updater = new GameObject("BackgroundLauncherUpdater").AddComponent<BackgroundLauncherUpdater>();
            updater.launcherData = data;
            updater.LauncherUpdaterPanel = new GameObject("LauncherUpdaterPanel");
            updater.LauncherUpdateCheckTimeout = checkTimeout;

            return new LauncherScene { Data = data, BackgroundUpdater = updater };
        }

        /// <summary>
        /// Runs the game scene's frames until the application quits (true) or the timeout (false).
        /// Each dialog shown is answered once as the user would: confirm presses its second button
        /// (its only one when it has one), cancel its first; null leaves it open. debugReport
        /// presses the debug report button after the first frame.
        /// </summary>
        public bool RunGame(TimeSpan timeout, bool? confirm, bool debugReport)
        {
            Action answered = null;
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < timeout)
            {
                PlayerLoop.RunFrame(1f / 60f);
                if (debugReport)
                {
                    debugReport = false;
                    BackgroundUpdater.GenerateDebugReport();
                }
                Dialog dialog = Data.dialog;
                Action button = confirm == true ? dialog.OnSecond ?? dialog.OnFirst : dialog.OnFirst;
                if (confirm != null && dialog.gameObject.activeSelf && !ReferenceEquals(button, answered))
                {
                    answered = button;
                    Console.WriteLine(confirm == true ? "> confirm" : "> cancel");
                    button();
                }
                if (Application.isQuitting)
                {
                    PlayerLoop.Clear();
                    return true;
                }
                Thread.Sleep(16);
            }
            PlayerLoop.Clear();
            return false;
        }

        /// <summary>
        /// Runs frames until another scene is loaded or the application quits (true), or until the
        /// timeout (false).
        /// </summary>
        public bool Run(TimeSpan timeout)
        {
            int startScene = SceneManager.loadedSceneIndex;
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < timeout)
            {
                PlayerLoop.RunFrame(1f / 60f);
                if (SceneManager.loadedSceneIndex != startScene || Application.isQuitting)
                {
                    PlayerLoop.Clear();
                    return true;
                }
                Thread.Sleep(16);
            }
            PlayerLoop.Clear();
            return false;
        }

        /// <summary>
        /// The launcher screen both scenes share: its LauncherData with the objects it shows.
        /// </summary>
        public static LauncherData BuildScreen(string remoteServerUrl)
        {
            var screen = new GameObject("LauncherScreen");
            var data = screen.AddComponent<LauncherData>();
            data.dispatcher = new GameObject("Dispatcher").AddComponent<Dispatcher>();
            data.progressBar = new GameObject("ProgressBar").AddComponent<ProgressBar>();
            data.dialog = new GameObject("Dialog").AddComponent<Dialog>();
            data.dialog.gameObject.SetActive(false);
            data.progressText = Text("Progress");
            data.downloadSpeedText = Text("DownloadSpeed");
            data.timeLeftText = Text("Time");
            data.downloadedSizeText = Text("DownloadedSize");
            data.patchNotesText = Text("PatchNotes");
            data.versionText = Text("Version");
            data.remoteServerUrl = remoteServerUrl;
            data.launcherName = "Launcher";
            data.updaterName = "Updater";
            return data;
        }

        private static TextMeshProUGUI Text(string name)
        {
            return new GameObject(name).AddComponent<TextMeshProUGUI>();
        }
    }
}
