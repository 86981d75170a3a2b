using System;
using System.IO;

namespace Launcher.Core
{
    /// <summary>
    /// Checks whether a game update is available: the remote builds index's last build against the
    /// local current version.
    /// </summary>
    public class Updater
    {
        private readonly UpdatingContext _context;

        public Updater(UpdatingContext context)
        {
            _context = context;
        }

        public bool IsUpdateAvailable()
        {
            var entry = new DownloadEntry(_context.Settings.GetRemoteBuildsIndexUrl(), null, null, null, null);
            IVersion lastBuild = ((ChunkedDownloader) _context.Downloader).DownloadJson<BuildsIndex>(entry, null).GetLastBuild();
            IVersion currentVersion = GetCurrentVersion(_context);
            _context.Logger.Info("Last build: " + lastBuild + ", current version: " + currentVersion);
            return lastBuild != null && !lastBuild.Equals(currentVersion);
        }

        /// <summary>
        /// The version in the local version file, or null when there is none.
        /// </summary>
        internal static IVersion GetCurrentVersion(UpdatingContext context)
        {
            string path = context.Settings.GetVersionFilePath();
            if (!File.Exists(path))
            {
                context.Logger.Warning("No current version found. A full repair may be required.");
                return null;
            }
            return new Versioning.Version(File.ReadAllText(path));
        }
    }
}
