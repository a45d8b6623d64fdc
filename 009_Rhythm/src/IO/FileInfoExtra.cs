using System.IO;
using System.Threading.Tasks;

namespace Rhythm.IO
{
    /// <summary>
    /// A file that keeps the MD5 it read first, so a later change of the file can be told.
    /// </summary>
    public class FileInfoExtra
    {
        private readonly Task<string> md5;

        /// <summary>
        /// The hash is read as soon as the file is seen, so it is the content of that moment.
        /// </summary>
        public FileInfoExtra(FileInfo file)
        {
            File = file;
            md5 = Task.Run(() => FileUtility.GetMD5Code(file));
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
            return md5.GetAwaiter().GetResult();
        }

        public Task<string> GetMD5CodeAsync()
        {
            return md5;
        }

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
