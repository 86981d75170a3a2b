using System;
using System.IO;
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
            };
            OverrideSettings(settings);

            Context = new UpdatingContext { Settings = settings };
            Initialize(Context);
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
