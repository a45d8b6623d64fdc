/*
 * Records MD5 codes for a batch of files and later tells whether a file on disk still has the
 * recorded code. One of the AddRange overloads fills the map first, and AreEqual then looks up the
 * normalised path and hashes the file again. Each AddRange call replaces the whole map, so only
 * the latest batch is kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Rhythm.IO
{
    internal sealed class FileHashComparer
    {
        /// <summary>
        /// Maps each normalised path to its MD5 code. It stays null until the first AddRange call,
        /// so AreEqual needs an AddRange before it.
        /// </summary>
        private Dictionary<string, string> dic;

        public async Task AddRangeAsync(FileInfoExtra[] files)
        {
            if (dic == null)
                dic = new Dictionary<string, string>(files.Length + 10);
            else
                dic = new Dictionary<string, string>(10);
            // Each hash is awaited before the next file starts, so files are hashed one at a time.
            for (int i = 0; i < files.Length; i++)
            {
                FileInfoExtra file = files[i];
                string key = file.FullName.FormatPath();
                // A file that fails to hash is left out of the map, so AreEqual reports false for
                // it. Paths that normalise to the same key keep the last code.
                try
                {
                    dic[key] = await file.GetMD5CodeAsync();
                }
                catch (Exception)
                {

                }
            }
        }
        public void AddRange(FileInfo[] files)
        {
            if (dic == null)
                dic = new Dictionary<string, string>(files.Length + 10);
            else
                dic = new Dictionary<string, string>(10);
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo file = files[i];
                var key = file.FullName.FormatPath();
                try
                {
                    dic[key] = FileUtility.GetMD5Code(file);
                }
                catch (Exception)
                {
                }
            }
        }
        public void AddRange(List<string> files)
        {
            if (dic == null)
                dic = new Dictionary<string, string>(files.Count + 10);
            else
                dic = new Dictionary<string, string>(10);
            for (int i = 0; i < files.Count; i++)
            {
                var key = files[i].FormatPath();
                try
                {
                    dic[key] = FileUtility.GetMD5Code(files[i]);
                }
                catch (Exception)
                {

                }
            }
        }
        public bool AreEqual(string path)
        {
            var key = path.FormatPath();
            if (!dic.TryGetValue(key, out string md5Code)) return false;
            // Hashes the file again through the normalised key, not the raw path.
            var currentMd5Code = FileUtility.GetMD5Code(key);
            if (md5Code == currentMd5Code)
                return true;
            return false;

        }


    }
}
