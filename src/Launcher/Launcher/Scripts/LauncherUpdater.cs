/*
 * Runs the launcher's self-update inside a Unity scene. Initialize applies settings overrides,
 * installs a chunked downloader and a progress tracker, registers one patcher update step, and
 * checks after every performed step whether files were replaced. When updating finishes, a fresh
 * repair and update check decides between restarting the launcher executable and loading the
 * configured game scene. The final progress display, Application.Quit and scene loading are all
 * invoked through Data's dispatcher. A failure can still lead to the game when LaunchAnywayOnError
 * is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Launcher.Core;
using Launcher.Core.Client;
using Launcher.Core.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Launcher.Launcher.Scripts
{
    public sealed class LauncherUpdater : LauncherBase
    {
        /// <summary>
        /// Build index passed to SceneManager.LoadScene after a completed update, after a failure
        /// with launch-anyway set, or from ProceedToGame.
        /// </summary>
        public int SceneToLoad;
        private PatcherUpdater _launcherUpdateStep;

        protected override string UpdateProcessName => "Launcher updating";

        protected override void Initialize(UpdatingContext context)
        {
            // Only DebugMode and PatcherUpdaterSafeMode are copied from the override, and every
            // other setting keeps its original value.
            context.OverrideSettings<SettingsOverride>((originalSettings, settingsOverride) =>
            {
                originalSettings.DebugMode = settingsOverride.DebugMode;
                originalSettings.PatcherUpdaterSafeMode = settingsOverride.PatcherUpdaterSafeMode;
            });

            context.Downloader = new ChunkedDownloader(context);
            context.Downloader.DownloadComplete += Data.DownloadComplete;

            ProgressTracker = new ProgressTracker();

            _launcherUpdateStep = new PatcherUpdater(context);
            context.RegisterUpdateStep(_launcherUpdateStep);

            // Runs after each performed step, so replaced files trigger a restart before any later
            // step runs.
            context.Runner.PerformedStep += (sender, updater) =>
            {
                if (context.IsDirty(out List<string> files, out List<object> relatedInfos))
                {
                    string what = "";
                    foreach (string f in files)
                    {
                        what = what + f + ", ";
                    }

                    // Drops the trailing separator, so files "a" and "b" build "a, b, " and end up
                    // as "a, b".
                    what = what.Substring(0, what.Length - 2);
                    context.Logger.Warning("Context is set to dirty: updater restart required. The files " + what + " have been replaced.");

                    // Only the first related info is inspected. When it is a safe-mode definition,
                    // that definition's executable is started instead of the default launcher.
                    if (relatedInfos.Count > 0 && relatedInfos[0] is UpdaterSafeModeDefinition definition)
                    {
                        UpdateRestartNeeded(definition.ExecutableToRun, "");

                        return;
                    }

                    UpdateRestartNeeded("", "");
                }
            };
        }

        protected override void OverrideSettings(LauncherSettings settings)
        {
            // Goes two directory levels above Application.dataPath, so a dataPath of
            // /x/Launcher/Launcher_Data gives a root of /x.
            string rootPath = Directory.GetParent(Directory.GetParent(Application.dataPath).FullName).FullName;
            settings.RootPath = FilesManager.SanitizePath(rootPath);
        }

        protected override void UpdateCompleted()
        {
            Data.dispatcher.Invoke(SetProgressCompleted);

            Repairer repairer = new Repairer(Context);
            Updater updater = new Updater(Context);

            // Fresh Repairer and Updater instances re-check the install, and any pending repair or
            // update forces a restart instead of entering the game.
            if (repairer.IsRepairNeeded() || updater.IsUpdateAvailable())
            {
                UpdateRestartNeeded("", "");

                return;
            }

            Data.ShowLogMessage(Context.Localization.UpdateProcessCompleted);
            Context.Logger.Info($"===> [{UpdateProcessName}] process COMPLETED! <===");

            StartGameScene();
        }

        protected override void UpdateRestartNeeded(string executableName = "", string details = "")
        {
            Data.ShowLogMessage(Context.Localization.UpdateRestartNeeded);
            Context.Logger.Info($"===> [{UpdateProcessName}] process INCOMPLETE: restart is needed! <===");

            string executablePath;
            // A null, empty or whitespace name falls back to Data.executableName, and both are
            // resolved against RootPath.
            if (!string.IsNullOrWhiteSpace(executableName))
            {
                executablePath = PathsManager.Combine(Context.Settings.RootPath, executableName);
            }
            else
            {
                executablePath = PathsManager.Combine(Context.Settings.RootPath, Data.executableName);
            }

            // Execute rights go to the executable being started, the safe-mode one when given.
            EnsureExecutePrivileges(executablePath);

            try
            {
                // Quit is requested only after HardRestart returns without throwing. An exception
                // is logged and passed to UpdateFailed instead, which may still start the game.
                LauncherRestart.HardRestart(executablePath, "");
                Data.dispatcher.Invoke(Application.Quit);
            }
            catch (Exception ex)
            {
                Context.Logger.Error(null, "Unable to start the Launcher at " + executablePath + ".");
                UpdateFailed(ex);
            }
        }

        protected override void UpdateFailed(Exception e)
        {
            Data.ShowLogMessage(Context.Localization.UpdateProcessFailed);
            Context.Logger.Error(e, $"===> [{UpdateProcessName}] process FAILED! <=== - {e.Message} - {e.StackTrace}");

            if (Data.LaunchAnywayOnError)
            {
                StartGameScene();
            }
        }

        protected override void UpdateDownloadSpeed()
        {
            Context.Downloader.Metrics.Refresh();

            // A zero speed clears the label rather than showing a zero rate.
            if (Context.Downloader.Metrics.DownloadSpeed > 0L)
            {
                Data.downloadSpeedText.text = Context.Downloader.Metrics.FormattedDownloadSpeed;

                return;
            }

            Data.downloadSpeedText.text = string.Empty;
        }

        protected override void EnableDownloadSpeedDisplay()
        {
            // The timer repeatedly calls UpdateDownloadSpeed to refresh the speed label.
            Data.StartDownloadSpeedTimer(UpdateDownloadSpeed);
        }

        protected override void ProceedToGame()
        {
            StartGameScene();
        }

        private void OnDisable()
        {
            // Cancels the downloader when this component is disabled.
            Context.Downloader.Cancel();
        }

        private void SetProgressCompleted()
        {
            Data.progressBar.progress = 1f;
            Data.progressText.text = "100%";
        }

        private void StartGameScene()
        {
            // Scene loading goes through the dispatcher, like the other scene and application
            // calls in this class.
            Data.dispatcher.Invoke(LoadGameScene);
        }

        private void LoadGameScene()
        {
            SceneManager.LoadScene(SceneToLoad);
        }
    }
}
