/*
 * Holds a file's UTF-8 text and reloads it whenever a FileChangeWatcher reports a change, raising
 * Changed with the old and new text. The path is made absolute and read once in the constructor,
 * then the watcher is started. Setting Content also raises Changed, labelled "set". Dispose stops
 * the watcher and clears the text.
 */
using System;
using System.IO;
using System.Text;
using Rhythm.IO;

namespace Rhythm.Text
{
    [System.Diagnostics.DebuggerDisplay("content = {content}")]
    public class FileBasedVolatileString : IStringContent, IDisposable
    {
        private FileChangeWatcher warcher;
        protected Func<string> func;

        protected string content;

        public event EventHandler<StringContentChangedEventArgs> Changed;


        public string Content
        {
            get => this.content;
            set
            {
                string old = this.content;

                this.content = value;

                if (Changed != null)
                    Changed(this, new StringContentChangedEventArgs()
                    {
                        ChangedBy = "set",
                        OldContent = old,
                        NewContent = value
                    });
            }
        }

        public FileBasedVolatileString(string file)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));

            var absFile = PathUtility.MapToAbsolutePath(file);

            // Read runs before the watcher exists, so a missing or unreadable file throws from the
            // constructor and no watcher is created.
            this.content = Read(absFile);

            warcher = new FileChangeWatcher(absFile);
            warcher.Changed += (sender, ev) =>
            {
                var eh = Changed;

                string old = content;

                // A failed reload keeps the previous content and raises no event, since the
                // assignment never happens.
                try
                {
                    content = Read(absFile);
                }
                catch (Exception)
                {
                    return;
                }

                if (eh != null)
                    eh(this, new StringContentChangedEventArgs()
                    {
                        ChangedBy = "fileSystemChange:" + ev.ChangeType.ToString(),
                        OldContent = old,
                        NewContent = content
                    });
            };

            warcher.Start();
        }

        public static FileBasedVolatileString FromFile(string path)
        {
            return new FileBasedVolatileString(path);
        }

        protected static string Read(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        #region IDisposable Support

        ~FileBasedVolatileString()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The finalizer and Dispose share this path; once the watcher is nulled, later calls do
        /// nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (warcher != null)
            {
                warcher.Dispose();
                this.warcher = null;
                this.content = null;
            }
        }

        #endregion
    }
}
