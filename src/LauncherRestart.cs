/*
 * Restarts the launcher in one of two ways: at once by starting the executable directly, or after
 * a delay by writing and launching a temporary batch script that waits, starts the executable and
 * deletes itself. Neither way waits for the new process or ends the current one.
 */
using System.IO;
using UnityEngine;
using System.Diagnostics;

public static class LauncherRestart
{
    public static void HardRestart(string applicationPath, string arguments)
    {
        // Started immediately; the Process object is not kept.
        CreateStartupProcess(applicationPath, arguments).Start();
    }

    public static void StartDelayedRestart(string applicationPath, string arguments, float delaySeconds)
    {
        RunAsyncWithDelayFallback(applicationPath, arguments, delaySeconds);
    }

    /// <summary>
    /// Writes a temp batch file that waits delaySeconds (rounded up to whole seconds), starts the app
    /// with the arguments and deletes itself.
    /// </summary>
    private static void RunAsyncWithDelayFallback(string applicationPath, string arguments, float delaySeconds)
    {
        // Fixed file name in the temp folder, so each call overwrites the previous script.
        string restartScriptPath = Path.Combine(Path.GetTempPath(), "launcher_restart.bat");
        string restartScriptContent =
            "@echo off\n" +
            string.Format("timeout /t {0} /nobreak > nul\n", (int)System.Math.Ceiling(delaySeconds)) +
            "start \"\" \"" + applicationPath + "\" " + arguments + "\n" +
            "del \"" + restartScriptPath + "\"\n";

        File.WriteAllText(restartScriptPath, restartScriptContent);
        // Shell execute runs the .bat file through its file association.
        Process.Start(new ProcessStartInfo(restartScriptPath) { UseShellExecute = true, CreateNoWindow = true });
    }

    private static Process CreateStartupProcess(string applicationPath, string arguments)
    {
        return new Process
        {
            StartInfo =
            {
                FileName = applicationPath,
                Arguments = arguments,
                UseShellExecute = false,
                Verb = "runas",
                WorkingDirectory = Path.GetDirectoryName(applicationPath)
            }
        };
    }

    /// <summary>
    /// Runs the given executable with the arguments; applicationPath only sets the working
    /// directory.
    /// </summary>
    private static Process CreateCmdStartupProcess(string executable, string applicationPath, string arguments)
    {
        return new Process
        {
            StartInfo =
            {
                FileName = executable,
                Arguments = arguments,
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(applicationPath)
            }
        };
    }
}
