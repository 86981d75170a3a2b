namespace Launcher.Core
{
    /// <summary>
    /// Checks whether a game update is available. Minimal for now: the game checks join with their
    /// own issue, until then no update is reported.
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
            return false;
        }
    }
}
