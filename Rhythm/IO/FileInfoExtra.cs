/*
 * Wraps a FileInfo and computes its MD5 at most once, on a thread-pool task started by the first
 * request. The sync and async getters share that task. Later reads therefore return the first hash
 * even if the file has changed since.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Rhythm.IO
{
    /// <summary>
    /// A file that keeps the MD5 it read first, so a later change of the file can be told.
    /// </summary>
    public class FileInfoExtra
    {
        private readonly Lazy<Task<string>> md5;

        public FileInfoExtra(FileInfo file)
        {
            File = file;
            md5 = new Lazy<Task<string>>(() => Task.Run(() => FileUtility.GetMD5Code(file)));
        }

        public FileInfo File { get; }

        public string Name => File.Name;

        public string FullName => File.FullName;

        public FileInfo CopyTo(string destFileName, bool overwrite)
        {
            return File.CopyTo(destFileName, overwrite);
        }

        public string GetMD5Code()
        {
            // Blocks until the shared task ends. A read failure is rethrown as the original
            // exception, not as an AggregateException.
            return md5.Value.GetAwaiter().GetResult();
        }

        public Task<string> GetMD5CodeAsync()
        {
            return md5.Value;
        }

        /// <summary>
        /// Both conversions map null to null.
        /// </summary>
        public static explicit operator FileInfoExtra(FileInfo file)
        {
            return file == null ? null : new FileInfoExtra(file);
        }

        public static explicit operator FileInfo(FileInfoExtra file)
        {
            return file?.File;
        }
    }
}
