/*
 * Shows or hides the GameObject this component is attached to and writes one fixed message to the
 * Unity console on each call. Every method except the empty constructor takes the same two steps:
 * it calls SetActive, with true in the Show methods and false in the Hide methods, and then it
 * makes a single Debug.Log call with a constant string. The class declares no fields, so the only
 * state the methods share is the GameObject's active flag. They can be called in any order, and
 * the last call decides whether the object is visible. Some pairs of methods log the same text and
 * differ only in the flag they set, or not at all.
 */
using UnityEngine;

namespace Launcher.Launcher.Scripts.UI
{
    /// <summary>
    /// Each method reads the gameObject property before it logs, so the component has to be
    /// attached to a live GameObject when any of them is called.
    /// </summary>
    public sealed class OptionsScreen : MonoBehaviour
    {
        public void ShowHelperScriptFailure()
        {
            // Activation comes first, so any enable callbacks on the object run before the message
            // reaches the console.
            gameObject.SetActive(true);
            // The interpolated string has no holes, so it logs exactly the same text as a plain
            // literal would.
            Debug.Log(
                $"macOS Updater: Failed to create or start helper script.");
        }

        public void HideInitialize()
        {
            // Deactivating the object does not stop this call, so the log line below still runs.
            // SetActive(false) also hides all child objects in the hierarchy.
            gameObject.SetActive(false);
            Debug.Log($"Initialize");
        }

