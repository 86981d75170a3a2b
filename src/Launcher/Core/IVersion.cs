namespace Launcher.Core
{
    /// <summary>
    /// A build or patch version as the definitions hold it. Callers use only its text form
    /// (ToString) and its equality (Equals).
    /// </summary>
    public interface IVersion
    {
    }
}
