/*
 * Checks three launcher services from the outside: the options screen's handlers, the hard restart
 * and the error reporter. The hard restart is checked through a shell script that records its
 * working directory and arguments. The error reporter posts to the URL in
 * LAUNCHER_ERROR_WEBHOOK_URL, which here points at a local HttpListener. That listener's loop adds
 * each request body to a shared list under a lock, and Count reads the list under the same lock.
 * ParseForm splits a body into its form fields, and a finally block clears the variable so it does
 * not outlive the test.
 */
using System.Net;
using System.Text;
using Launcher.Launcher.Scripts.UI;
using UnityEngine;
using Xunit;

namespace Launcher.Tests
{
    public class AppServicesTests
    {
        [Fact]
        public void OptionsScreenHandlersShowOrHideThePanelAndLogTheirLine()
        {
            var panel = new GameObject("Options");
            var screen = panel.AddComponent<OptionsScreen>();
            using var console = new ConsoleCapture();

            // A new GameObject starts active, so hiding first and then showing makes each assert
            // see activeSelf actually change.
            screen.HideInitialize();
            Assert.False(panel.activeSelf);
            screen.ShowTempPath();
            Assert.True(panel.activeSelf);

            Assert.Contains("Initialize", console.Text);
            // The leading newline checks that the GetTempPath line starts a line of its own after
            // the Initialize output.
            Assert.Contains("\nGetTempPath() => ", console.Text);
        }

        [Fact]
        public void HardRestartStartsTheProgramWithItsArgumentsInItsFolder()
        {
            using var folder = new TempFolder();
            string script = folder.Combine("launcher.sh");
            string output = folder.Combine("started.txt");
            // The script writes to a temporary name and then renames it, so started.txt only
            // appears once its whole line is written and the wait below never reads it
            // half-written. $(pwd) records the working directory the restart gave the process.
            File.WriteAllText(script, "#!/bin/sh\necho \"$(pwd) $1 $2\" > started.tmp && mv started.tmp started.txt\n");
            // Without the execute bit the script could not be started directly as a program.
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            LauncherRestart.HardRestart(script, "--updated now");

            Assert.True(Wait.Until(() => File.Exists(output)));
            // Trim drops echo's trailing newline. The expected text shows the process ran in the
            // script's folder with "--updated now" split at the space into $1 and $2.
            Assert.Equal(folder.Path + " --updated now", File.ReadAllText(output).Trim());
        }

        [Fact]
        public void ErrorReportIsPostedOnceWithTheLogTail()
        {
            using var folder = new TempFolder();
            string log = folder.Combine("launcher.log");
            File.WriteAllText(log, "first line\nlast line before the error\n");
            var posts = new List<string>();
            using var listener = StartListener(posts, out string url);
            Environment.SetEnvironmentVariable("LAUNCHER_ERROR_WEBHOOK_URL", url);
            try
            {
                // A unique stage per run keeps this test's repeat check apart from any other
                // report with the same message.
                string stage = "Stage-" + Guid.NewGuid();
                LauncherErrorReporter.ReportAndRestart(stage, "Download failed", log, new IOException("disk"), true, "Tests");
                // This call repeats the first one exactly; the final count of 2 after three calls
                // shows the repeat posts nothing.
                LauncherErrorReporter.ReportAndRestart(stage, "Download failed", log, new IOException("disk"), true, "Tests");
                Assert.True(Wait.Until(() => Count(posts) >= 1));
                // Same stage with a different message is expected to post a second report.
                LauncherErrorReporter.ReportAndRestart(stage, "Another failure", log, new IOException("disk"), true, "Tests");
                Assert.True(Wait.Until(() => Count(posts) >= 2));
                // The pause gives any further, unwanted post time to arrive before the count is
                // checked exactly.
                Thread.Sleep(300);

                Assert.Equal(2, Count(posts));
                var form = ParseForm(posts[0]);
                Assert.Equal("Tests", form["sender"]);
                Assert.Equal(Application.version + ".win", form["version"]);
                Assert.Contains("Stage: " + stage, form["errorText"]);
                Assert.Contains("Message: Download failed", form["errorText"]);
                // The attachment must end with the log's last line, so it carries the tail of the
                // log file.
                Assert.EndsWith("last line before the error\n", form["attachment"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LAUNCHER_ERROR_WEBHOOK_URL", null);
            }
        }

        private static int Count(List<string> posts)
        {
            lock (posts)
            {
                return posts.Count;
            }
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            // Split('=', 2) keeps any '=' inside a value, and values are percent-decoded. A key
            // that appears twice would make ToDictionary throw.
            return body.Split('&').Select(pair => pair.Split('=', 2)).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
        }

        private static HttpListener StartListener(List<string> posts, out string url)
        {
            // Next's upper bound is exclusive, so the port lies in 20000 to 59999.
            int port = new Random().Next(20000, 60000);
            url = "http://127.0.0.1:" + port + "/emailerror/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // Requests are served one at a time until the listener is stopped. GetContext then
            // throws, and the catch ends the loop.
            _ = Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        {
                            string body = reader.ReadToEnd();
                            lock (posts)
                            {
                                posts.Add(body);
                            }
                        }
                        // Answering 200 and closing the response lets the reporter's request
                        // finish.
                        context.Response.StatusCode = 200;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            });
            return listener;
        }
    }
}
