/*
 * Runs the launcher's update paths end to end from the scene the host builds, against an
 * UpdateServer that serves the "remote" folder of a temporary tree. The constructor lays out the
 * server's launcher files and builds together with a root folder, and each test then adjusts the
 * root, starts the server and calls Run. A test checks the result through Application.isQuitting,
 * the loaded scene index, the files in the root, the log, and marker files that a started script
 * writes beside itself.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using LauncherHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Launcher.Tests
{
    /// <summary>
    /// The launcher's update paths run from the scene as the host builds it: the server has
    /// launcher files 1.1 and game builds 1.0 and 1.1; the root has game build 1.1 and launcher
    /// files that differ (one changed, one new, one the definition removes).
    /// </summary>
    public class UpdateTests : IDisposable
    {
        // A launcher executable that leaves a marker beside itself when it is started.
        private const string Script = "#!/bin/sh\necho started > \"$0.started\"\n";

        private readonly TempFolder _temp = new TempFolder();

        public UpdateTests()
        {
            Write(Remote("updater", "Launcher.exe"), Script);
            Write(Remote("updater", "notes.txt"), "notes 1.1");
            // Each launcher file entry carries the size and hash of the served file; the old.txt
            // entry carries only an operation and a path.
            Write(Remote("updater", "updater.json"), "{\"Version\":\"1.1\",\"Entries\":[" + Entry(Remote("updater"), "Launcher.exe") + "," + Entry(Remote("updater"), "notes.txt") + ",{\"Operation\":2,\"RelativePath\":\"old.txt\"}]}");
            Write(Remote("builds", "index.json"), "{\"AvailableBuilds\":[\"1.0\",\"1.1\"]}");
            Write(Remote("builds", "1.0", "definition.json"), "{\"Entries\":[]}");
            Write(Remote("builds", "1.1", "data.txt"), "data 1.1");
            Write(Remote("builds", "1.1", "definition.json"), "{\"Entries\":[" + Entry(Remote("builds", "1.1"), "data.txt") + "]}");
            Write(Path.Combine(Root, "notes.txt"), "notes 1.0");
            Write(Path.Combine(Root, "old.txt"), "old");
            Write(Path.Combine(Root, "version.txt"), "1.1");
            Write(Path.Combine(Root, "Game", "data.txt"), "data 1.1");
        }

        public void Dispose()
        {
            _temp.Dispose();
        }

        private string Root => _temp.Combine("root");

        /// <summary>
        /// Opens the log with FileShare.ReadWrite, so it can be read while the launcher may still
        /// hold the file open for writing.
        /// </summary>
        private string Log => new StreamReader(new FileStream(Path.Combine(Root, "Logs", "launcher.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)).ReadToEnd();

        private string Remote(params string[] parts) => _temp.Combine(new[] { "remote" }.Concat(parts).ToArray());

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private static string Entry(string folder, string name)
        {
            byte[] bytes = File.ReadAllBytes(Path.Combine(folder, name));
            // The lowercase hex SHA1 and byte size of the file on disk, so the definition matches
            // exactly the bytes the server serves.
            return $"{{\"RelativePath\":\"{name}\",\"Size\":{bytes.Length},\"Hash\":\"{Convert.ToHexString(SHA1.HashData(bytes)).ToLowerInvariant()}\"}}";
        }

        /// <summary>
        /// Polls for up to ten seconds, because the restarted executable runs as its own process
        /// and writes its marker later.
        /// </summary>
        private bool Started(string executable) => Wait.Until(() => File.Exists(Path.Combine(Root, executable + ".started")));

        private bool Run(UpdateServer server)
        {
            // Sets the loaded scene index to -1 first, so a later check for -1 shows that no game
            // scene was loaded during this run.
            SceneManager.LoadScene(-1);
            Environment.SetEnvironmentVariable("LAUNCHER_ERROR_WEBHOOK_URL", server.Url + "error-report");
            // The 3 passed here is the scene index that a run reaching the game is expected to
            // load.
            return LauncherScene.Build(Root, server.Url, false, 3).Run(TimeSpan.FromSeconds(20));
        }

        /// <summary>
        /// Brings the root's launcher files to the server's.
        /// </summary>
        private void UpToDate()
        {
            File.Copy(Remote("updater", "Launcher.exe"), Path.Combine(Root, "Launcher.exe"));
            File.Copy(Remote("updater", "notes.txt"), Path.Combine(Root, "notes.txt"), true);
            // After this, the root matches the server's launcher files: the executable is present,
            // notes.txt matches and old.txt is gone.
            File.Delete(Path.Combine(Root, "old.txt"));
        }

        [Fact]
        public void DifferingLauncherFilesAreReplacedAndTheLauncherRestartedThenTheNextRunLoadsTheGame()
        {
            using var server = UpdateServer.Start(Remote());

            Assert.True(Run(server));

            Assert.True(Application.isQuitting);
            Assert.True(Started("Launcher.exe"));
            Assert.Equal("notes 1.1", File.ReadAllText(Path.Combine(Root, "notes.txt")));
            Assert.False(File.Exists(Path.Combine(Root, "old.txt")));
            // The log names the removed file before the two copied ones.
            Assert.Contains("The files old.txt, Launcher.exe, notes.txt have been replaced.", Log);

            // The second run finds the launcher files matching and loads scene 3 without quitting.
            Assert.True(Run(server));
            Assert.False(Application.isQuitting);
            Assert.Equal(3, SceneManager.loadedSceneIndex);
        }

        [Theory]
        [InlineData("version.txt", "1.0")]
        [InlineData("Game/data.txt", "data 1.2")]
        public void NewerGameBuildOrChangedGameFileRestartsTheLauncherInsteadOfLoadingTheGame(string file, string text)
        {
            UpToDate();
            // Either version.txt says 1.0 while the server's last build is 1.1, or a game file's
            // content no longer matches its definition hash; each case must restart the launcher
            // instead of loading the game.
            Write(Path.Combine(Root, file), text);
            using var server = UpdateServer.Start(Remote());

            Assert.True(Run(server));

            Assert.True(Application.isQuitting);
            Assert.True(Started("Launcher.exe"));
            Assert.Equal(-1, SceneManager.loadedSceneIndex);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SafeModeRestartsIntoTheArchivesExecutableOrFallsBackOnTheNormalUpdate(bool safeModeFilesOnServer)
        {
            // The settings override turns safe mode on for this run.
            Write(Path.Combine(Root, "settings_override.json"), "{\"PatcherUpdaterSafeMode\":true}");
            if (safeModeFilesOnServer)
            {
                string folder = _temp.Combine("safe");
                Write(Path.Combine(folder, "Safe.exe"), Script);
                File.SetUnixFileMode(Path.Combine(folder, "Safe.exe"), (UnixFileMode) 0b111_101_101);
                ZipFile.CreateFromDirectory(folder, Remote("updater", "safe.zip"));
                Write(Remote("updater", "safemode.json"), "{\"ArchiveName\":\"safe.zip\",\"ExecutableToRun\":\"Safe.exe\"}");
            }
            using var server = UpdateServer.Start(Remote());

            Assert.True(Run(server));

            Assert.True(Started(safeModeFilesOnServer ? "Safe.exe" : "Launcher.exe"));
            // When the safe-mode archive is served, its executable is started and notes.txt stays
            // at 1.0; without it, the normal launcher update copies the 1.1 notes.
            Assert.Equal(safeModeFilesOnServer ? "notes 1.0" : "notes 1.1", File.ReadAllText(Path.Combine(Root, "notes.txt")));
        }
    }
}