        public void ShowTempPath()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"\nGetTempPath() => ");
        }

        public void HideAddingNewFile()
        {
            gameObject.SetActive(false);
            // Doubled braces in an interpolated string print as single braces, so the console
            // shows the text followed by a literal {0}. No file name is filled in.
            Debug.Log($"Adding new file: {{0}}");
        }

        public void ShowChunkedDownloaderSource()
        {
            gameObject.SetActive(true);
            // Each escaped backslash pair prints as one backslash, so the console shows an
            // ordinary Windows-style path.
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.cs");
        }

        public void ShowSmartDownloaderSource()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\SmartDownloader.cs");
        }

        public void HideConnectionFailure()
        {
            gameObject.SetActive(false);
            // The text starts with a closing bracket and has no process name in front of it. The
            // console line reads exactly as written, beginning with "]".
            Debug.Log(
                $"] process FAILED! Cannot connect to servers... please try again later!");
        }

        public void HideSlash()
        {
            gameObject.SetActive(false);
            // The message is a single slash. It is written even though the object has just been
            // hidden.
            Debug.Log(
                $"/");
        }

        public void HideRemoteUrl()
        {
            gameObject.SetActive(false);
            // The leading \n makes the console entry start with an empty line before "Remote URL
            // =>". Nothing follows the arrow.
            Debug.Log(
                $"\nRemote URL => ");
        }

        public void HideDownloadFailed()
        {
            gameObject.SetActive(false);
            Debug.Log($"Download Failed");
        }

        public void ShowUpdaterSource()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\Updater.cs");
        }

        public void HideIn()
        {
            gameObject.SetActive(false);
            Debug.Log($" in ");
        }

        public void ShowProcessFailed()
        {
            gameObject.SetActive(true);
            Debug.Log($"] process FAILED! <=== - ");
        }

        public void ShowExecutableToRun()
        {
            gameObject.SetActive(true);
            // ShowExecutableToRunAgain has exactly the same body, so calling either one gives the
            // same visible result and the same log text.
            Debug.Log($"ExecutableToRun");
        }

        public void ShowNoMessage()
        {
            gameObject.SetActive(true);
            Debug.Log($"No message");
        }

        public void ShowSafeModeIndexFailure()
        {
            gameObject.SetActive(true);
            // Only the message is shown here. The method itself does no fallback work; it only
            // activates the object and logs.
            Debug.Log(
                $"Cannot download the updater safe mode INDEX. Falling back on normal self-update process.");
        }

        public void HideEmpty()
        {
            gameObject.SetActive(false);
            Debug.Log($"");
        }

        public void ShowLauncherUpdaterSource()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherUpdater.cs");
        }

        public void HideBackgroundLauncherUpdaterSource()
        {
            gameObject.SetActive(false);
            // ShowBackgroundLauncherUpdaterSource and ShowBackgroundLauncherUpdaterSourceAgain log
            // this same path. Only the active flag differs between this method and those two.
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs");
        }

        public void HideRelativePath()
        {
            gameObject.SetActive(false);
            Debug.Log($"RelativePath");
        }

        public void HideUnderscore()
        {
            gameObject.SetActive(false);
            Debug.Log($"_");
        }

        public void ShowBackgroundLauncherUpdaterSource()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs");
        }

        public void HideDash()
        {
            gameObject.SetActive(false);
            Debug.Log($" - ");
        }

        public void HideProcessStart()
        {
            gameObject.SetActive(false);
            // HideProcessStartAgain logs the same opening marker and also hides the object. The
            // two methods cannot be told apart by their effect.
            Debug.Log($"===> [");
        }

        public void HideStartGame()
        {
            gameObject.SetActive(false);
            Debug.Log($"StartGame");
        }

        public void ShowExecutableToRunAgain()
        {
            gameObject.SetActive(true);
            Debug.Log($"ExecutableToRun");
        }

        public void HideSizeMismatch()
        {
            gameObject.SetActive(false);
            // All three placeholders are escaped, so the console shows {0}, {1} and {2} literally.
            // For example, the output is "[{0}] with expected size of [{1}]. Found [{2}]".
            Debug.Log($"[{{0}}] with expected size of [{{1}}]. Found [{{2}}]");
        }

        public void HideChunkedUnsupported()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"The server does not support chunked downloading. Consider using a different downloader.");
        }

        public void HideWinExtension()
        {
            gameObject.SetActive(false);
            // The message is only the extension text ".win", including its leading dot.
            Debug.Log(
                $".win");
        }

        public void ShowProcessCompleted()
        {
            gameObject.SetActive(true);
            Debug.Log($"] process COMPLETED! <===");
        }

        public void HideDownload()
        {
            gameObject.SetActive(false);
            Debug.Log($"Download");
        }

        public void HideContextDirty()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"Context is set to dirty: updater restart required. The files ");
        }

        public void HideClosed()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"Closed");
        }

        public void HideProcessStartAgain()
        {
            gameObject.SetActive(false);
            Debug.Log($"===> [");
        }

        public void HideMissingUpdaterDefinition()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"No updater definition found. The Launcher cannot be validated or updated.");
        }

        public void ShowPatchVerificationFailure()
        {
            gameObject.SetActive(true);
            // The whole explanation is a single constant string with no file names or hash values
            // in it. It reads the same every time it is logged.
            Debug.Log(
                $"Verification of the patched file failed. The SHA1 hash of the patch result file, and the file that was used as input for the delta, do not match. This can happen if the basis file changed since the signatures were calculated.");
        }

        public void HideErrorText()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"\nerrorText=\n");
        }

        public void HideNull()
        {
            gameObject.SetActive(false);
            Debug.Log($"null");
        }

        public void ShowFileScheme()
        {
            gameObject.SetActive(true);
            Debug.Log($"file:///");
        }

        public void ShowExecutableFlag()
        {
            gameObject.SetActive(true);
            // The escaped quote prints one double quote, so the console shows +x, a space and an
            // opening quote mark.
            Debug.Log(
                $"+x \"");
        }

        public void ShowCleanupSkipped()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"Skipping old files cleanup because launcher restart is required.");
        }

        public void ShowDeleteOldFile()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"DeleteOldFile");
        }

        public void ShowSafeModeLock()
        {
            gameObject.SetActive(true);
            // The string is logged as plain text. Calling this method neither creates nor checks
            // any file or lock.
            Debug.Log($"patch_tmp_safemode_lock");
        }

        public void HideDownloadCanceled()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"Download canceled.");
        }

        public void ShowMainSwitch()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"mainswitch");
        }

        public void ShowUncompressedName()
        {
            gameObject.SetActive(true);
            // This logs the literal pattern {0}_{1}_uncompressed. The escaped braces mean that no
            // values are substituted into it.
            Debug.Log(
                $"{{0}}_{{1}}_uncompressed");
        }

        public void HideAttributes()
        {
            gameObject.SetActive(false);
            Debug.Log($"Attributes");
        }

        public void ShowLauncherStartFailure()
        {
            gameObject.SetActive(true);
            // The sentence ends with "at " followed by a trailing space. No location is appended,
            // so the console line ends there.
            Debug.Log(
                $"Unable to start the Launcher at ");
        }

        public void HideChunkSizeLimit()
        {
            gameObject.SetActive(false);
            // The limit is not filled in. The console shows "{0}" in place of a number.
            Debug.Log(
                $"Chunk size cannot be exceed {{0}}");
        }

        public void ShowOpened()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"Opened");
        }

        public void ShowBackgroundLauncherUpdaterSourceAgain()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\BackgroundLauncherUpdater.cs");
        }

        public void HideIconFile()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"IconFile=");
        }

        public void HideOperation()
        {
            gameObject.SetActive(false);
            Debug.Log($"Operation");
        }

        public void ShowRemoteUrl()
        {
            gameObject.SetActive(true);
            // This logs the same text as HideRemoteUrl and ShowRemoteUrlAgain, with a leading
            // newline. Here and in ShowRemoteUrlAgain the object is shown, while HideRemoteUrl
            // hides it.
            Debug.Log($"\nRemote URL => ");
        }

        public void HideTo()
        {
            gameObject.SetActive(false);
            Debug.Log($"To");
        }

        public void HideUnderscoreAgain()
        {
            gameObject.SetActive(false);
            Debug.Log($"_");
        }

        public void ShowDecompressingLauncher()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"Decompressing new launcher application...");
        }

        public void ShowRemoteUrlAgain()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"\nRemote URL => ");
        }

        public void HideVersionFileError()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"Current version file cannot be read. Error: ");
        }

        /// <summary>
        /// The constructor sets nothing up, so all behaviour depends on the GameObject at the
        /// moment each method is called.
        /// </summary>
        public OptionsScreen()
        {
        }

        public void ShowOperation()
        {
            gameObject.SetActive(true);
            Debug.Log($"Operation");
        }

        public void ShowTrashedApp()
        {
            gameObject.SetActive(true);
            // The escapes print a single quote, then a carriage return and a line feed. After that
            // comes an indented line ending in TRASHED_APP= and a second single quote.
            Debug.Log(
                $"\'\r\n            TRASHED_APP=\'");
        }

        public void ShowStartGame()
        {
            gameObject.SetActive(true);
            Debug.Log($"StartGame");
        }

        public void ShowChmod()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"chmod");
        }

        public void ShowPatcherUpdaterSource()
        {
            gameObject.SetActive(true);
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\PatcherUpdater.cs");
        }

        public void HideUpdatingContextSource()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs");
        }

        public void HideHash()
        {
            gameObject.SetActive(false);
            Debug.Log($"Hash");
        }

        public void HideUpdatingContextSourceAgain()
        {
            gameObject.SetActive(false);
            Debug.Log(
                $"D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\UpdatingContext.cs");
        }

        public void ShowUnsupportedChecksum()
        {
            gameObject.SetActive(true);
            // The single quotes are escaped and the braces are doubled, so the console shows the
            // placeholder {0} wrapped in quotes rather than an algorithm name.
            Debug.Log(
                $"The rolling checksum algorithm \'{{0}}\' is not supported in this version of Octodiff");
        }

        public void ShowZeroProgress()
        {
            gameObject.SetActive(true);
            // The progress text is fixed at zero bytes of zero. It does not reflect any real
            // transfer state.
            Debug.Log($"0B/0B");
        }

        public void ShowSpace()
        {
            gameObject.SetActive(true);
            // The message is a single space character, which logs as an entry that looks blank.
            Debug.Log($" ");
        }

        public void ShowTempDeleteSuffix()
        {
            gameObject.SetActive(true);
            // The suffix is logged on its own, with no file name in front of it.
            Debug.Log($".temp.delete_me");
        }

        public void HideAttributesAgain()
        {
            gameObject.SetActive(false);
            // This has the same body as HideAttributes. Both hide the object and log "Attributes".
            Debug.Log($"Attributes");
        }

        public void HideDecompressedPatch()
        {
            gameObject.SetActive(false);
            // Both placeholders stay literal, so the line reads "Decompressed patch {0} to {1}."
            // with no names filled in.
            Debug.Log(
                $"Decompressed patch {{0}} to {{1}}.");
        }
    }
}
