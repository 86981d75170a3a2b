namespace Launcher.Core
{
    /// <summary>
    /// Checks whether the game needs a repair. Minimal for now: the game checks join with their
    /// own issue, until then no repair is reported.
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
            return false;
        }
    }
}
