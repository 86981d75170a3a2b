/*
 * Holds the launcher's serialized settings and UI references, and drives the progress screen.
 * Name-derived properties build file names, keys and log text from updaterName and launcherName.
 * The progress methods turn a ProgressState into a bar fraction, a percent label and a size label,
 * then push a message to patchNotesText. Every timer-starting method builds the same one-second
 * System.Threading.Timer in the single updateTimer field, and each tick routes the elapsed-time
 * label and the caller's speed callback through dispatcher. A timer must be started before the
 * stop methods run, because all but DownloadComplete call Dispose without a null check.
 */
using System;
using System.Threading;
using GameLib.GenericTypesExtensions;
using Launcher.Launcher.Runtime.Data;
using Launcher.Launcher.Runtime.Utils;
using Launcher.Launcher.Scripts.UI;
using TMPro;
using UnityEngine;

namespace Launcher.Launcher.Scripts
{
    /// <summary>
    /// Unity serializes the public fields of serializable types on this MonoBehaviour, so their
    /// values come from the scene or prefab. The UI references are used without null checks, so
    /// every one must be assigned.
    /// </summary>
    public sealed class LauncherData : MonoBehaviour
    {
        public string remoteServerUrl;
        public string updaterName;
        public string launcherName;
        public bool autoStart;
        public bool safeMode;
        public Dispatcher dispatcher;
        public ProgressBar progressBar;
        public TextMeshProUGUI downloadSpeedText;
        public TextMeshProUGUI progressText;
        public TextMeshProUGUI patchNotesText;
        public TextMeshProUGUI timeLeftText;
        public Dialog dialog;
        public TextMeshProUGUI downloadedSizeText;
        public TextMeshProUGUI versionText;
        public bool DebugMode;
        public bool LaunchAnywayOnError;

        public const string PatchWorkspace = "PATCHWorkspace";

        /// <summary>
        /// Only one timer is tracked. Every start method overwrites this field, and every stop
        /// method disposes whatever it holds.
        /// </summary>
        private Timer updateTimer;
        /// <summary>
        /// Counts timer ticks in seconds and is shared by every timer-starting method. This class
        /// never resets it, not even in ResetProgress, so a new timer continues from the previous
        /// total: after 90 ticks, the next start shows "01:31" on its first tick.
        /// </summary>
        private int elapsedTimeInSeconds;

        /// <summary>
        /// Each name-derived property concatenates at every read, so changing updaterName or
        /// launcherName changes all of them. With launcherName "Game", executableName is
        /// "Game.exe", launcherFilePrefix is "Game." and attributesKey is "GameAttributes".
        /// </summary>
        public string tryDownloadUpdaterSafeModeArchiveStep => updaterName + "TryDownloadUpdaterSafeModeArchive";

        /// <summary>
        /// launcherName is placed in front of a shell fragment that begins after a quoted argument
        /// and ends on an opened single quote. The result is therefore not a complete script and
        /// needs text on both sides to form valid shell. The fragment restores the old app if
        /// osascript fails; otherwise it sets execute permission, opens the app and removes a
        /// temporary directory.
        /// </summary>
        public string relaunchScript => launcherName +
            "\" with administrator privileges'          \r\n            exit_code=$?\r\n\r\n            if [ $exit_code -ne 0 ]; then\r\n                log \"ERROR: osascript failed with exit code $exit_code. Attempting to restore old application.\"\r\n                # Restore the old application if the update failed\r\n                rm -rf \"$OLD_APP_PATH\"\r\n                if ! mv \"$TRASHED_APP\" \"$OLD_APP_PATH\"; then\r\n                    log \"CRITICAL ERROR: Failed to restore old application. App is located at ${TRASHED_APP}\"\r\n                fi\r\n                exit 1\r\n            fi\r\n\r\n            log \"New application moved successfully. Relaunching...\"\r\n            EXECUTABLE_PATH=\"$OLD_APP_PATH/Contents/MacOS/$EXE_NAME\"\r\n            # Set the execute permission on the binary.\r\n            chmod +x \"$EXECUTABLE_PATH\"\r\n            log \"Execute privileges set on $EXECUTABLE_PATH\"\r\n            open \"$OLD_APP_PATH\"\r\n\r\n            # Clean up temporary directory on success\r\n            log \"Update successful. Cleaning up temporary directory.\"\r\n            rm -rf '";

