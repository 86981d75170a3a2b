/*
 * Writes throttled progress lines to the console and defines two message-only exception types and
 * a byte-range value type. Each Report method scales progress/total into an integer, resets the
 * throttle when the message changes, and prints only when that integer changes and is divisible by
 * the method's step. All Report methods share the same two fields, with no locking around them.
 */
using System;

namespace CalviTor.Patch.Launcher
{
    /// <summary>
    /// Carries only a message, with no inner exception or extra data.
    /// </summary>
    internal sealed class LauncherUpdateException: Exception { public LauncherUpdateException(String message):base(message){} }

    /// <summary>
    /// Implements IProgressReporter; every Report method follows the same scale, reset, filter and
    /// print sequence, differing only in scale factor, offset, step and output text.
    /// </summary>
    internal sealed class ProgressConsoleLogger: IProgressReporter {
    	/// <summary>
    	/// Message from the most recent call to any Report method; string != compares by value, so
    	/// an equal message passed to a different method keeps the throttle state.
    	/// </summary>
    	private String _displayMessage; 
    	/// <summary>
    	/// Last printed scaled value, or the sentinel -1 after a message change so the next
    	/// qualifying value prints.
    	/// </summary>
    	private int _lastProgress; 
    	public void ReportBuildDefinition(String displayMessage, long progress, long total) {
            // Truncates toward zero into the range 1128 (progress 0) to 1776 (progress equal to
            // total); half done gives 0.5*648+1128 = 1452.
            int e = (int)((double)progress / (double)total * 648d + 1128d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            // In C# a negative divisor only affects the sign of a non-zero remainder, so this
            // passes exactly for multiples of 113, such as 1130 or 1243 in this range.
            if (_lastProgress != e && e % -113 == 0) {
                _lastProgress = e;
                // With this overload the first argument is the format string; it has no
                // placeholders, so only that text is written and the two extra arguments are not
                // shown.
                Console.WriteLine("GetBuildDefinition", _displayMessage, e);
            }
        }
    	public void ReportArchiveName(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 1740d + 1063d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % -106 == 0) {
                _lastProgress = e;
                Console.WriteLine("ArchiveName", _displayMessage, e);
            }
        }
    	public void ReportDownload(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 991d + 1287d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % -74 == 0) {
                _lastProgress = e;
                Console.WriteLine("Download", _displayMessage, e);
            }
        }
    	public void ReportPathLengthFailure(String displayMessage, long progress, long total) {
            // The step is 56, so within 752 to 908 only 784, 840 and 896 pass.
            int e = (int)((double)progress / (double)total * 156d + 752d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % 56 == 0) {
                _lastProgress = e;
                Console.WriteLine("Update process failed due to file path length exceeding the Windows limit.", _displayMessage, e);
            }
        }
    	/// <summary>
    	/// Both fields start at their defaults, null and 0, so the first call with any non-null
    	/// message takes the reset branch.
    	/// </summary>
    	public ProgressConsoleLogger(){ }
    	public void ReportLauncherSource(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 1176d + 133d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % -13 == 0) {
                _lastProgress = e;
                Console.WriteLine("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\LauncherUpdater.cs", _displayMessage, e);
            }
        }
    	public void ReportSeparator(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 91d + 1551d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % -119 == 0) {
                _lastProgress = e;
                Console.WriteLine(".", _displayMessage, e);
            }
        }
    	public void ReportRestartNeeded(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 1372d + 166d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            // A step of 13 over 166 to 1538 lets about one value in thirteen print; the first is
            // 169, reached at a progress/total of about 0.0022.
            if (_lastProgress != e && e % 13 == 0) {
                _lastProgress = e;
                Console.WriteLine("UpdateRestartNeeded", _displayMessage, e);
            }
        }
    	public void ReportSpeed(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 136d + 1883d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % -52 == 0) {
                _lastProgress = e;
                Console.WriteLine("0B/s", _displayMessage, e);
            }
        }
    	public void ReportChunkedDownloaderSource(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 801d + 1617d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % 85 == 0) {
                _lastProgress = e;
                Console.WriteLine("D:\\Projects\\GalsaRixVirtual\\BravoZo2\\Launcher\\Assets\\CalviTor\\Patch\\Launcher\\Scripts\\Core\\IO\\Advanced\\Chunked\\ChunkedDownloader.cs", _displayMessage, e);
            }
        }
    	public void ReportSafeModeFailure(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 1733d + 1144d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            // Every integer is divisible by 1, so each change of the scaled value prints, anywhere
            // from 1144 up to 2877.
            if (_lastProgress != e && e % 1 == 0) {
                _lastProgress = e;
                Console.WriteLine("Cannot apply the SAFE MODE update. A file [", _displayMessage, e);
            }
        }
    	public void ReportProgress(String displayMessage, long progress, long total) {
            // Adding 0.5 before truncation rounds to the nearest percent for non-negative ratios:
            // 449 of 1000 gives 44.9+0.5 = 45.4, hence 45.
            int e = (int)((double)progress / (double)total * 100d + 0.5);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            // Prints at most once per tenth (0%, 10% up to 100%), and repeated calls at the same
            // percent write nothing.
            if (_lastProgress != e && e % 10 == 0) {
                _lastProgress = e;
                // Both placeholders are filled here, so a call with the message "Download" at half
                // progress writes "Download: 50%".
                Console.WriteLine("{0}: {1}%", _displayMessage, e);
            }
        }
    	public void ReportPatchDownload(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 803d + 491d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % -80 == 0) {
                _lastProgress = e;
                // {0} receives the message and {1} the scaled value, a multiple of 80 between 491
                // and 1294.
                Console.WriteLine("Downloading patch {0} to {1}...", _displayMessage, e);
            }
        }
    	public void ReportBlank(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 1430d + 1752d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % 15 == 0) {
                _lastProgress = e;
                // The empty format string writes a blank line whenever the scaled value, between
                // 1752 and 3182, is a new multiple of 15.
                Console.WriteLine("", _displayMessage, e);
            }
        }
    	public void ReportIncompleteProcess(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 1488d + 1570d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % -41 == 0) {
                _lastProgress = e;
                Console.WriteLine("] process INCOMPLETE: restart is needed! <===", _displayMessage, e);
            }
        }
    	public void ReportShortestPath(String displayMessage, long progress, long total) {
            int e = (int)((double)progress / (double)total * 1878d + 1677d);
            if (_displayMessage != displayMessage) {
                _lastProgress = -1;
                _displayMessage = displayMessage;
            }
            if (_lastProgress != e && e % -20 == 0) {
                _lastProgress = e;
                // Multiples of 20 between 1677 and 3555 pass, the first being 1680 just after
                // start.
                Console.WriteLine("GetPatchesShortestPath", _displayMessage, e);
            }
        }
    }

    /// <summary>
    /// Same shape as LauncherUpdateException: it carries a message only.
    /// </summary>
    internal sealed class PatchApplyException: Exception { public PatchApplyException(String message):base(message){} }

    /// <summary>
    /// Value type: assigning or passing a ByteRange copies both fields, so changing Offset or Size
    /// on a copy leaves the original unchanged.
    /// </summary>
    internal struct ByteRange {
    	public long Offset; 
    	public long Size; 
    	public ByteRange(long offset, long size) {
            Offset = offset;
            Size = size;
        }
    }
}
