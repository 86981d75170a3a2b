using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Launcher.Core;
using Launcher.Core.Client;

/// <summary>
/// What an update run shares: its settings, messages, log, file system, serializer, downloader,
/// the runner of the registered steps and the files a step replaced (the context is then dirty).
/// </summary>
public abstract class UpdatingContextBase : IContext
{
    private readonly object _dirtyGate = new object();
    private readonly List<string> _dirtyFiles = new List<string>();
    private readonly List<object> _dirtyInfos = new List<object>();

    protected UpdatingContextBase()
    {
        Runner = new UpdateRunner(this);
        Downloader = new ChunkedDownloader(this);
    }

    public LauncherSettings Settings { get; set; }

    internal UpdatingContextStrings Localization { get; } = new UpdatingContextStrings();

    public ILogger Logger { get; private set; }

    public IFileSystem FileSystem { get; } = new FileSystem();

    public ISerializer Serializer { get; } = new JsonSerializer();

    public IDownloader Downloader { get; set; }

    public UpdateRunner Runner { get; }

    public ProgressTracker ProgressTracker { get; set; }

    public abstract IWebProxy Proxy { get; set; }

    public abstract NetworkCredential Credentials { get; set; }

    /// <summary>
    /// Opens the log (debug per the settings, so after the override is applied), gives the
    /// downloader the proxy and credentials, and starts clean.
    /// </summary>
    public void Initialize()
    {
        (Logger as IDisposable)?.Dispose();
        Logger = new Logger(FileSystem, Settings.GetLogFilePath(), Settings.DebugMode);
        if (Downloader is ChunkedDownloader chunkedDownloader)
        {
            chunkedDownloader.Proxy = Proxy;
            chunkedDownloader.Credentials = Credentials;
        }
        lock (_dirtyGate)
        {
            _dirtyFiles.Clear();
            _dirtyInfos.Clear();
        }
    }

    /// <summary>
    /// Reads the override file, when there is one, and hands the settings and the override to
    /// apply.
    /// </summary>
    public void OverrideSettings<T>(Action<LauncherSettings, T> apply) where T : SettingsOverride, new()
    {
        string path = Settings.GetSettingsOverridePath();
        if (!File.Exists(path))
        {
            return;
        }
        var settingsOverride = new T();
        settingsOverride.LoadFrom(JSONNode.Parse(File.ReadAllText(path)));
        apply(Settings, settingsOverride);
    }

    public void RegisterUpdateStep(IUpdateStep step)
    {
        Runner.Register(step);
    }

    /// <summary>
    /// Called by a step that replaced a file the running launcher uses; relatedInfo may name what
    /// to restart into.
    /// </summary>
    public void SetDirty(string file, object relatedInfo)
    {
        lock (_dirtyGate)
        {
            _dirtyFiles.Add(file);
            if (relatedInfo != null)
            {
                _dirtyInfos.Add(relatedInfo);
            }
        }
    }

    public bool IsDirty(out List<string> files, out List<object> relatedInfos)
    {
        lock (_dirtyGate)
        {
            files = new List<string>(_dirtyFiles);
            relatedInfos = new List<object>(_dirtyInfos);
        }
        return files.Count > 0;
    }
}
