using System.IO;
using System.Linq;

namespace Launcher.Core
{
    /// <summary>
    /// Checks whether the game needs a repair: a local game file that differs (size or hash) from
    /// the current build's definition, or no current version at all.
    /// </summary>
    public class Repairer
    {
        private readonly UpdatingContext _context;

        public Repairer(UpdatingContext context)
        {
            _context = context;
        }

        public bool IsRepairNeeded()
        {
            IVersion currentVersion = Updater.GetCurrentVersion(_context);
            if (currentVersion == null)
            {
                return true;
            }

            var entry = new DownloadEntry(_context.Settings.GetRemoteBuildDefinitionUrl(currentVersion), null, null, null, null);
            BuildDefinition definition = ((ChunkedDownloader) _context.Downloader).DownloadJson<BuildDefinition>(entry, null);
            BuildDefinitionEntry[] broken = definition.Entries.Where(e => FileCheck.Differs(Path.Combine(_context.Settings.GetGamePath(), e.RelativePath), e.Size, e.Hash)).ToArray();
            foreach (BuildDefinitionEntry file in broken)
            {
                _context.Logger.Warning("Game file to repair: " + file.RelativePath);
            }
            return broken.Length > 0;
        }
    }
}
