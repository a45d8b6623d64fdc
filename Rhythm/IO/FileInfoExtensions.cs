using System.IO;
using System.Text;

namespace Rhythm.IO
{
    public static class FileInfoExtensions
    {
        /// <summary>
        /// Reads the whole file as UTF-8; a byte order mark of another encoding still wins.
        /// </summary>
        public static string ReadAllText(this FileInfo file)
        {
            return File.ReadAllText(file.FullName, Encoding.UTF8);
        }
    }
}
