using System;
using System.IO;
using System.Security.Cryptography;

namespace Launcher.Core
{
    /// <summary>
    /// Compares a local file with a definition's entry: missing, another size, or another SHA-1.
    /// </summary>
    internal static class FileCheck
    {
        public static bool Differs(string path, long size, string hash)
        {
            var file = new FileInfo(path);
            if (!file.Exists || file.Length != size)
            {
                return true;
            }
            using (FileStream stream = file.OpenRead())
            {
                return !string.Equals(Convert.ToHexString(SHA1.HashData(stream)), hash, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
