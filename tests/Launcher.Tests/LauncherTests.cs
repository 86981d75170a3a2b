/*
 * Runs the launcher scene through the host against an UpdateServer over a temporary remote folder,
 * then checks the log, the loaded scene and the console text. Files lays out the remote side:
 * updater.json with each file's size and SHA-1, and a build index listing 1.0 with an empty
 * definition. It also marks the root as version 1.0 and copies chosen files into it. Run resets
 * the scene to -1, points the error webhook at the server or a given URL, and returns the scene
 * run's result within the time allowed.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using LauncherHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Launcher.Tests
{
    /// <summary>
    /// The launcher scene run from its start, as the host runs it, against a remote folder.
    /// </summary>
    public class LauncherTests : IDisposable
    {
        private readonly TempFolder _temp = new TempFolder();

        public void Dispose()
        {
            _temp.Dispose();
        }

        private string Root => _temp.Combine("root");

        private string Log => ReadShared(Path.Combine(Root, "Logs", "launcher.log"));

        /// <summary>
        /// Puts the files in the remote updater folder with their definition, and the given ones
        /// also in the root; the server's game build 1.0 (no files) is the root's.
        /// </summary>
        private void Files(Dictionary<string, byte[]> remote, params string[] local)
        {
            string folder = _temp.Combine("remote", "updater");
            Directory.CreateDirectory(folder);
            Directory.CreateDirectory(Root);
            var entries = remote.Select(f => $"{{\"RelativePath\":\"{f.Key}\",\"Size\":{f.Value.Length},\"Hash\":\"{Convert.ToHexString(SHA1.HashData(f.Value)).ToLowerInvariant()}\"}}");
            File.WriteAllText(Path.Combine(folder, "updater.json"), "{\"Version\":\"1.0\",\"Entries\":[" + string.Join(",", entries) + "]}");
            Directory.CreateDirectory(_temp.Combine("remote", "builds", "1.0"));
            File.WriteAllText(_temp.Combine("remote", "builds", "index.json"), "{\"AvailableBuilds\":[\"1.0\"]}");
            File.WriteAllText(_temp.Combine("remote", "builds", "1.0", "definition.json"), "{\"Entries\":[]}");
            File.WriteAllText(Path.Combine(Root, "version.txt"), "1.0");
            foreach (var file in remote)
            {
                File.WriteAllBytes(Path.Combine(folder, file.Key), file.Value);
            }
            foreach (string name in local)
            {
                // remote[name] throws if a local name is not among the remote files.
                File.WriteAllBytes(Path.Combine(Root, name), remote[name]);
            }
        }

        private bool Run(string remoteUrl, bool launchAnywayOnError, int seconds, string webhookUrl = null)
        {
            // Resetting the loaded scene to -1 means a later index of 3 can only come from this
            // run.
            SceneManager.LoadScene(-1);
            Environment.SetEnvironmentVariable("LAUNCHER_ERROR_WEBHOOK_URL", webhookUrl ?? remoteUrl + "error-report");
            // Scene index 3 is passed in, and the tests expect it to be loaded when the run
            // succeeds.
            return LauncherScene.Build(Root, remoteUrl, launchAnywayOnError, 3).Run(TimeSpan.FromSeconds(seconds));
        }

        private static string ReadShared(string path)
        {
            // Shared read-write access lets the log be read while the launcher may still hold it
            // open.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(stream).ReadToEnd();
        }

        [Fact]
        public void LauncherWithTheServersFilesLogsItsRunAndLoadsTheGameScene()
        {
            // The root already has Launcher.dll matching the remote one.
            Files(new Dictionary<string, byte[]> { ["Launcher.dll"] = new byte[] { 1, 2, 3 } }, "Launcher.dll");
            using var server = UpdateServer.Start(_temp.Combine("remote"));

            Assert.True(Run(server.Url, false, 20));

            Assert.Equal(3, SceneManager.loadedSceneIndex);
            Assert.Contains("process STARTED!", Log);
            Assert.Contains("[Launcher updating] process COMPLETED!", Log);
            // Without the override file, log lines carry no level tags.
            Assert.DoesNotContain("[INF]", Log);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ServerNotAnsweringIsLoggedReportedAndTheGameLoadsOnlyWhenLaunchAnywayOnError(bool launchAnywayOnError)
        {
            Files(new Dictionary<string, byte[]>());
            // Nothing listens on this URL, so every request to the update server fails.
            string url = FreeLocalUrl();
            using var webhook = new HttpListener();
            webhook.Prefixes.Add(FreeLocalUrl());
            webhook.Start();
            // The wait for a request is started before the run, so the report is caught whenever
            // it arrives.
            var report = webhook.GetContextAsync();

            // With launchAnywayOnError the run gets 20 seconds to load the game; without it 3
            // seconds are enough for the failure.
            Assert.Equal(launchAnywayOnError, Run(url, launchAnywayOnError, launchAnywayOnError ? 20 : 3, webhook.Prefixes.First()));

            Assert.Equal(launchAnywayOnError ? 3 : -1, SceneManager.loadedSceneIndex);
            Assert.Contains("[Launcher updating] process FAILED!", Log);
            Assert.True(report.Wait(10000));
            // The report body is percent-encoded, so the space shows as %20.
            Assert.Contains("process%20FAILED", new StreamReader(report.Result.Request.InputStream).ReadToEnd());
            report.Result.Response.Close();
        }

        private static string FreeLocalUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        [Fact]
        public void ScreenShowsZerosThenTheDownloadsProgressSizesSpeedAndTimeThenHundredPercent()
        {
            // 24 MiB of seeded random bytes. Together with the 300 ms delay per request, this
            // spreads the download over several seconds of screen updates.
            var big = new byte[24 * 1024 * 1024];
            new Random(1).NextBytes(big);
            Files(new Dictionary<string, byte[]> { ["Launcher.dll"] = big });
            using var server = UpdateServer.Start(_temp.Combine("remote"));
            server.ResponseDelay = 300;
            using var console = new ConsoleCapture();

            Run(server.Url, false, 6);

            string screen = console.Text;
            // Right after the scene reset, the screen shows the reset values. '\r' is removed so
            // line ends compare alike on any platform.
            Assert.Contains("SceneManager.LoadScene -1\n[Progress] 0%\n[DownloadSpeed] 0B/s\n[Time] 00:00\n[PatchNotes] \n[DownloadedSize] 0B/0B\n", screen.Replace("\r", ""));
            Assert.Matches(@"\[Progress\] [1-9][0-9]?%", screen);
            Assert.Matches(@"\[DownloadedSize\] [0-9.]+MB/24MB", screen);
            Assert.Matches(@"\[DownloadSpeed\] [0-9.]+ MB/s", screen);
            Assert.Matches(@"\[Time\] 00:0[1-9]", screen);
            // The last progress line printed must be 100%.
            Assert.EndsWith("[Progress] 100%", Regex.Matches(screen, @"\[Progress\] \d+%").Last().Value);
            Assert.Contains("Launcher.dll have been replaced", Log);
        }

        [Fact]
        public void EachElapsedTimerTicksEverySecondAndEachInfoScreenShowsTheResetValues()
        {
            var data = LauncherScene.BuildScreen("http://127.0.0.1/");
            try
            {
                foreach (var start in new Action<Action>[] { data.StartDownloadTimer, data.WaitForPatchExecution, data.StartBackupTimer, data.StartPatchTimer, data.WaitUntilDecompress, data.StartDecompressTimer, data.StartVerificationTimer, data.ExecuteUpdaterResidueDataBackupScenario, data.StartSafeModeTimer, data.StartRollbackTimer, data.LoadNewApplicationDataForPatching })
                {
                    int ticks = 0;
                    // Each starter takes a tick callback. Update is sent through the dispatcher
                    // until two ticks arrive, within 3000 ms.
                    start(() => ticks++);
                    Assert.True(Wait.Until(() => { data.dispatcher.SendMessage("Update"); return ticks == 2; }, 3000), start.Method.Name);
                    // Stops the current timer before the next one starts.
                    data.DisposeTimer();
                }
                // The count carries over from timer to timer: eleven timers of two ticks each.
                Assert.Equal("00:22", data.timeLeftText.text);

                foreach (var show in new Action[] { data.ShowDetailedBuildInfo, data.ShowUpdateStartedInfo, data.ShowDecompressCompletedInfo, data.ShowDownloadErrorInfo })
                {
                    show();
                    // Each info screen resets progress, speed, time and size to zero, undoing the
                    // 00:22 left by the timers.
                    Assert.Equal((0f, "0%", "0B/s", "00:00", "0B/0B"), (data.progressBar.progress, data.progressText.text, data.downloadSpeedText.text, data.timeLeftText.text, data.downloadedSizeText.text));
                }
            }
            finally
            {
                // Clearing the player loop in finally runs even when an assert fails.
                PlayerLoop.Clear();
            }
        }

        [Fact]
        public void OverrideFileWithDebugModeTurnsTheLogsLevelsAndCallersOn()
        {
            Files(new Dictionary<string, byte[]>());
            File.WriteAllText(Path.Combine(Root, "settings_override.json"), "{\"DebugMode\":true}");
            using var server = UpdateServer.Start(_temp.Combine("remote"));

            Assert.True(Run(server.Url, false, 20));

            // With DebugMode on, log lines carry the level tag and the caller file and member,
            // followed by '@'.
            Assert.Contains("[INF] [LauncherUpdater.cs::UpdateCompleted@", Log);
        }
    }
}
