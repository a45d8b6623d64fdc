using System.IO;

namespace Rhythm.IO
{
    public static class DirectoryUtility
    {
        /// <summary>
        /// The files of the folder that match the pattern; null when the folder does not exist.
        /// </summary>
        public static FileInfo[] GetFiles(string path, string pattern)
        {
            var directory = new DirectoryInfo(path);
            return directory.Exists ? directory.GetFiles(pattern) : null;
        }
    }
}
