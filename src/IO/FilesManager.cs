using System;
using System.IO;

namespace Launcher.Core.IO
{
    /// <summary>
    /// File and folder helpers of the updaters.
    /// </summary>
    public static class FilesManager
    {
        /// <summary>
        /// Forward slashes only and no trailing separator, so paths built from it compare alike.
        /// </summary>
        public static string SanitizePath(string path)
        {
            string sanitized = path.Replace('\\', '/');
            return sanitized.Length > 1 ? sanitized.TrimEnd('/') : sanitized;
        }

        /// <summary>
        /// Tries to create and delete a file in the folder; false when that fails, unless
        /// throwIfFails asks for the exception.
        /// </summary>
        public static bool IsDirectoryWritable(string path, bool throwIfFails)
        {
            try
            {
                string probe = Path.Combine(path, Path.GetRandomFileName());
                using (File.Create(probe, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                if (throwIfFails)
                {
                    throw;
                }
                return false;
            }
        }
    }
}
