/*
 * Collects launcher error details, attaches the end of the launcher log and posts them as a
 * form-encoded report to a webhook from a background task. ReportAndRestart builds the version
 * tag, the log tail and a multi-line description. SendStyledReportOffMainThread then drops any
 * report whose stage, type and message were already seen this session, and otherwise hands a
 * StyledReportBackgroundWorker to Task.Run. The worker calls PostStyledErrorReportToWebhookUrl,
 * which trims and URL-escapes each field and sends one HTTP POST. The only shared state is the
 * fingerprint set, which is guarded by a lock, and failures at each step are logged as warnings
 * instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public static class LauncherErrorReporter
{
    /// <summary>
    /// Default endpoint, used when the LAUNCHER_ERROR_WEBHOOK_URL environment variable is not set
    /// at send time.
    /// </summary>
    private const string LauncherLogErrorWebhookUrl = "https://api.launcher-reports.example/emailerror";
    /// <summary>
    /// Passed to the log reader as its byte count, and applied again to the final attachment text,
    /// which keeps its last part.
    /// </summary>
    private const int LauncherLogMaxCharsAttachment = 120000;
    /// <summary>
    /// Error text is cut to its first 10000 characters before escaping.
    /// </summary>
    private const int LauncherLogMaxCharsText = 10000;
    /// <summary>
    /// Largest piece handed to a single Uri.EscapeDataString call when escaping long values.
    /// </summary>
    private const int LauncherChunkMaxChars = 16000;

    /// <summary>
    /// When true, each send is replaced by a warning that describes the request, and the send
    /// counts as successful.
    /// </summary>
    private static readonly bool DRY_RUN_NO_NETWORK = false;
    private static readonly object LauncherErrorDedupeGate = new object();
    /// <summary>
    /// Fingerprints of reports already queued; the set is never cleared here, so each distinct
    /// error is sent at most once per process.
    /// </summary>
    private static readonly HashSet<string> DeduplicatedLauncherErrorFingerprints = new HashSet<string>();

    /// <summary>
    /// Runs on the caller's thread only up to queuing the send; the HTTP request runs on a pool
    /// thread, so this returns before delivery, though log-read retries may block briefly.
    /// </summary>
    public static void ReportAndRestart(string stage, string errorText, string launcherLogPath, Exception exception = null, bool isFatal = false, string sender = "Launcher")
    {
        try
        {
            string versionTag = GetLauncherVersionTagForWebhook();
            string attachmentText = ReadLauncherLogTailForAttachment(launcherLogPath, LauncherLogMaxCharsAttachment);
            string safeStage = string.IsNullOrWhiteSpace(stage) ? "UnknownStage" : stage;
            // Without an exception object, the type field records only whether the error was
            // fatal.
            string exceptionType = exception != null ? exception.GetType().FullName : (isFatal ? "LauncherFatal" : "LauncherNonFatal");
            string exceptionMessage = exception != null ? exception.Message : (errorText ?? "No message");
            // The message line prefers errorText over the exception message, and the same
            // preference feeds the fingerprint.
            string detailedErrorText = "LauncherError\nFatal: " + isFatal + "\nStage: " + safeStage + "\nType: " + exceptionType + "\nMessage: " + (errorText ?? exceptionMessage ?? string.Empty);
            SendStyledReportOffMainThread(sender, versionTag, safeStage, exceptionType, errorText ?? exceptionMessage, detailedErrorText, attachmentText);
        }
        catch (Exception e)
        {
            // Preparation failures are swallowed so reporting never throws into the caller.
            UnityEngine.Debug.LogWarning("LauncherErrorReporter failed to prepare payload: " + e.Message);
        }
    }

    private static bool PostStyledErrorReportToWebhookUrl(string sender, string versionTag, string errorText, string attachmentText, int timeoutMilliseconds = 10000)
    {
        try
        {
            if (DRY_RUN_NO_NETWORK)
            {
                string previewAttachment = (attachmentText ?? string.Empty);
                if (previewAttachment.Length > 2000)
                {
                    previewAttachment = previewAttachment.Substring(previewAttachment.Length - 2000, 2000);
                }
                UnityEngine.Debug.LogWarning("[LauncherErrorReporter DRY RUN] Would POST to " + LauncherLogErrorWebhookUrl + "\nsender=" + sender + "\nversion=" + versionTag + "\nerrorTextLen=" + (errorText ?? string.Empty).Length + "\nattachmentLen=" + (attachmentText ?? string.Empty).Length + "\nerrorText=\n" + (errorText ?? string.Empty) + "\nattachment tail (last 2000 chars):\n" + previewAttachment);
                return true;
            }

            // The environment variable, when set, replaces the default endpoint.
            var webRequest = (HttpWebRequest)WebRequest.Create(Environment.GetEnvironmentVariable("LAUNCHER_ERROR_WEBHOOK_URL") ?? LauncherLogErrorWebhookUrl);
            webRequest.Method = "POST";
            webRequest.Timeout = timeoutMilliseconds;
            webRequest.ReadWriteTimeout = timeoutMilliseconds;
            // One request per report, so the connection is not kept open after the response.
            webRequest.KeepAlive = false;
            webRequest.ContentType = "application/x-www-form-urlencoded";

            string body = BuildStyledFormEncodedBody(sender, versionTag, errorText, attachmentText);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            // Length comes from the encoded bytes that are written below.
            webRequest.ContentLength = bytes.Length;
            using (Stream st = webRequest.GetRequestStream())
            {
                st.Write(bytes, 0, bytes.Length);
                st.Flush();
            }

            using (var response = (HttpWebResponse)webRequest.GetResponse())
            {
                int code = (int)response.StatusCode;
                // Only 2xx statuses count as success.
                bool ok = (code >= 200 && code <= 299);
                if (ok)
                {
                    UnityEngine.Debug.Log("LauncherErrorReporter send succeeded. HTTP " + code.ToString());
                }
                else
                {
                    UnityEngine.Debug.LogWarning("LauncherErrorReporter send failed. HTTP " + code.ToString());
                }

                return ok;
            }
        }
        catch (Exception e)
        {
            // Timeouts, connection errors and WebExceptions from GetResponse all end here and
            // yield false instead of propagating.
            UnityEngine.Debug.LogWarning("LauncherErrorReporter TrySend failed: " + e.Message);
            return false;
        }
    }

    private static string GetLauncherVersionTagForWebhook()
    {
        const string launcherChannelSuffix = ".win";
        // Example: version 1.2.0 gives the tag 1.2.0.win.
        return Application.version + launcherChannelSuffix;
    }

    private static string ReadLauncherLogTailForAttachment(string launcherLogPath, int maxBytes)
    {
        // A blank or missing path gives an empty attachment.
        if (string.IsNullOrWhiteSpace(launcherLogPath) || !File.Exists(launcherLogPath))
        {
            return string.Empty;
        }

        Exception lastReadFailure = null;
        // Up to four attempts; sharing or access errors sleep 30, 60, 90 and then 120 ms, while
        // any other error stops at once with a message.
        for (int readAttempt = 0; readAttempt < 4; readAttempt++)
        {
            try
            {
                // ReadWrite and Delete sharing allow the read while the launcher still holds the
                // log open for writing.
                using (var fs = new FileStream(launcherLogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    if (fs.Length <= 0)
                    {
                        return string.Empty;
                    }
                    // Reads at most maxBytes from the end and at least 1; e.g. a 500000-byte log
                    // with maxBytes 120000 seeks to byte 380000.
                    int tail = (int)Math.Min(fs.Length, Math.Max(1, maxBytes));
                    fs.Seek(-tail, SeekOrigin.End);
                    var buf = new byte[tail];
                    int read = 0;
                    // Read may return fewer bytes than asked, so it loops until the buffer is full
                    // or the stream ends.
                    while (read < tail)
                    {
                        int n = fs.Read(buf, read, tail - read);
                        if (n <= 0) break;
                        read += n;
                    }

                    if (read <= 0)
                    {
                        return string.Empty;
                    }

                    return Encoding.UTF8.GetString(buf, 0, read);
                }
            }
            catch (IOException ioEx)
            {
                lastReadFailure = ioEx;
                System.Threading.Thread.Sleep((readAttempt + 1) * 30);
            }
            catch (UnauthorizedAccessException accEx)
            {
                lastReadFailure = accEx;
                System.Threading.Thread.Sleep((readAttempt + 1) * 30);
            }
            catch (Exception e)
            {
                return "Unable to read launcher log snapshot: " + e.Message;
            }
        }

        // If all four attempts fail, the attachment carries the last error message instead of log
        // text.
        return "Unable to read launcher log snapshot: " + (lastReadFailure != null ? lastReadFailure.Message : "Unknown read error");
    }

    private static string BuildStyledFormEncodedBody(string sender, string versionTag, string errorText, string attachmentText)
    {
        // Keep error text reasonably large but prevent accidental huge payloads
        string errorTrim = (errorText ?? string.Empty);
        if (errorTrim.Length > LauncherLogMaxCharsText)
        {
            // Keeps the start of the error text.
            errorTrim = errorTrim.Substring(0, LauncherLogMaxCharsText);
        }
        string attachmentTrim = (attachmentText ?? string.Empty);
        if (attachmentTrim.Length > LauncherLogMaxCharsAttachment)
        {
            // Keeps the end of the attachment, where the latest log lines are.
            attachmentTrim = attachmentTrim.Substring(attachmentTrim.Length - LauncherLogMaxCharsAttachment, LauncherLogMaxCharsAttachment);
        }
        // Only values are escaped; the keys are fixed ASCII names.
        return "sender=" + EscapeFormValueForLauncherWebhook(sender) +
               "&version=" + EscapeFormValueForLauncherWebhook(versionTag) +
               "&errorText=" + EscapeFormValueForLauncherWebhook(errorTrim) +
               "&attachment=" + EscapeFormValueForLauncherWebhook(attachmentTrim);
    }

    private static bool WasLauncherErrorFingerprintQueuedDuringSession(string stage, string exception, string errorText)
    {
        // Example: stage Boot, type LauncherFatal and text "disk full" give
        // "Boot|LauncherFatal|disk full".
        string fingerprint = (stage ?? string.Empty) + "|" + (exception ?? string.Empty) + "|" + (errorText ?? string.Empty);
        // Check and add happen under one lock, so two threads reporting the same fingerprint
        // cannot both send.
        lock (LauncherErrorDedupeGate)
        {
            if (DeduplicatedLauncherErrorFingerprints.Contains(fingerprint))
            {
                return true;
            }
            DeduplicatedLauncherErrorFingerprints.Add(fingerprint);
            return false;
        }
    }

    private static void SendStyledReportOffMainThread(string sender, string versionTag, string stage, string exception, string errorText, string detailedErrorText, string attachmentText)
    {
        var worker = new StyledReportBackgroundWorker();
        worker.sender = sender;
        worker.versionTag = versionTag;
        // The worker sends the detailed multi-line text, while the plain message is used only for
        // the fingerprint.
        worker.errorText = detailedErrorText;
        worker.attachmentText = attachmentText;
        // Duplicates return here without sending.
        if (WasLauncherErrorFingerprintQueuedDuringSession(stage, exception, errorText))
        {
            return;
        }
        // The task is not awaited, so its outcome shows only in its own logging.
        _ = Task.Run(worker.ExecuteSendStyledErrorReportToWebhook);
    }

    private static string EscapeFormValueForLauncherWebhook(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        if (value.Length <= LauncherChunkMaxChars)
        {
            // Short values are escaped in a single call.
            return Uri.EscapeDataString(value);
        }

        var sb = new StringBuilder(value.Length + 256);
        // Longer values are escaped in 16000-character pieces and joined; e.g. 40000 characters
        // become pieces of 16000, 16000 and 8000.
        for (int i = 0; i < value.Length; i += LauncherChunkMaxChars)
        {
            int n = Math.Min(LauncherChunkMaxChars, value.Length - i);
            sb.Append(Uri.EscapeDataString(value.Substring(i, n)));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Carries the report fields into the pool-thread task.
    /// </summary>
    private sealed class StyledReportBackgroundWorker
    {
        public string sender;
        public string versionTag;
        public string errorText;
        public string attachmentText;

        internal void ExecuteSendStyledErrorReportToWebhook()
        {
            try
            {
                PostStyledErrorReportToWebhookUrl(
                    sender,
                    versionTag,
                    errorText,
                    attachmentText,
                    10000);
            }
            catch (Exception e)
            {
                // Logs anything that escapes the send, so the task does not end faulted.
                UnityEngine.Debug.LogWarning("LauncherErrorReporter background send failure: " + e.Message);
            }
        }
    }
}
