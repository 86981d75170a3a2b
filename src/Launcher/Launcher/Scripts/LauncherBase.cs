using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Launcher.Core;
using UnityEngine;

namespace Launcher.Launcher.Scripts
{
    /// <summary>
    /// What both updaters share: at scene start it builds the settings from the scene's
    /// LauncherData, lets the updater override them, creates the context and initializes it; then
    /// it runs the update through the registered steps and ends in UpdateCompleted,
    /// UpdateRestartNeeded or UpdateFailed.
    /// </summary>
    public abstract class LauncherBase : MonoBehaviour
    {
        /// <summary>
        /// The scene's LauncherData, wired in the scene.
        /// </summary>
        public LauncherData launcherData;

        protected LauncherData Data => launcherData;

        protected UpdatingContext Context { get; private set; }

        protected ProgressTracker ProgressTracker
        {
            get => Context.ProgressTracker;
            set => Context.ProgressTracker = value;
        }

        protected NetworkChecker NetworkChecker { get; set; }

        protected virtual string UpdateProcessName => "Updating";

        protected void Start()
        {
            var settings = new LauncherSettings
            {
                RemoteUrl = Data.remoteServerUrl,
                LauncherName = Data.launcherName,
                UpdaterName = Data.updaterName,
                SafeMode = Data.safeMode,
                AutoStart = Data.autoStart,
                DebugMode = Data.DebugMode,
            };
            OverrideSettings(settings);

            Context = new UpdatingContext { Settings = settings };
            Initialize(Context);
            // The screen's debug switch starts as the override left the settings.
            Data.DebugMode = Context.Settings.DebugMode;
            Context.Initialize();
            if (ProgressTracker != null)
            {
                ProgressTracker.ProgressChanged += Data.UpdateDownloadProgress;
            }

            // The foreground updater starts at once; the background one starts from its own checks.
            if (settings.AutoStart)
            {
                Task.Run(() => StartUpdateProcess());
            }
        }

        protected virtual void Initialize(UpdatingContext context)
        {
        }

        protected virtual void OverrideSettings(LauncherSettings settings)
        {
        }

        protected virtual void UpdateStarted()
        {
        }

        protected virtual void UpdateCompleted()
        {
        }

        protected virtual void UpdateRestartNeeded(string executableName = "", string details = "")
        {
        }

        protected virtual void UpdateFailed(Exception e)
        {
        }

        protected virtual void UpdateDownloadSpeed()
        {
        }

        protected virtual void EnableDownloadSpeedDisplay()
        {
        }

        protected virtual void ProceedToGame()
        {
        }

        protected virtual void RefreshInterface()
        {
        }

        /// <summary>
        /// Runs the registered steps (on the caller's thread, a worker) and ends in one of the
        /// outcomes; a failure is also handed to the error reporter with the log file.
        /// </summary>
        protected void StartUpdateProcess()
        {
            try
            {
                Context.Logger.Info("===> [" + UpdateProcessName + "] process STARTED! <===");
                UpdateStarted();
                EnableDownloadSpeedDisplay();
                if (Context.Runner.Run())
                {
                    UpdateCompleted();
                }
            }
            catch (Exception e)
            {
                UpdateFailed(e);
                LauncherErrorReporter.ReportAndRestart(UpdateProcessName, e.Message, Context.Settings.GetLogFilePath(), e);
            }
        }

        protected bool CheckForNetworkAvailability()
        {
            return NetworkChecker.IsNetworkAvailable(Context.Settings.RemoteUrl);
        }

        /// <summary>
        /// Asks the update server for the remote updater definition.
        /// </summary>
        protected bool CheckForRemoteServiceAvailability()
        {
            return NetworkChecker.IsRemoteServiceAvailable(Context.Settings.GetRemoteUpdaterDefinitionUrl(), Context.Proxy, Context.Credentials);
        }

        protected void ShowNetworkUnavailableDialog()
        {
            Data.ShowLogMessage(Context.Localization.NetworkUnavailable);
            Data.dialog.ShowCloseDialog(Context.Localization.NetworkUnavailable, string.Empty, () =>
            {
                Data.dialog.CloseDialog();
            });
            Data.progressBar.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the progress bar again with the screen's values back at zero, as an update starts.
        /// </summary>
        protected void ResetComponents()
        {
            Data.ResetProgress();
            Data.progressBar.gameObject.SetActive(true);
        }

        /// <summary>
        /// Writes what the launcher knows of itself (versions, settings, paths, remote URLs and the
        /// machine) to the file in the logs folder.
        /// </summary>
        public void GenerateDebugReport(string fileName)
        {
            LauncherSettings settings = Context.Settings;
            var report = new StringBuilder();
            report.AppendLine("Debug report, " + DateTime.UtcNow.ToString("u"));
            report.AppendLine();
            report.AppendLine("[Versions]");
            report.AppendLine("Application: " + Application.version);
            report.AppendLine("Launcher library: " + typeof(LauncherBase).Assembly.GetName().Version);
            report.AppendLine("Runtime: " + RuntimeInformation.FrameworkDescription);
            report.AppendLine("Process: " + UpdateProcessName);
            report.AppendLine();
            report.AppendLine("[Settings]");
            foreach (PropertyInfo property in typeof(LauncherSettings).GetProperties())
            {
                report.AppendLine(property.Name + ": " + property.GetValue(settings));
            }
            report.AppendLine();
            report.AppendLine("[Paths]");
            report.AppendLine("Data: " + Application.dataPath);
            report.AppendLine("Launcher: " + settings.GetLauncherPath());
            report.AppendLine("Launcher executable: " + Path.Combine(settings.GetLauncherPath(), Data.executableName));
            report.AppendLine("Logs: " + settings.GetLogsDirectoryPath());
            report.AppendLine("Log file: " + settings.GetLogFilePath());
            report.AppendLine("Settings override: " + settings.GetSettingsOverridePath() + (File.Exists(settings.GetSettingsOverridePath()) ? "" : " (none)"));
            report.AppendLine();
            report.AppendLine("[Remote]");
            report.AppendLine("Updater: " + settings.GetRemoteUpdaterUrl());
            report.AppendLine("Updater definition: " + settings.GetRemoteUpdaterDefinitionUrl());
            report.AppendLine();
            report.AppendLine("[Machine]");
            report.AppendLine("OS: " + RuntimeInformation.OSDescription + " (" + RuntimeInformation.OSArchitecture + ")");
            report.AppendLine("Process architecture: " + RuntimeInformation.ProcessArchitecture);
            report.AppendLine("Machine name: " + Environment.MachineName);
            report.AppendLine("Processors: " + Environment.ProcessorCount);
            report.AppendLine("Working set: " + Environment.WorkingSet);

            Directory.CreateDirectory(settings.GetLogsDirectoryPath());
            string path = Path.Combine(settings.GetLogsDirectoryPath(), fileName);
            File.WriteAllText(path, report.ToString());
            Context.Logger.Info("Debug report written to " + path);
            Debug.Log("Debug report written to " + path);
        }

        /// <summary>
        /// Sets the execute bit of the file for its owner, group and others where the platform has
        /// one.
        /// </summary>
        protected void EnsureExecutePrivileges(string path)
        {
            if (OperatingSystem.IsWindows() || !File.Exists(path))
            {
                return;
            }
            File.SetUnixFileMode(path, File.GetUnixFileMode(path) | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);
        }
    }
}
