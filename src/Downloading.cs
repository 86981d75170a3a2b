using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Launcher.Core;

public interface IDownloader
{
    event EventHandler DownloadComplete;
    IDownloadMetrics Metrics { get; }
    void Cancel();
}

/// <summary>
/// Progress of a JSON download (no members yet).
/// </summary>
public interface IDownloadProgress
{
}

public class DownloaderSettings
{
    public int MaxConcurrentDownloads { get; set; } = 4;

    /// <summary>
    /// Size of a worker's buffer, which is also the chunk size: a chunk is read whole into it.
    /// </summary>
    public int BufferSize { get; set; } = 1024 * 1024;

    public int MaxDownloadRetries { get; set; } = 3;

    public int DelayForRetryMilliseconds { get; set; } = 500;
}

/// <summary>
/// A remote file and where it lands; its definition gives the expected size and SHA-1 hash.
/// </summary>
public class DownloadEntry
{
    public DownloadEntry(string remoteUrl, string relativePath, string destinationFolder, string destinationFile, BuildDefinitionEntry definition)
    {
        RemoteUrl = remoteUrl;
        RelativePath = relativePath;
        DestinationFolder = destinationFolder ?? Path.GetDirectoryName(destinationFile);
        DestinationFile = destinationFile;
        Definition = definition;
    }

    public string RemoteUrl { get; }
    public string RelativePath { get; }
    public string DestinationFolder { get; }
    public string DestinationFile { get; }
    public BuildDefinitionEntry Definition { get; }
}

public class DownloadCallbacks
{
    public DownloadCallbacks(Action<DownloadEntry, int> onEntryStarted, Action<DownloadEntry, int> onEntryCompleted, Action<long> onChunkDownloaded)
    {
        OnEntryStarted = onEntryStarted;
        OnEntryCompleted = onEntryCompleted;
        OnChunkDownloaded = onChunkDownloaded;
    }

    public Action<DownloadEntry, int> OnEntryStarted { get; }
    public Action<DownloadEntry, int> OnEntryCompleted { get; }
    public Action<long> OnChunkDownloaded { get; }
}

/// <summary>
/// The byte range [Start, End] (inclusive) of an entry.
/// </summary>
public class DownloadChunk
{
    public DownloadChunk(DownloadEntry entry, long start, long size)
    {
        Entry = entry;
        Start = start;
        Size = size;
    }

    public DownloadEntry Entry { get; }
    public long Start { get; }
    public long Size { get; }
    public long End => Start + Size - 1;
}

public class DownloadJobs
{
    public DownloadCallbacks Callbacks { get; set; }
    public DownloadJobQueue Queue { get; set; }
    public int RetryCount { get; set; }
}

/// <summary>
/// The chunks left to download; a chunk put back is no longer its entry's first.
/// </summary>
public class DownloadJobQueue : ConcurrentQueue<JobQueueBuilder.Job>
{
    public void Enqueue(DownloadChunk chunk)
    {
        Enqueue(new JobQueueBuilder.Job(chunk, false, chunk.End + 1 == chunk.Entry.Definition.Size));
    }
}

public static class JobQueueBuilder
{
    public class Job
    {
        public Job(DownloadChunk chunk, bool isFirstChunk, bool isLastChunk)
        {
            Chunk = chunk;
            IsFirstChunk = isFirstChunk;
            IsLastChunk = isLastChunk;
        }

        public DownloadChunk Chunk { get; }
        public bool IsFirstChunk { get; }
        public bool IsLastChunk { get; }
    }

    /// <summary>
    /// Cuts each non-empty entry into chunks of <see cref="DownloaderSettings.BufferSize"/> bytes.
    /// </summary>
    public static DownloadJobQueue Build(List<DownloadEntry> entries, DownloaderSettings settings)
    {
        var queue = new DownloadJobQueue();
        foreach (var entry in entries)
        {
            var size = entry.Definition.Size;
            for (long start = 0; start < size; start += settings.BufferSize)
            {
                var chunk = new DownloadChunk(entry, start, Math.Min(settings.BufferSize, size - start));
                queue.Enqueue(new Job(chunk, start == 0, start + chunk.Size == size));
            }
        }
        return queue;
    }
}

/// <summary>
/// One download thread's buffer and its open destination streams (one per file), closed by Dispose.
/// </summary>
public class DownloadWorker : IDisposable
{
    private readonly Dictionary<string, Stream> _streams = new Dictionary<string, Stream>();

    public DownloadWorker(DownloadJobs jobs, byte[] buffer)
    {
        Jobs = jobs;
        Buffer = buffer;
    }

    public DownloadJobs Jobs { get; }
    public byte[] Buffer { get; }

    public Stream GetStream(DownloadChunk chunk, IFileSystem fileSystem)
    {
        Stream stream;
        if (!_streams.TryGetValue(chunk.Entry.DestinationFile, out stream))
        {
            fileSystem.CreateDirectory(FilePath.Create(chunk.Entry.DestinationFolder));
            stream = fileSystem.GetFileStream(FilePath.Create(chunk.Entry.DestinationFile), FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
            // A longer file left from before would fail the size check.
            stream.SetLength(chunk.Entry.Definition.Size);
            _streams.Add(chunk.Entry.DestinationFile, stream);
        }
        return stream;
    }

    public void Dispose()
    {
        foreach (var stream in _streams.Values)
        {
            stream.Dispose();
        }
        _streams.Clear();
    }
}

public static class DownloaderHelper
{
    /// <summary>
    /// Server certificate check for every request; DownloadData uses it too.
    /// </summary>
    public static bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
        return errors == SslPolicyErrors.None;
    }

