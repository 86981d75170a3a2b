using System;
using System.Collections.Generic;
using System.IO;
using Launcher.Core;
using Launcher.Core.Client;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Launcher.Launcher.Scripts
{
    public sealed class LauncherUpdater : LauncherBase
    {
        public int SceneToLoad;
        private LauncherUpdateStep _launcherUpdateStep;

        protected override string ModuleWithErrorName => "Launcher updating";

        protected override void Initialize(UpdatingContext context)
        {
            // Only these two flags are taken from the override. All other settings keep their
            // original values.
            context.OverrideSettings<SettingsOverride>((originalSettings, settingsOverride) =>
            {
                originalSettings.DebugMode = settingsOverride.DebugMode;
                originalSettings.PatcherUpdaterSafeMode = settingsOverride.PatcherUpdaterSafeMode;
            });

            context.Downloader = new FileDownloader(context);
            context.Downloader.DownloadComplete += Data.DownloadComplete;

            ProgressTracker = new ProgressTracker();

            _launcherUpdateStep = new LauncherUpdateStep(context);
            context.RegisterUpdateStep(_launcherUpdateStep);

            context.ChangeTracker.ContextDirty += (sender, updater) =>
            {
                if (context.TryGetDirtyFiles(out List<string> files, out List<object> relatedInfos))
                {
                    string what = "";
                    foreach (string f in files)
                    {
                        what = what + f + ", ";
                    }

                    // Drops the trailing ", " left by the loop, so "a.dll, b.dll, " becomes
                    // "a.dll, b.dll". This needs at least one file, because an empty list gives a
                    // length of 0.
                    what = what.Substring(0, what.Length - 2);
                    context.Logger.LogWarning("Context is set to dirty: updater restart required. The files " + what + " have been replaced.");

                    // Only the first related info is checked. A safe-mode definition restarts into
                    // its own executable instead of the launcher.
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
            string rootPath = string.Empty;
            // Goes two levels above the data folder, so "<root>/Game/Game_Data" gives "<root>".
            rootPath = Directory.GetParent(Directory.GetParent(Application.dataPath).FullName).FullName;
            settings.RootPath = PathHelper.SanitizePath(rootPath);
        }

        protected override void UpdateCompleted()
        {
            Data.Dispatcher.Invoke(SetProgressCompleted);

            Repairer repairer = new Repairer(Context);
            Updater updater = new Updater(Context);

            // A pending repair or update always wins over entering the game. The launcher is
            // restarted to apply it.
            if (repairer.IsRepairNeeded() || updater.IsUpdateAvailable())
            {
                UpdateRestartNeeded("", "");

                return;
            }

            Data.Log(Context.Localization.UpdateProcessCompleted);
            Context.Logger.LogInfo($"===> [{ModuleWithErrorName}] process COMPLETED! <===");

            StartGameScene();
        }

        protected override void UpdateRestartNeeded(string executableName = "", string details = "")
        {
            Data.Log(Context.Localization.UpdateRestartNeeded);
            Context.Logger.LogInfo($"===> [{ModuleWithErrorName}] process INCOMPLETE: restart is needed! <===");

            // This is always the launcher executable, even when a safe-mode executable is the one
            // being started.
            EnsureExecutePrivileges(PathUtility.Combine(Context.Settings.RootPath, Data.LauncherExecutableName));

            string executablePath;
            if (!string.IsNullOrWhiteSpace(executableName))
            {
                executablePath = PathUtility.Combine(Context.Settings.RootPath, executableName);
            }
            else
            {
                executablePath = PathUtility.Combine(Context.Settings.RootPath, Data.LauncherExecutableName);
            }

            try
            {
                ApplicationStarter.StartApplication(executablePath, "");
                // Quits only after the new process started. If the start throws, control goes to
                // UpdateFailed, which may still load the game.
                Data.Dispatcher.Invoke(Application.Quit);
            }
            catch (Exception ex)
            {
                Context.Logger.LogError(null, "Unable to start the Launcher at " + executablePath + ".");
                UpdateFailed(ex);
            }
        }

        protected override void UpdateFailed(Exception e)
        {
            Data.Log(Context.Localization.UpdateProcessFailed);
            Context.Logger.LogError(e, $"===> [{ModuleWithErrorName}] process FAILED! <=== - {e.Message} - {e.StackTrace}");

            if (Data.LaunchAnywayOnError)
            {
                StartGameScene();
            }
        }

        protected override void UpdateDownloadSpeed()
        {
            Context.Downloader.Metrics.Refresh();

            // A zero speed clears the label instead of showing a zero rate.
            if (Context.Downloader.Metrics.DownloadSpeed > 0L)
            {
                Data.DownloadSpeed.text = Context.Downloader.Metrics.FormattedDownloadSpeed;

                return;
            }

            Data.DownloadSpeed.text = string.Empty;
        }

        protected override void EnableDownloadSpeedDisplay()
        {
            Data.ScheduleRepeating(UpdateDownloadSpeed);
        }

        protected override void ProceedToGame()
        {
            StartGameScene();
        }

        private void OnDisable()
        {
            // Stops any running download when this component is disabled.
            Context.Downloader.Cancel();
        }

        private void SetProgressCompleted()
        {
            Data.ProgressBar.Progress = 1f;
            Data.ProgressPercentage.text = "100%";
        }

        private void StartGameScene()
        {
            Data.Dispatcher.Invoke(LoadGameScene);
        }

        private void LoadGameScene()
        {
            SceneManager.LoadScene(SceneToLoad);
        }
    }
}
