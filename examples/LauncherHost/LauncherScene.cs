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

        /// <summary>
        /// The data folder is "root/Launcher/Launcher_Data", so the root is two levels above it.
        /// </summary>
        public static LauncherScene Build(string rootPath, string remoteServerUrl, bool launchAnywayOnError, int sceneToLoad)
        {
            Application.dataPath = Path.Combine(rootPath, "Launcher", "Launcher_Data");
            Application.isQuitting = false;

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
            data.autoStart = true;
            data.LaunchAnywayOnError = launchAnywayOnError;

            var updater = new GameObject("LauncherUpdater").AddComponent<LauncherUpdater>();
            updater.launcherData = data;
            updater.SceneToLoad = sceneToLoad;

            return new LauncherScene { Data = data, Updater = updater };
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

        private static TextMeshProUGUI Text(string name)
        {
            return new GameObject(name).AddComponent<TextMeshProUGUI>();
        }
    }
}