    public static HttpWebRequest CreateRequest(string url, IWebProxy proxy, NetworkCredential credentials)
    {
        var request = (HttpWebRequest)WebRequest.Create(url);
        request.Proxy = proxy;
        request.Credentials = credentials;
        return request;
    }

    public static HttpWebRequest CreateRequest(string url, long start, long end, IWebProxy proxy, NetworkCredential credentials)
    {
        var request = CreateRequest(url, proxy, credentials);
        request.AddRange(start, end);
        return request;
    }

    public static HttpWebResponse GetResponse(HttpWebRequest request)
    {
        return (HttpWebResponse)request.GetResponse();
    }

    /// <summary>
    /// True when every entry's file is there with its definition's size and (when given) SHA-1 hash.
    /// </summary>
    public static bool ValidateDownloads(List<DownloadEntry> entries, IFileSystem fileSystem, ILogger logger, out List<DownloadEntry> invalidEntries)
    {
        invalidEntries = new List<DownloadEntry>();
        foreach (var entry in entries)
        {
            var path = FilePath.Create(entry.DestinationFile);
            if (!fileSystem.FileExists(path))
            {
                logger.Warning("Missing downloaded file: " + entry.DestinationFile);
                invalidEntries.Add(entry);
                continue;
            }

            using (var stream = fileSystem.GetFileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (stream.Length != entry.Definition.Size)
                {
                    logger.Warning(string.Format("Wrong size of {0}: {1} instead of {2}", entry.DestinationFile, stream.Length, entry.Definition.Size));
                    invalidEntries.Add(entry);
                    continue;
                }

                if (!string.IsNullOrEmpty(entry.Definition.Hash))
                {
                    var hash = Convert.ToHexString(SHA1.HashData(stream)).ToLowerInvariant();
                    if (hash != entry.Definition.Hash)
                    {
                        logger.Warning(string.Format("Wrong hash of {0}: {1} instead of {2}", entry.DestinationFile, hash, entry.Definition.Hash));
                        invalidEntries.Add(entry);
                    }
                }
            }
        }
        return invalidEntries.Count == 0;
    }
}

public interface IDownloadMetrics
{
    long DownloadedBytes { get; }
    long DownloadSpeed { get; }
    string FormattedDownloadSpeed { get; }
    void IncreaseDownloadedBytes(int bytes);
    void Refresh();
    void Reset();
}

/// <summary>
/// Bytes downloaded and the speed since the previous <see cref="Refresh"/>, in bytes per second.
/// </summary>
public class DownloadMetrics : IDownloadMetrics
{
    private readonly IThreadsMonitor _threadsMonitor;
    private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
    private long _downloadedBytes;
    private long _bytesAtRefresh;
    private long _downloadSpeed;

    public DownloadMetrics(IThreadsMonitor threadsMonitor)
    {
        _threadsMonitor = threadsMonitor;
    }

    public long DownloadedBytes => Interlocked.Read(ref _downloadedBytes);

    public long DownloadSpeed => _downloadSpeed;

    public string FormattedDownloadSpeed
    {
        get
        {
            string[] units = { "B/s", "KB/s", "MB/s", "GB/s" };
            double speed = _downloadSpeed;
            var unit = 0;
            while (speed >= 1024 && unit < units.Length - 1)
            {
                speed /= 1024;
                unit++;
            }
            return speed.ToString("0.##", CultureInfo.InvariantCulture) + " " + units[unit];
        }
    }

    public void IncreaseDownloadedBytes(int bytes)
    {
        Interlocked.Add(ref _downloadedBytes, bytes);
    }

    /// <summary>
    /// Speed over the time since the last refresh; 0 when no download thread runs.
    /// </summary>
    public void Refresh()
    {
        var bytes = DownloadedBytes;
        var seconds = _stopwatch.Elapsed.TotalSeconds;
        _downloadSpeed = _threadsMonitor.ActiveThreads == 0 || seconds <= 0 ? 0 : (long)((bytes - _bytesAtRefresh) / seconds);
        _bytesAtRefresh = bytes;
        _stopwatch.Restart();
    }

    public void Reset()
    {
        Interlocked.Exchange(ref _downloadedBytes, 0);
        _bytesAtRefresh = 0;
        _downloadSpeed = 0;
        _stopwatch.Restart();
    }
}

public interface IThreadsMonitor
{
    int ActiveThreads { get; }
}

/// <summary>
/// Watches the downloader's worker tasks.
/// </summary>
public class ThreadsMonitor : IThreadsMonitor
{
    private readonly Task[] _tasks;

    public ThreadsMonitor(Task[] tasks)
    {
        _tasks = tasks;
    }

    public int ActiveThreads => _tasks.Count(t => t != null && !t.IsCompleted);
}

public partial class ChunkedDownloader
{
    /// <summary>
    /// Checks inside a chunk download; a failed one throws and so counts as a failed try.
    /// Nested, so that it does not hide the test framework's Assert from the tests.
    /// </summary>
    private static class Assert
    {
        public static void NotNull(object value, string message)
        {
            True(value != null, message);
        }

        public static void True(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }
    }
}
