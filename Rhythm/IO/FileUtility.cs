using System;
using System.IO;
using System.Security.Cryptography;

namespace Rhythm.IO
{
    public static class FileUtility
    {
        /// <summary>
        /// Whether file names of this system ignore case.
        /// </summary>
        public static bool IsDriveIgnoreCase { get; } = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS();

        public static string GetMD5Code(FileInfo file)
        {
            return GetMD5Code(file.FullName);
        }

        /// <summary>
        /// The MD5 of the file's bytes as lowercase hex.
        /// </summary>
        public static string GetMD5Code(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                return Convert.ToHexString(MD5.HashData(stream)).ToLowerInvariant();
            }
        }

        /// <summary>
        /// The full path with '/' separators, lowercased where file names ignore case.
        /// </summary>
        public static string FormatPath(this string path)
        {
            var full = Path.GetFullPath(path).Replace('\\', '/');
            return IsDriveIgnoreCase ? full.ToLowerInvariant() : full;
        }
    }
}
