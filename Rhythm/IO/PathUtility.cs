using System;
using System.IO;

namespace Rhythm.IO
{
    public static class PathUtility
    {
        /// <summary>
        /// "~/a.txt" and relative paths are resolved under AppDomainEx.CurrentDomain.BaseDirectory,
        /// or under the process base directory while that is not set. A rooted path is returned
        /// unchanged.
        /// </summary>
        public static string MapToAbsolutePath(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            if (path.StartsWith("~", StringComparison.Ordinal))
                path = path.Substring(1).TrimStart('/', '\\');
            else if (Path.IsPathRooted(path))
                return path;

            string baseDirectory = AppDomainEx.CurrentDomain?.BaseDirectory ?? AppDomain.CurrentDomain.BaseDirectory;
            return Path.GetFullPath(Path.Combine(baseDirectory, path));
        }
    }
}
