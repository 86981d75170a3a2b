/*
 * Decides whether the launcher's files differ from the remote updater definition and brings them
 * in line, all through the shared context: its settings for paths and URLs, its logger, its
 * optional progress tracker and SetDirty for each file touched. IsUpdateAvailable and Perform each
 * download the definition and hash the local files again. Perform tries the safe-mode archive
 * first when the setting asks for it. Otherwise it removes files, then downloads the changed ones,
 * and only afterwards applies their attributes and write times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Launcher.Core
{
    /// <summary>
    /// The launcher's own update step. It reads the remote updater definition, downloads the
    /// launcher files that differ from the local ones (size or hash) into place with their
    /// attributes and last write time, removes the files the definition deletes, and marks them
    /// as replaced. In safe mode it unpacks the safe-mode archive into the root instead, and falls
    /// back on the normal update when the safe-mode files can't be had.
    /// </summary>
    public class PatcherUpdater : IUpdateStep
    {
        private readonly UpdatingContext _context;

        public PatcherUpdater(UpdatingContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The cast throws when the context holds another downloader type, so each download here
        /// needs a ChunkedDownloader.
        /// </summary>
        private ChunkedDownloader Downloader => (ChunkedDownloader) _context.Downloader;

        public bool IsUpdateAvailable()
        {
            UpdaterDefinition definition = DownloadDefinition();
            return GetChangedEntries(definition).Count > 0 || GetRemovedEntries(definition).Count > 0;
        }

        public void Perform()
        {
            // A successful safe-mode run returns at once and skips the definition check; a false
            // result falls through to the normal update below.
            if (_context.Settings.PatcherUpdaterSafeMode)
            {
                _context.Logger.Info("Launcher update SAFE MODE: ENABLED");
                if (TryPerformSafeMode())
                {
                    return;
                }
            }

            UpdaterDefinition definition = DownloadDefinition();
            List<UpdaterDefinitionEntry> changed = GetChangedEntries(definition);
            List<UpdaterDefinitionEntry> removed = GetRemovedEntries(definition);
            _context.Logger.Info("Launcher files to update: " + changed.Count + ", to remove: " + removed.Count);

            // Removals run before the early return, so a definition that only deletes files still
            // takes effect.
            foreach (UpdaterDefinitionEntry entry in removed)
            {
                File.Delete(GetLocalPath(entry));
                // The normal path passes null to SetDirty, while the safe-mode path passes its
                // definition.
                _context.SetDirty(entry.RelativePath, null);
            }
            if (changed.Count == 0)
            {
                return;
            }

            var entries = new List<DownloadEntry>();
            foreach (UpdaterDefinitionEntry entry in changed)
            {
                string destination = GetLocalPath(entry);
                // The old file is deleted before the download; if the download then throws, the
                // file stays absent until a later run.
                if (File.Exists(destination))
                {
                    File.Delete(destination);
                }
                // Only the path, size and hash are carried over; attributes and write time are
                // applied after the download.
                var definitionEntry = new BuildDefinitionEntry { RelativePath = entry.RelativePath, Size = entry.Size, Hash = entry.Hash };
                entries.Add(new DownloadEntry(_context.Settings.GetRemoteUpdaterFileUrl(entry.RelativePath), entry.RelativePath, null, destination, definitionEntry));
            }

            // The total is the sum of the changed sizes, so entries of 100 and 300 bytes give 400.
            // Without a tracker, nothing is reported.
            _context.ProgressTracker?.Start(changed.Sum(e => e.Size), "Downloading launcher files");
            Downloader.Download(entries, null, bytes => _context.ProgressTracker?.Report(bytes), null);

            foreach (UpdaterDefinitionEntry entry in changed)
            {
                string destination = GetLocalPath(entry);
                // Zero attributes and a default DateTime are treated as unset and skipped.
                if (entry.Attributes != 0)
                {
                    File.SetAttributes(destination, entry.Attributes);
                }
                if (entry.LastWriting != default(DateTime))
                {
                    File.SetLastWriteTime(destination, entry.LastWriting);
                }
                _context.SetDirty(entry.RelativePath, null);
            }
        }

        /// <summary>
        /// Downloads the safe-mode definition and its archive and unpacks the archive into the root;
        /// false when either can't be downloaded.
        /// </summary>
        private bool TryPerformSafeMode()
        {
            UpdaterSafeModeDefinition definition;
            try
            {
                var entry = new DownloadEntry(_context.Settings.GetRemoteUpdaterSafeModeIndexUrl(), null, null, null, null);
                definition = Downloader.DownloadJson<UpdaterSafeModeDefinition>(entry, null);
            }
            catch (Exception e)
            {
                _context.Logger.Warning("Cannot download the updater safe mode INDEX. Falling back on normal self-update process. " + e.Message);
                return false;
            }

            string tempPath = _context.Settings.GetUpdaterSafeModeTempPath();
            try
            {
                Downloader.Download(_context.Settings.GetRemoteUpdaterSafeModeArchiveUrl(definition.ArchiveName), tempPath);
            }
            catch (Exception e)
            {
                _context.Logger.Warning("Cannot download the updater safe mode ARCHIVE. Falling back on normal self-update process. " + e.Message);
                return false;
            }

            // The archive is opened by the last segment of ArchiveName inside the temp folder, so
            // "packs/safe.zip" becomes UpdaterSafeMode/safe.zip. Errors from here on are not
            // caught, so they leave the temp folder in place and propagate out of Perform.
            using (ZipArchive archive = ZipFile.OpenRead(Path.Combine(tempPath, Path.GetFileName(definition.ArchiveName))))
            {
                archive.ExtractToDirectory(_context.Settings.RootPath, true);
                // Entries with an empty Name are folder entries, so only files are marked.
                foreach (ZipArchiveEntry file in archive.Entries.Where(e => e.Name.Length > 0))
                {
                    _context.SetDirty(file.FullName, definition);
                }
            }
            Directory.Delete(tempPath, true);
            _context.Logger.Info("Launcher update SAFE MODE: COMPLETED");
            return true;
        }

        private UpdaterDefinition DownloadDefinition()
        {
            var entry = new DownloadEntry(_context.Settings.GetRemoteUpdaterDefinitionUrl(), null, null, null, null);
            return Downloader.DownloadJson<UpdaterDefinition>(entry, null);
        }

        private string GetLocalPath(UpdaterDefinitionEntry entry)
        {
            return Path.Combine(_context.Settings.RootPath, entry.RelativePath);
        }

        private List<UpdaterDefinitionEntry> GetChangedEntries(UpdaterDefinition definition)
        {
            // Add and Update are treated alike. Either one counts when its file is missing, has
            // another size or has another SHA-1.
            return definition.Entries.Where(e => e.Operation != PatchOperation.Delete && FileCheck.Differs(GetLocalPath(e), e.Size, e.Hash)).ToList();
        }

        private List<UpdaterDefinitionEntry> GetRemovedEntries(UpdaterDefinition definition)
        {
            // A Delete entry counts only while its file still exists, so a repeated run finds
            // nothing to remove.
            return definition.Entries.Where(e => e.Operation == PatchOperation.Delete && File.Exists(GetLocalPath(e))).ToList();
        }
    }
}
