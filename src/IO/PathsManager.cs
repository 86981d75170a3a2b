using System.IO;

namespace Launcher.Core.IO
{
    /// <summary>
    /// Builds the paths of the updaters.
    /// </summary>
    public static class PathsManager
    {
        public static string Combine(string a, string b)
        {
            return FilesManager.SanitizePath(Path.Combine(a, b));
        }
    }
}
