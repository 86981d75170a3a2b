/*
 * Downloads a list of entries by splitting them into byte-range chunks, which a pool of
 * long-running tasks takes from a shared queue, fetches with ranged HTTP requests and writes into
 * the destination files at each chunk's offset. Download clears any earlier cancel request and
 * calls DownloadEx. DownloadEx creates zero-size files directly, builds the queue, runs StartJobs
 * until every worker exits, then validates the files and recurses on the invalid ones. Cancel,
 * Pause and Resume only flip flags that the workers poll between chunks and while reading. A chunk
 * that runs out of retries sets the cancel flag, which stops every worker so the round ends and
 * validation decides what to fetch again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Launcher.Core;

public partial class ChunkedDownloader : IDownloader
{
    public event EventHandler DownloadComplete;

    private NetworkCredential _credentials;
    private IWebProxy _proxy;
    private IDownloadMetrics _metrics;
    private readonly IThreadsMonitor _threadsMonitor;
    private readonly IContext _context;
    private readonly DownloaderSettings _settings;

    /// <summary>
    /// Sized to the concurrency limit and shared with the threads monitor; slots are reused each
    /// round, so slots past the current worker count still hold earlier, finished tasks.
    /// </summary>
    private Task[] _tasks;
    /// <summary>
    /// Stops all workers; set by Cancel or by a chunk that exhausted its retries.
    /// </summary>
    private bool _isCanceled;
    /// <summary>
    /// Records only a user Cancel, so DownloadEx can tell it apart from a failure-triggered stop
    /// and still retry after the latter.
    /// </summary>
    private bool _isCancelRequested;
    private bool _isPaused;

    /// <summary>
    /// One lock object per destination path, so workers writing chunks of the same file never
    /// interleave one's seek with another's write.
    /// </summary>
    private readonly ConcurrentDictionary<string, object> _fileLocks = new ConcurrentDictionary<string, object>();

    public ChunkedDownloader(IContext context) : this(context, new DownloaderSettings())
    {
    }

    public ChunkedDownloader(IContext context, DownloaderSettings settings)
    {
        _context = context;
        _settings = settings;
        _tasks = new Task[settings.MaxConcurrentDownloads];
        _threadsMonitor = new ThreadsMonitor(_tasks);
        Metrics = new DownloadMetrics(ThreadsMonitor);
        ConfigureServicePoints();
    }

    public NetworkCredential Credentials
    {
        get { return _credentials; }
        set { _credentials = value; }
    }

    public IWebProxy Proxy
    {
        get { return _proxy; }
        set { _proxy = value; }
    }

    public IDownloadMetrics Metrics
    {
        get { return _metrics; }
        set { _metrics = value; }
    }

    public IThreadsMonitor ThreadsMonitor => _threadsMonitor;

    public bool IsCanceled => _isCanceled;
    public bool IsPaused => _isPaused;

    /// <summary>
    /// These are process-wide ServicePointManager settings, reapplied on every construction; the
    /// connection limit is raised so concurrent ranged requests are not held to the default
    /// per-host limit.
    /// </summary>
    private static void ConfigureServicePoints()
    {
        ServicePointManager.ServerCertificateValidationCallback = DownloaderHelper.ValidateCertificate;
        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        ServicePointManager.Expect100Continue = false;
        ServicePointManager.DefaultConnectionLimit = 1000;
        ServicePointManager.MaxServicePointIdleTime = 10000;
    }

    public void Cancel()
    {
        _isCancelRequested = true;
        _isCanceled = true;
    }

    public void Pause()
    {
        _isPaused = true;
    }

    public void Resume()
    {
        _isPaused = false;
    }

    /// <summary>
    /// Clearing the request lets the instance be reused after Cancel; the retry counter starts at
    /// zero.
    /// </summary>
    public void Download(List<DownloadEntry> entries, Action<DownloadEntry, int> onEntryStarted, Action<long> onChunkDownloaded, Action<DownloadEntry, int> onEntryCompleted)
    {
        _isCancelRequested = false;
        DownloadEx(entries, onEntryStarted, onChunkDownloaded, onEntryCompleted, 0);
    }

    public void Download(string remoteUrl, string destinationFolder)
    {
        Download(remoteUrl, destinationFolder, null);
    }

    /// <summary>
    /// A first request is made only to read the content length, which becomes the entry size; a
    /// size of zero makes it an empty file with no chunk requests.
    /// </summary>
    public void Download(string remoteUrl, string destinationFolder, Action<long> onChunkDownloaded)
    {
        var response = DownloaderHelper.GetResponse(DownloaderHelper.CreateRequest(remoteUrl, Proxy, Credentials));
        var size = response.ContentLength;
        response.Close();
        var destination = _context.FileSystem.CombinePath(destinationFolder, _context.FileSystem.GetFileName((FilePath)remoteUrl));

        var definition = new BuildDefinitionEntry
        {
            Size = size,
        };

        var entry = new DownloadEntry(remoteUrl, null, null, destination.FullPath, definition);
        var entries = new List<DownloadEntry>(1) { entry };

        _context.Logger.Info("Downloading single file: " + destination.FullPath);
        Download(entries, null, onChunkDownloaded, null);
    }

    /// <summary>
    /// Fetches the whole body in one request, without chunking, metrics or pause and cancel checks.
    /// </summary>
    public string DownloadString(DownloadEntry entry)
    {
        using (var webClient = new WebClient())
        {
            webClient.Credentials = Credentials;
            webClient.Proxy = Proxy;
            return webClient.DownloadString(entry.RemoteUrl);
        }
    }

    public T DownloadJson<T>(DownloadEntry entry, IDownloadProgress progress) where T : IJsonSerializable
    {
        var json = DownloadString(entry);
        // Activator.CreateInstance requires T to have a public parameterless constructor; the JSON
        // is then deserialized onto that instance.
        var instance = Activator.CreateInstance<T>();
        _context.Serializer.DeserializeOn<T>(instance, json);
        return instance;
    }

    private void DownloadEx(List<DownloadEntry> entries, Action<DownloadEntry, int> onEntryStarted, Action<long> onChunkDownloaded, Action<DownloadEntry, int> onEntryCompleted, int retries)
    {
        // A retry starts the workers again after a chunk's failure stopped them, but not after Cancel.
        _isCanceled = _isCancelRequested;

        if (entries == null || entries.Count == 0)
        {
            return;
        }

        var callbacks = new DownloadCallbacks(onEntryStarted, onEntryCompleted, onChunkDownloaded);

        // Zero-size entries get their file created here, with start and completion callbacks fired
        // at once using the current retry count.
        HandleEmptyFiles(entries, callbacks, retries);

        var jobs = new DownloadJobs
        {
            Callbacks = callbacks,
            Queue = JobQueueBuilder.Build(entries, _settings),
            RetryCount = retries,
        };

        StartJobs(jobs);

        List<DownloadEntry> invalidEntries;
        if (!DownloaderHelper.ValidateDownloads(entries, _context.FileSystem, _context.Logger, out invalidEntries))
        {
            // The first call passes 0, so rounds with retries 0 through 5 can run, six in all,
            // before the exception reports retries as 5.
            if (retries < 5)
            {
                _context.Logger.Warning(string.Format("Re-downloading invalid files - attempt {0}", retries + 1));
                DownloadEx(invalidEntries, onEntryStarted, onChunkDownloaded, onEntryCompleted, retries + 1);
                return;
            }

            _context.Logger.Warning("Failed to download all files correctly");
            throw new WebException(string.Format("Failed to download [{0}] files after [{1}] retries", invalidEntries.Count, retries));
        }
    }

    private void HandleEmptyFiles(List<DownloadEntry> entries, DownloadCallbacks callbacks, int retries)
    {
        foreach (var entry in entries)
        {
            if (entry.Definition.Size == 0)
            {
                callbacks.OnEntryStarted?.Invoke(entry, retries);
                CreateEmptyFile(entry);
                callbacks.OnEntryCompleted?.Invoke(entry, retries);
            }
        }
    }

    private void CreateEmptyFile(DownloadEntry entry)
    {
        _context.FileSystem.CreateDirectory((FilePath)entry.DestinationFolder);

        // Deleting first ensures a leftover file with content is replaced by a truly empty one.
        if (_context.FileSystem.FileExists((FilePath)entry.DestinationFile))
        {
            _context.FileSystem.DeleteFile((FilePath)entry.DestinationFile);
        }

        using (_context.FileSystem.CreateFile((FilePath)entry.DestinationFile))
        {
        }
    }

    private void StartJobs(DownloadJobs jobs)
    {
        var jobsCount = jobs.Queue.Count;
        // Never starts more workers than chunks: with a limit of 8 and 3 chunks, 3 tasks run.
        var workerThreads = Math.Min(_settings.MaxConcurrentDownloads, jobsCount);

        var stopwatch = new Stopwatch();
        stopwatch.Restart();

        for (var i = 0; i < workerThreads; i++)
        {
            _tasks[i] = Task.Factory.StartNew(ProcessJob, jobs, TaskCreationOptions.LongRunning);
        }

        // Blocks the caller until every worker has left its loop.
        Task.WaitAll(_tasks.Where(t => t != null).ToArray());

        stopwatch.Stop();

        _context.Logger.Info(string.Format("Downloaded and stored on disk [{0}/{1}] chunks in [{2}s] on [{3}] threads.",
            jobsCount - jobs.Queue.Count, jobsCount, stopwatch.Elapsed.TotalSeconds, workerThreads));

        if (_isCanceled)
        {
            _context.Logger.Info("Download canceled.");
        }
        else
        {
            // Raised at the end of every round that was not canceled, so each retry round raises
            // it again.
            DownloadComplete?.Invoke(this, null);
        }

        Metrics.Reset();
    }

    private void ProcessJob(object state)
    {
        var jobs = (DownloadJobs) state;
        // Each worker owns its buffer; it must hold a whole chunk, since DownloadChunk reads the
        // full range into it from offset 0.
        var worker = new DownloadWorker(jobs, new byte[_settings.BufferSize]);

        while (true)
        {
            if (_isCanceled || jobs.Queue.IsEmpty)
            {
                break;
            }

            // A paused worker holds no chunk and polls every 150 ms; a chunk already being read is
            // not interrupted.
            if (_isPaused)
            {
                Thread.Sleep(150);
                continue;
            }

            JobQueueBuilder.Job job;
            // Another worker can take the last item between the emptiness check and this call, so
            // a failed dequeue just loops back to the checks.
            if (!jobs.Queue.TryDequeue(out job))
                continue;

            if (job.IsFirstChunk)
            {
                jobs.Callbacks.OnEntryStarted?.Invoke(job.Chunk.Entry, jobs.RetryCount);
            }

            try
            {
                var bytesRead = DownloadChunk(worker, job.Chunk);

                // Negative only when cancellation was seen before the request; the chunk goes back
                // on the queue, and the next pass exits.
                if (bytesRead < 0)
                {
                    jobs.Queue.Enqueue(job.Chunk);
                    continue;
                }

                WriteChunk(worker, job.Chunk, bytesRead);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the chunk is not re-queued and the worker
                // continues with the next job.
                _context.Logger.Error(ex, "ChunkedDownloader raised an error during the main loop:");
            }

            if (job.IsLastChunk)
            {
                jobs.Callbacks.OnEntryCompleted?.Invoke(job.Chunk.Entry, jobs.RetryCount);
            }
        }

        worker.Dispose();
    }

    private long DownloadChunk(DownloadWorker worker, DownloadChunk chunk)
    {
        var jobs = worker.Jobs;
        var buffer = worker.Buffer;

        var tries = 0;
        // Each chunk gets up to MaxDownloadRetries attempts, each with a fresh ranged request.
        while (tries < _settings.MaxDownloadRetries)
        {
            if (_isCanceled)
            {
                return -1L;
            }

            HttpWebResponse response = null;
            Array.Clear(buffer, 0, buffer.Length);

            try
            {
                response = DownloaderHelper.GetResponse(DownloaderHelper.CreateRequest(chunk.Entry.RemoteUrl, chunk.Start, chunk.End, Proxy, Credentials));
                var stream = response.GetResponseStream();
                Assert.NotNull(stream, "The response stream for " + chunk.Entry.RemoteUrl + " is not valid.");

                var size = chunk.Size;
                // The chunk length is narrowed to int, so a chunk must fit in an int and in the
                // buffer.
                var bytesLeft = (int) size;
                var bytesReadTotal = 0;

                int bytesRead;
                // Reading at the running offset with a shrinking count never reads past the chunk;
                // a stream that ends early leaves the total short.
                while ((bytesRead = stream.Read(buffer, bytesReadTotal, bytesLeft)) > 0)
                {
                    if (_isCanceled)
                        break;

                    bytesLeft -= bytesRead;
                    bytesReadTotal += bytesRead;

                    Metrics.IncreaseDownloadedBytes(bytesRead);
                    jobs.Callbacks.OnChunkDownloaded?.Invoke(bytesRead);
                }

                // Catches short reads, including reads cut off by cancellation.
                Assert.True(bytesReadTotal == size,
                    string.Format(
                        "The read operation from the resource {0} has an unexpected size. Expected: {1} - Actual: {2}",
                        chunk.Entry.RemoteUrl, size, bytesReadTotal));

                return bytesReadTotal;
            }
            catch (Exception ex)
            {
                tries++;
                if (tries >= _settings.MaxDownloadRetries)
                {
                    // Stopping every worker ends the round so validation can schedule the failed
                    // file for another round.
                    _isCanceled = true;
                    throw new WebException(string.Format("Tried to download [{0}] for [{1}] times, but failed. Reason: {2} - {3}",
                        chunk.Entry.RemoteUrl, tries, ex.Message, ex.StackTrace));
                }

                // Backoff grows linearly: with a 500 ms delay, the waits after failures one and
                // two are 1000 ms and 1500 ms.
                Thread.Sleep(_settings.DelayForRetryMilliseconds + _settings.DelayForRetryMilliseconds * tries);
            }
            finally
            {
                // Runs on success, failure and early return, so each attempt's connection is
                // released.
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        // Reached only when MaxDownloadRetries is zero or less, because the loop body otherwise
        // returns or throws.
        throw new WebException(string.Format("Tried to download [{0}] for [{1}] times, but failed.", chunk.Entry.RemoteUrl, tries));
    }

    private void WriteChunk(DownloadWorker worker, DownloadChunk chunk, long size)
    {
        // GetOrAdd gives every worker the same lock object for a given path.
        lock (_fileLocks.GetOrAdd(chunk.Entry.DestinationFile, _ => new object()))
        {
            var stream = worker.GetStream(chunk, _context.FileSystem);
            // Seeking to the chunk's start lets chunks of one file arrive and be written in any
            // order.
            stream.Seek(chunk.Start, SeekOrigin.Begin);
            stream.Write(worker.Buffer, 0, (int) size);
        }
    }
}
