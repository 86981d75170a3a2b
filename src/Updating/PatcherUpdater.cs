using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Launcher.Core
{
    /// <summary>
    /// The launcher's own update step. Minimal for now (the full step joins with its own issue):
    /// it reads the remote updater definition, downloads the launcher files whose hash differs
    /// from the local ones into place, with progress, and marks them as replaced.
    /// </summary>
    public class PatcherUpdater : IUpdateStep
    {
        private readonly UpdatingContext _context;

        public PatcherUpdater(UpdatingContext context)
        {
            _context = context;
        }

        public bool IsUpdateAvailable()
        {
            return GetChangedEntries(DownloadDefinition()).Count > 0;
        }

        public void Perform()
        {
            List<UpdaterDefinitionEntry> changed = GetChangedEntries(DownloadDefinition());
            _context.Logger.Info("Launcher files to update: " + changed.Count);
            if (changed.Count == 0)
            {
                return;
            }

            var entries = new List<DownloadEntry>();
            foreach (UpdaterDefinitionEntry entry in changed)
            {
                string destination = Path.Combine(_context.Settings.RootPath, entry.RelativePath);
                if (File.Exists(destination))
                {
                    File.Delete(destination);
                }
                var definition = new BuildDefinitionEntry { RelativePath = entry.RelativePath, Size = entry.Size, Hash = entry.Hash };
                entries.Add(new DownloadEntry(_context.Settings.GetRemoteUpdaterFileUrl(entry.RelativePath), entry.RelativePath, null, destination, definition));
            }

            _context.ProgressTracker?.Start(changed.Sum(e => e.Size), "Downloading launcher files");
            ((ChunkedDownloader) _context.Downloader).Download(entries, null, bytes => _context.ProgressTracker?.Report(bytes), null);

            foreach (UpdaterDefinitionEntry entry in changed)
            {
                _context.SetDirty(entry.RelativePath, null);
            }
        }

        private UpdaterDefinition DownloadDefinition()
        {
            var entry = new DownloadEntry(_context.Settings.GetRemoteUpdaterDefinitionUrl(), null, null, null, null);
            return ((ChunkedDownloader) _context.Downloader).DownloadJson<UpdaterDefinition>(entry, null);
        }

        private List<UpdaterDefinitionEntry> GetChangedEntries(UpdaterDefinition definition)
        {
            return definition.Entries.Where(e => GetLocalHash(Path.Combine(_context.Settings.RootPath, e.RelativePath)) != e.Hash).ToList();
        }

        private static string GetLocalHash(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return System.Convert.ToHexString(SHA1.HashData(stream)).ToLowerInvariant();
            }
        }
    }
}
