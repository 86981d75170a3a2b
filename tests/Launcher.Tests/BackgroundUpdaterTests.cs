/*
 * Runs the game scene through the host with HOME pointed at a temporary folder, so the background
 * launcher updater picks its root under that home's Documents folder. The constructor creates the
 * root's Logs folder and a remote updater folder. That folder holds a shell-script Launcher.exe
 * and an updater.json whose size and lowercase SHA-1 match the script. Each test starts an
 * UpdateServer over the remote folder and calls Run. Run sets the error webhook, captures the
 * console and returns whether the game quit together with the captured screen text. Dispose
 * restores HOME and removes the temporary folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Launcher.Core;
using Launcher.Launcher.Scripts;
using LauncherHost;
using Xunit;

namespace Launcher.Tests
{
    /// <summary>
    /// The game scene's background launcher updater and its debug report, run as the host
    /// builds the scene, with the root in a temporary home's Documents folder.
    /// </summary>
    public class BackgroundUpdaterTests : IDisposable
    {
        // A launcher executable that leaves a marker beside itself when it is started.
        private const string Script = "#!/bin/sh\necho started > \"$0.started\"\n";

        private readonly TempFolder _temp = new TempFolder();
        /// <summary>
        /// HOME as it was before the constructor changes it; Dispose puts it back.
        /// </summary>
        private readonly string _home = Environment.GetEnvironmentVariable("HOME");
        private readonly string _root;

        public BackgroundUpdaterTests()
        {
            // HOME must change before RootOfTheGameScene runs, so the root it computes lies under
            // the temporary home.
            Environment.SetEnvironmentVariable("HOME", _temp.Combine("home"));
            Directory.CreateDirectory(_temp.Combine("home", "Documents"));
            _root = RootOfTheGameScene();
            Directory.CreateDirectory(Path.Combine(Root, "Logs"));
            string updater = _temp.Combine("remote", "updater");
            Directory.CreateDirectory(updater);
            File.WriteAllText(Path.Combine(updater, "Launcher.exe"), Script);
            byte[] bytes = File.ReadAllBytes(Path.Combine(updater, "Launcher.exe"));
            // Version 1.1 with one entry describing the script byte for byte, so a root
            // Launcher.exe with other content needs updating and an exact copy does not.
            File.WriteAllText(Path.Combine(updater, "updater.json"), $"{{\"Version\":\"1.1\",\"Entries\":[{{\"RelativePath\":\"Launcher.exe\",\"Size\":{bytes.Length},\"Hash\":\"{Convert.ToHexString(SHA1.HashData(bytes)).ToLowerInvariant()}\"}}]}}");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", _home);
            _temp.Dispose();
        }

        private string Root => _root;

        /// <summary>
        /// The root the background updater chooses for itself, under the temporary home.
        /// </summary>
        private static string RootOfTheGameScene()
        {
            var settings = new LauncherSettings();
            // OverrideSettings is non-public, so it is found by reflection and invoked on a fresh
            // updater. The root is then read back from the settings object it filled.
            typeof(BackgroundLauncherUpdater).GetMethod("OverrideSettings", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new BackgroundLauncherUpdater(), new object[] { settings });
            return settings.RootPath;
        }

        /// <summary>
        /// FileShare.ReadWrite lets the log be read while the launcher may still have it open for
        /// writing.
        /// </summary>
        private string Log => new StreamReader(new FileStream(Path.Combine(Root, "Logs", "launcher.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)).ReadToEnd();

        private (bool Quit, string Screen) Run(string url, bool? confirm, double seconds, bool debugReport = false)
        {
            // The error webhook points at a path on the same server as the updates.
            Environment.SetEnvironmentVariable("LAUNCHER_ERROR_WEBHOOK_URL", url + "error-report");
            using var console = new ConsoleCapture();
            // confirm is the answer RunGame gives to dialogs, and the run lasts the given number
            // of seconds.
            bool quit = LauncherScene.BuildGame(url, 0.5f).RunGame(TimeSpan.FromSeconds(seconds), confirm, debugReport);
            return (quit, console.Text);
        }

        [Fact]
        public void LauncherUpdateOnTheServerIsInstalledAndConfirmingTheDialogStartsTheLauncherAndQuits()
        {
            // A root Launcher.exe that differs from the remote script makes the check find an
            // update.
            File.WriteAllText(Path.Combine(Root, "Launcher.exe"), "old launcher");
            using var server = UpdateServer.Start(_temp.Combine("remote"));

            var (quit, screen) = Run(server.Url, true, 20);

            Assert.True(quit);
            Assert.Contains("[Dialog] Pending update!", screen);
            // The marker only appears when the installed script is started, so its presence shows
            // the confirmed dialog launched the new launcher.
            Assert.True(Wait.Until(() => File.Exists(Path.Combine(Root, "Launcher.exe.started"))));
        }

        [Fact]
        public void WithNothingToDoTheCheckComesAgainAfterTheTimeout()
        {
            // Copying the remote script leaves the root matching the definition, so there is
            // nothing to update.
            File.Copy(_temp.Combine("remote", "updater", "Launcher.exe"), Path.Combine(Root, "Launcher.exe"));
            using var server = UpdateServer.Start(_temp.Combine("remote"));

            var (quit, screen) = Run(server.Url, null, 3);

            Assert.False(quit);
            Assert.DoesNotContain("[Dialog]", screen);
            // At least two STARTED lines within three seconds show the check coming around again
            // after its timeout.
            Assert.True(Regex.Matches(Log, @"\[Background Launcher Updating\] process STARTED!").Count >= 2);
            Assert.DoesNotContain("Launcher files to update", Log);
        }

        [Fact]
        public void OverrideFileWithDebugModeTurnsTheLogsLevelsAndCallersOnForTheChecks()
        {
            File.Copy(_temp.Combine("remote", "updater", "Launcher.exe"), Path.Combine(Root, "Launcher.exe"));
            File.WriteAllText(Path.Combine(Root, "settings_override.json"), "{\"DebugMode\":true}");
            using var server = UpdateServer.Start(_temp.Combine("remote"));

            Run(server.Url, null, 2);

            string[] checks = Log.Split('\n').Where(line => line.Contains("process STARTED!")).ToArray();
            Assert.True(checks.Length >= 2);
            // With DebugMode on, each check line carries the level tag and the caller file and
            // member, followed by '@'.
            Assert.All(checks, line => Assert.Contains("[INF] [BackgroundLauncherUpdater.cs::StartCheckingForLauncherUpdates@", line));
        }

        [Fact]
        public void ServerDownShowsTheRemoteServiceDialogAndOnceItIsUpTheCheckComesAgainAndUpdates()
        {
            // Binding to port 0 and releasing at once yields a port number the server can bind
            // later.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            // The server only starts 1.5 seconds into the run. Early checks find nothing
            // listening, and a later check finds the server and the update.
            var server = Task.Delay(1500).ContinueWith(_ => UpdateServer.Start(_temp.Combine("remote"), port));
            try
            {
                var (quit, screen) = Run("http://127.0.0.1:" + port + "/", true, 20);

                Assert.Contains("[Dialog] The update service is not available.", screen);
                Assert.True(quit);
                Assert.Contains("[Dialog] Pending update!", screen);
            }
            finally
            {
                // Result waits for the delayed start if the run ended first, then stops the
                // server.
                server.Result.Dispose();
            }
        }

        /// <summary>
        /// Root can write anywhere but into an immutable folder; others are stopped by its mode.
        /// </summary>
        [Fact]
        public void RootFolderThatCantBeWrittenShowsTheNoPrivilegesDialogAndTheCheckComesAgain()
        {
            using var server = UpdateServer.Start(_temp.Combine("remote"));
            ReadOnly(true);
            try
            {
                // Declining the dialog with false lets the check come around again, so the dialog
                // is expected at least twice.
                var (_, screen) = Run(server.Url, false, 3);

                Assert.True(Regex.Matches(screen, @"\[Dialog\] The launcher cannot write into its folder").Count >= 2);
                // With the root unwritable, no Launcher.exe may appear in it.
                Assert.False(File.Exists(Path.Combine(Root, "Launcher.exe")));
            }
            finally
            {
                // Write access is restored before Dispose deletes the temporary folder, since its
                // contents could not be removed otherwise.
                ReadOnly(false);
            }
        }

        private void ReadOnly(bool on)
        {
            // The root user is not held back by mode bits, so chattr's immutable flag blocks
            // writes instead.
            if (Environment.UserName == "root")
            {
                Process.Start("chattr", (on ? "+i " : "-i ") + Root).WaitForExit();
                return;
            }
            // Other users lose only the write bit; read and execute keep the folder listable.
            File.SetUnixFileMode(Root, on ? UnixFileMode.UserRead | UnixFileMode.UserExecute : UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        [Fact]
        public void DebugReportIsWrittenToTheLogsFolder()
        {
            using var server = UpdateServer.Start(_temp.Combine("remote"));

            // A half-second run with debugReport set is expected to write debug_report_pregame.txt
            // into the Logs folder.
            Run(server.Url, null, 0.5, true);

            string report = File.ReadAllText(Path.Combine(Root, "Logs", "debug_report_pregame.txt"));
            Assert.Contains("RootPath: " + Root, report);
            // The definition URL is the server's base URL plus updater/updater.json.
            Assert.Contains("Updater definition: " + server.Url + "updater/updater.json", report);
            Assert.Contains("Log file: " + Path.Combine(Root, "Logs", "launcher.log"), report);
            Assert.Contains("Application: 1.0.0", report);
            Assert.Contains("OS: ", report);
        }
    }
}
