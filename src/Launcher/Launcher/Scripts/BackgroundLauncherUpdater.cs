/*
 * Runs a periodic background self-update of the launcher inside a Unity scene. Initialize
 * registers a PatcherUpdater step and a handler that forces a restart when replaced files mark the
 * context dirty. Update then adds up frame time and, every LauncherUpdateCheckTimeout seconds,
 * starts a check on a worker thread. The check verifies folder write access, the network and the
 * remote service, and starts the update process only when the patcher reports an update. The
 * result handlers report to the UI through Data.dispatcher and share the _startCheckingForUpdates
 * flag, which is cleared while a check or update runs and set again when it ends without a pending
 * restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Launcher.Core;
using Launcher.Core.Client;
using Launcher.Core.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Launcher.Launcher.Scripts
{
    /// <summary>
    /// Main Launcher class: it starts the executable and shows to the user some info about the patcher status.
    /// </summary>
    public partial class BackgroundLauncherUpdater : LauncherBase
    {        
        /// <summary>
        /// Shown only while debug mode is on and the progress bar is active; UpdatePanelVisibility
        /// sets this every frame.
        /// </summary>
        public GameObject LauncherUpdaterPanel;
        /// <summary>
        /// Raised only from UpdateRestartNeeded, inside the dispatched action right after the
        /// restart dialog is shown, not from UpdateCompleted.
        /// </summary>
        public UnityEvent OnUpdateCompleted;
        
        private PatcherUpdater _patcherUpdater;

        /// <summary>
        /// Seconds of frame time since the last check; it is compared against
        /// LauncherUpdateCheckTimeout.
        /// </summary>
        private float _timer;
        /// <summary>
        /// Gate that keeps periodic checks from overlapping; it stays false after a restart becomes
        /// pending, so checking stops for good.
        /// </summary>
        private bool _startCheckingForUpdates;

        /// <summary>
        /// How often must be checked for new Launcher update.
        /// In seconds.
        /// </summary>
        public float LauncherUpdateCheckTimeout = 60;

        protected override string UpdateProcessName => "Background Launcher Updating";

        protected override void Initialize(UpdatingContext context)
        {
            // Copies only the debug and safe-mode flags from the override onto the loaded
            // settings; every other setting keeps its loaded value.
            context.OverrideSettings<SettingsOverride>((originalSettings, settingsOverride) =>
            {
                originalSettings.DebugMode = settingsOverride.DebugMode;
                originalSettings.PatcherUpdaterSafeMode = settingsOverride.PatcherUpdaterSafeMode;
            });

            Context.Downloader.DownloadComplete += Data.DownloadComplete;

            NetworkChecker = new NetworkChecker();
            _patcherUpdater = new PatcherUpdater(context);
            context.RegisterUpdateStep(_patcherUpdater);

            // Runs after each performed step; a dirty context means files in use were replaced and
            // the running updater must restart.
            context.Runner.PerformedStep += (sender, updater) =>
            {
                List<string> pathList;
                List<object> extraContexts;
                if (context.IsDirty(out pathList, out extraContexts))
                {
                    string onlyPaths = "";
                    foreach (var path in pathList)
                    {
                        onlyPaths = onlyPaths + path + ", ";
                    }

                    // Drops the trailing separator, so paths a and b give "a, b, " and then "a,
                    // b".
                    onlyPaths = onlyPaths.Substring(0, onlyPaths.Length - 2);

                    context.Logger.Warning("Context is set to dirty: updater restart required. The files " + onlyPaths + " have been replaced.");

                    // Only the first extra context is inspected; a safe-mode definition there
                    // restarts into its executable instead of the default one.
                    if (extraContexts.Count > 0 && extraContexts[0] is UpdaterSafeModeDefinition safeModeDefinition)
                    {
                        UpdateRestartNeeded(safeModeDefinition.ExecutableToRun, "");
                        return;
                    }

                    UpdateRestartNeeded("", "");
                }
            };

            // Starting at the full timeout makes the first Update frame reach the threshold, so
            // the first check runs at once instead of after 60 seconds.
            _timer = LauncherUpdateCheckTimeout;
            _startCheckingForUpdates = true;

            // Keeping the bar hidden also keeps LauncherUpdaterPanel hidden until an update shows
            // the bar again.
            Data.progressBar.gameObject.SetActive(false);
        }

        protected override void OverrideSettings(LauncherSettings settings)
        {
            string rootPath = string.Empty;
            // Uses the Documents folder when the platform reports one and falls back to the user
            // profile otherwise, then appends a fixed subfolder.
            if (!string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)))
            {
                rootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "BravoZo");
            }
            else
            {
                rootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "BravoZo");
            }

            settings.RootPath = FilesManager.SanitizePath(rootPath);
        }

        protected override void UpdateRestartNeeded(string executableName = "", string args = "")
        {
            Data.dispatcher.Invoke(() => Data.ShowLogMessage(Context.Localization.UpdateRestartNeeded));

            Context.Logger.Info("===> [" + UpdateProcessName + "] process INCOMPLETE: restart is needed! <===");

            string filePath;
            // A blank or whitespace name falls back to Data.executableName; either name is
            // resolved under the settings root path.
            if (!string.IsNullOrWhiteSpace(executableName))
            {
                filePath = PathsManager.Combine(Context.Settings.RootPath, executableName);
            }
            else
            {
                filePath = PathsManager.Combine(Context.Settings.RootPath, Data.executableName);
            }

            // Execute rights go to the executable being started, the safe-mode one when given.
            EnsureExecutePrivileges(filePath);

            Data.dispatcher.Invoke(() =>
            {
                // Of the two callbacks, one only closes the dialog and the other hard-restarts
                // into filePath.
                Data.dialog.ShowDialog("Pending update!", Context.Localization.UpdateRestartNeeded, () =>
                {
                    Data.dialog.CloseDialog();
                }, () =>
                {
                    try
                    {
                        LauncherRestart.HardRestart(filePath, "");
                        // Quitting is queued through the dispatcher so the new process is launched
                        // before this one exits. If HardRestart throws, no quit is queued and
                        // the failure dialog is shown instead.
                        Data.dispatcher.Invoke(Application.Quit);
                    }
                    catch (Exception e)
                    {
                        Context.Logger.Error(null, "Unable to start the Launcher at " + filePath + ".");
                        UpdateFailed(e);
                    }
                });

                OnUpdateCompleted?.Invoke();
            });

            // Clearing the flag stops the periodic checks for the rest of this run.
            _startCheckingForUpdates = false;
        }

        private void OnDisable()
        {
            // Cancels any running download when the component is disabled.
            Context.Downloader.Cancel();
        }

        private void Update()
        {
            UpdatePanelVisibility();

            _timer += Time.deltaTime;
            // The timer resets even when the gate is closed, so a check can start no earlier than
            // a full interval after the flag is set again.
            if (_timer >= LauncherUpdateCheckTimeout)
            {
                if (_startCheckingForUpdates)
                {
                    // Runs on a worker thread so the frame is not blocked. Because of that, every
                    // UI change below goes through Data.dispatcher.
                    Task.Run(() => StartCheckingForLauncherUpdates());
                }

                _timer = 0;
            }
        }

        private void UpdatePanelVisibility()
        {
            // Copies the UI debug flag into the settings every frame, which replaces the value set
            // from the settings override in Initialize.
            Context.Settings.DebugMode = Data.DebugMode;
            LauncherUpdaterPanel.SetActive(Context.Settings.DebugMode && Data.progressBar.gameObject.activeSelf);
        }

        private void StartCheckingForLauncherUpdates()
        {
            // Cleared first, so the next interval cannot start a second check while this one is
            // still running.
            _startCheckingForUpdates = false;

            // The launcher folder must be writable before anything is downloaded; otherwise only
            // the privileges dialog and an error log result.
            if (FilesManager.IsDirectoryWritable(Context.Settings.GetLauncherPath(), false))
            {
                try
                {
                    Context.Logger.Info("===> [" + UpdateProcessName + "] process STARTED! <===");

                    if (!CheckForNetworkAvailability())
                    {
                        // Checks are turned back on along this path and the remote-service path,
                        // so after either dialog a short outage is checked again next interval.
                        Data.dispatcher.Invoke(ShowNetworkUnavailableDialog);
                        _startCheckingForUpdates = true;
                        return;
                    }

                    if (!CheckForRemoteServiceAvailability())
                    {
                        Data.dispatcher.Invoke(() =>
                        {
                            Data.dialog.ShowCloseDialog(Context.Localization.RemoteServiceUnavailable, string.Empty, () =>
                            {
                                Data.dialog.CloseDialog();
                            });
                        });
                        _startCheckingForUpdates = true;
                        return;
                    }

                    // The context is initialized only after both availability checks pass, so
                    // offline intervals skip it.
                    Context.Initialize();

                    // With nothing to update, the bar is hidden and checking resumes at the next
                    // interval.
                    if (!_patcherUpdater.IsUpdateAvailable())
                    {
                        _startCheckingForUpdates = true;
                        Data.dispatcher.Invoke(() => Data.progressBar.gameObject.SetActive(false));
                        return;
                    }

                    // The update runs on another task and this method returns at once; the flag
                    // stays false here, and in this class only UpdateCompleted, UpdateFailed and
                    // the check paths set it back to true.
                    Task.Run(() => StartUpdateProcess());
                }
                catch (Exception e)
                {
                    UpdateFailed(e);
                }
            }
            else
            {
                Data.dispatcher.Invoke(() =>
                {
                    Data.ShowLogMessage(Context.Localization.NotEnoughPrivileges);
                    // The message shown with the dialog is the logs directory path; both callbacks
                    // only close the dialog.
                    Data.dialog.ShowDialog(Context.Localization.NotEnoughPrivileges, Context.Settings.GetLogsDirectoryPath(), () =>
                    {
                        Data.dialog.CloseDialog();
                    }, () =>
                    {
                        Data.dialog.CloseDialog();
                    });
                    Data.progressBar.gameObject.SetActive(false);
                });

                Context.Logger.Error(null, "Updating process FAILED! The Launcher has not enough privileges to write into its folder!");

                _startCheckingForUpdates = true;
            }
        }

        protected override void UpdateStarted()
        {
            // Blocks periodic checks for as long as the update runs.
            _startCheckingForUpdates = false;
            Data.dispatcher.Invoke(ResetComponents);
        }

        /// <summary>
        /// Update GUI on process success.
        /// </summary>
        protected override void UpdateCompleted()
        {
            Data.dispatcher.Invoke(() =>
            {
                Data.progressBar.progress = 1;
                Data.progressText.text = "100%";
            });

            var repairer = new Repairer(Context);
            var updater = new Updater(Context);

            // Even after the patcher step succeeds, pending repairs or content updates require a
            // restart instead of reporting completion.
            if (repairer.IsRepairNeeded() || updater.IsUpdateAvailable())
            {
                UpdateRestartNeeded("", "");
                return;
            }

            Data.dispatcher.Invoke(() => Data.ShowLogMessage(Context.Localization.UpdateProcessCompleted));

            Context.Logger.Info("===> [" + UpdateProcessName + "] process COMPLETED! <===");

            _startCheckingForUpdates = true;
        }

        /// <summary>
        /// Update GUI on process failure.
        /// </summary>
        /// <param name="e">Catched exception</param>
        protected override void UpdateFailed(Exception e)
        {
            // UI changes go through the dispatcher because this can be called from the worker
            // thread that runs the check.
            Data.dispatcher.Invoke(() =>
            {
                Data.ShowLogMessage(Context.Localization.UpdateProcessFailed);

                Data.dialog.ShowDialog(Context.Localization.UpdateProcessFailed, e.Message, () =>
                {
                    Data.dialog.CloseDialog();
                }, () =>
                {
                    Data.dialog.CloseDialog();
                });

                Data.progressBar.gameObject.SetActive(false);

                Debug.LogException(e);
            });

            Context.Logger.Error(e, "===> [" + UpdateProcessName + "] process FAILED! <=== - " + e.Message + " - " + e.StackTrace);

            // Re-enabling the gate means a failed update is retried at the next interval.
            _startCheckingForUpdates = true;
        }

        protected override void UpdateDownloadSpeed()
        {
            Context.Downloader.Metrics.Refresh();

            // Shows formatted text only for a positive speed; zero clears the label.
            if (Context.Downloader.Metrics.DownloadSpeed > 0)
            {
                Data.dispatcher.Invoke(() => Data.downloadSpeedText.text = Context.Downloader.Metrics.FormattedDownloadSpeed);
                return;
            }

            Data.dispatcher.Invoke(() => Data.downloadSpeedText.text = string.Empty);
        }

        protected override void RefreshInterface()
        {
        }

        /// <summary>
        /// Parameterless entry point that passes a fixed report file name to the base overload.
        /// </summary>
        public void GenerateDebugReport()
        {
            GenerateDebugReport("debug_report_pregame.txt");
        }
    }
}