        public string logPrefix => launcherName + "===> [";

        public string updaterSafeModeBackup => updaterName + "UpdaterSafeModeBackup";

        public string updaterExecutableName => updaterName + ".exe";

        public string executableName => launcherName + ".exe";

        public string archiveName => launcherName + "ArchiveName";

        /// <summary>
        /// The newline sits between the name and "version=", so the result spans two lines, for
        /// example "Upd\nversion=".
        /// </summary>
        public string versionLine => updaterName + "\nversion=";

        /// <summary>
        /// The {0} placeholder and trailing newline make this a one-argument string.Format pattern.
        /// </summary>
        public string patcherUpdaterSafeModeLogString => launcherName + "PatcherUpdaterSafeMode => {0}\n";

        public string launcherFilePrefix => launcherName + ".";

        public string attributesKey => launcherName + "Attributes";

        private void Start()
        {
            // The screen starts at 0%, 0B/s, 00:00 and 0B/0B, with empty notes and an empty bar,
            // before any progress arrives.
            ResetProgress();
        }

        public void StartDownloadTimer(Action updateDownloadSpeed)
        {
            // The first tick is due at once (TimeSpan.Zero), so the clock advances as soon as this
            // is called, then once a second. The callback runs on a thread-pool thread, which is
            // why the label write and updateDownloadSpeed go through dispatcher.Invoke.
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    // These split the elapsed count, not a remaining time. For 125 ticks, 125/60 =
                    // 2 and 125%60 = 5, shown as "02:05". Past 99 minutes the "00" format just
                    // widens: 6000 ticks gives "100:00".
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        public void PatchDataReceived(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Show detailed build info in console
        /// </summary>
        public void ShowDetailedBuildInfo()
        {
            // Writes the same zeroed values as ResetProgress. It writes directly rather than
            // through dispatcher, so call it from Unity's main thread.
            progressText.text = "0%";
            downloadSpeedText.text = "0B/s";
            timeLeftText.text = "00:00";
            patchNotesText.text = string.Empty;
            downloadedSizeText.text = "0B/0B";
            progressBar.progress = 0f;
        }

        public void UpdateArchiveProgress(ProgressState progress)
        {
            dispatcher.Post(() =>
            {
                // Clamping the total to at least 1 keeps the division defined. TotalBytes 0 with
                // ProcessedBytes 0 gives 0/1 = 0 rather than NaN, and 512 of 2048 bytes gives
                // 0.25. The percent label uses progress.Percent as given, not this ratio, and the
                // size label shows the unclamped total.
                long totalBytes = Math.Max(progress.TotalBytes, 1L);
                progressBar.progress = (float) progress.ProcessedBytes / (float) totalBytes;
                progressText.text = progress.Percent + "%";
                downloadedSizeText.text = $"{progress.ProcessedBytes.Convert(2)}/{progress.TotalBytes.Convert(2)}";
            });
            // The description goes out as a separate dispatcher call through ShowPatchNotes, after
            // the bar update has been handed to Post, not inside the same lambda.
            ShowPatchNotes(progress.GetDescription());
        }

        public void StopTimer()
        {
            // Throws NullReferenceException if no timer was started, because only the
            // timer-starting methods assign updateTimer. DownloadComplete is the stop path that
            // tolerates a missing timer.
            updateTimer.Dispose();
        }

        public void UpdateDownloadProgress(ProgressState progress)
        {
            // Same arithmetic as UpdateArchiveProgress; only the dispatcher call differs (Send
            // here).
            dispatcher.Send(() =>
            {
                long totalBytes = Math.Max(progress.TotalBytes, 1L);
                progressBar.progress = (float) progress.ProcessedBytes / (float) totalBytes;
                progressText.text = progress.Percent + "%";
                downloadedSizeText.text = $"{progress.ProcessedBytes.Convert(2)}/{progress.TotalBytes.Convert(2)}";
            });
            ShowPatchNotes(progress.GetDescription());
        }

        /// <summary>
        /// Returns immediately after creating the timer; nothing here waits for a patch to run.
        /// </summary>
        public void WaitForPatchExecution(Action updateDownloadSpeed)
        {
            // Same tick logic and one-second period as StartDownloadTimer. The assignment
            // replaces whatever timer the field held before.
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Behaves exactly like StartDownloadTimer, with the same counter, label and period. The
        /// names of the timer-starting methods do not change what they do.
        /// </summary>
        public void StartBackupTimer(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        public void ShowPatchNotes(string message)
        {
            // patchNotesText is also written by PatchDataReceived(string), ShowStatusMessage and
            // ShowLogMessage. Whichever update the dispatcher runs last stays on screen.
            dispatcher.Invoke(() => patchNotesText.text = message);
        }

        /// <summary>
        /// Stops the elapsed-time and speed display once the downloader has finished.
        /// </summary>
        public void DownloadComplete(object sender, EventArgs e)
        {
            // The null-conditional call makes this do nothing when no timer was started. The field
            // still holds the disposed timer afterwards.
            updateTimer?.Dispose();
        }

        public void OnPatchError(object sender, EventArgs e)
        {
        }

        public void OnPatchExited(object sender, EventArgs e)
        {
        }

        public void StartPatchTimer(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Writes the same zeroed values as ResetProgress, directly rather than through dispatcher.
        /// </summary>
        public void ShowUpdateStartedInfo()
        {
            progressText.text = "0%";
            downloadSpeedText.text = "0B/s";
            timeLeftText.text = "00:00";
            patchNotesText.text = string.Empty;
            downloadedSizeText.text = "0B/0B";
            progressBar.progress = 0f;
        }

        /// <summary>
        /// This overload takes the text itself; the (object, EventArgs) overload has an empty body.
        /// </summary>
        public void PatchDataReceived(string message)
        {
            dispatcher.BeginInvoke(() => patchNotesText.text = message);
        }

        public void UpdateExtractProgress(ProgressState progress)
        {
            dispatcher.Post(() =>
            {
                long totalBytes = Math.Max(progress.TotalBytes, 1L);
                progressBar.progress = (float) progress.ProcessedBytes / (float) totalBytes;
                progressText.text = progress.Percent + "%";
                downloadedSizeText.text = $"{progress.ProcessedBytes.Convert(2)}/{progress.TotalBytes.Convert(2)}";
            });
            // Uses progress.Message, whereas the archive and download variants use
            // GetDescription().
            ShowPatchNotes(progress.Message);
        }

        public void StopUpdateTimer()
        {
            // Same precondition as StopTimer: a timer must already have been started.
            updateTimer.Dispose();
        }

        /// <summary>
        /// Does not block. It returns once the timer exists.
        /// </summary>
        public void WaitUntilDecompress(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        public void OnUpdaterOutput(object sender, EventArgs e)
        {
        }

        public void ShowStatusMessage(string message)
        {
            dispatcher.Enqueue(() => patchNotesText.text = message);
        }

        public void UpdatePatchProgress(ProgressState progress)
        {
            // Same clamp and labels as the other progress methods, handed off with Schedule.
            dispatcher.Schedule(() =>
            {
                long totalBytes = Math.Max(progress.TotalBytes, 1L);
                progressBar.progress = (float) progress.ProcessedBytes / (float) totalBytes;
                progressText.text = progress.Percent + "%";
                downloadedSizeText.text = $"{progress.ProcessedBytes.Convert(2)}/{progress.TotalBytes.Convert(2)}";
            });
            ShowPatchNotes(progress.Message);
        }

        public void OnUpdaterError(object sender, EventArgs e)
        {
        }

        public void ShowLogMessage(string message)
        {
            dispatcher.InvokeAsync(() => patchNotesText.text = message);
        }

        public void StartDecompressTimer(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        public void StartVerificationTimer(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Same bar and label arithmetic as the other progress methods, run through
        /// dispatcher.Invoke.
        /// </summary>
        public void UpdateCopyProgress(ProgressState progress)
        {
            dispatcher.Invoke(() =>
            {
                long totalBytes = Math.Max(progress.TotalBytes, 1L);
                progressBar.progress = (float) progress.ProcessedBytes / (float) totalBytes;
                progressText.text = progress.Percent + "%";
                downloadedSizeText.text = $"{progress.ProcessedBytes.Convert(2)}/{progress.TotalBytes.Convert(2)}";
            });
            // The message goes through ShowLogMessage (InvokeAsync) rather than ShowPatchNotes,
            // but both end in patchNotesText.
            ShowLogMessage(progress.Message);
        }

        /// <summary>
        /// Performs no backup. It only starts the shared elapsed-time timer.
        /// </summary>
        public void ExecuteUpdaterResidueDataBackupScenario(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        public void StartSafeModeTimer(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        public void StopDownloadTimer()
        {
            // Same precondition as StopTimer.
            updateTimer.Dispose();
        }

        public void StopPatchTimer()
        {
            // Same precondition as StopTimer.
            updateTimer.Dispose();
        }

        public void OnUpdaterExited(object sender, EventArgs e)
        {
        }

        public void UpdateBackupProgress(ProgressState progress)
        {
            dispatcher.Invoke(() =>
            {
                long totalBytes = Math.Max(progress.TotalBytes, 1L);
                progressBar.progress = (float) progress.ProcessedBytes / (float) totalBytes;
                progressText.text = progress.Percent + "%";
                downloadedSizeText.text = $"{progress.ProcessedBytes.Convert(2)}/{progress.TotalBytes.Convert(2)}";
            });
            // Uses progress.Message, like the extract and patch variants.
            ShowPatchNotes(progress.Message);
        }

        public void StartRollbackTimer(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Loads nothing. It only starts the shared elapsed-time timer.
        /// </summary>
        public void LoadNewApplicationDataForPatching(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        public void OnScriptOutput(object sender, EventArgs e)
        {
        }

        public void DisposeTimer()
        {
            // Same precondition as StopTimer.
            updateTimer.Dispose();
        }

        public void StartDownloadSpeedTimer(Action updateDownloadSpeed)
        {
            updateTimer = new Timer(state =>
            {
                elapsedTimeInSeconds++;
                dispatcher.Invoke(() =>
                {
                    int minutesLeft = elapsedTimeInSeconds / 60;
                    int secondsLeft = elapsedTimeInSeconds % 60;

                    timeLeftText.text = $"{minutesLeft.ToString("00")}:{secondsLeft.ToString("00")}";
                    updateDownloadSpeed();
                });
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }

        public void OnScriptError(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Resets the progress values shown on screen
        /// </summary>
        public void ResetProgress()
        {
            // These writes are direct, so all six referenced components must be assigned, or the
            // first missing one throws.
            progressText.text = "0%";
            downloadSpeedText.text = "0B/s";
            timeLeftText.text = "00:00";
            patchNotesText.text = string.Empty;
            downloadedSizeText.text = "0B/0B";
            progressBar.progress = 0f;
        }

        public void OnScriptExited(object sender, EventArgs e)
        {
        }

        public void OnProcessStarted(object sender, EventArgs e)
        {
        }

        public void ShowDecompressCompletedInfo()
        {
            // Writes the same zeroed values as ResetProgress, directly rather than through
            // dispatcher.
            progressText.text = "0%";
            downloadSpeedText.text = "0B/s";
            timeLeftText.text = "00:00";
            patchNotesText.text = string.Empty;
            downloadedSizeText.text = "0B/0B";
            progressBar.progress = 0f;
        }

        public void ShowDownloadErrorInfo()
        {
            // Writes the same zeroed values as ResetProgress. It also leaves elapsedTimeInSeconds
            // and updateTimer untouched.
            progressText.text = "0%";
            downloadSpeedText.text = "0B/s";
            timeLeftText.text = "00:00";
            patchNotesText.text = string.Empty;
            downloadedSizeText.text = "0B/0B";
            progressBar.progress = 0f;
        }
    }
}
