/*
 * Mirrors changed files from one folder into another. A FileChangeWatcher merges bursts of events
 * and reports them on a thread-pool thread. OnChanged then copies each file over any same-named
 * file in the target, creating the target folder when needed. Nothing is copied before Start, and
 * Dispose stops the watcher.
 */
using System;
using System.IO;

namespace Rhythm.IO
{
    /// <summary>
    /// Copies each file that changes in the source folder into the target folder.
    /// </summary>
    public class DirectoryFileSynchronizer : IDisposable
    {
        private readonly DirectoryInfo source;
        private readonly DirectoryInfo target;
        private readonly FileChangeWatcher watcher;

        public DirectoryFileSynchronizer(DirectoryInfo source, DirectoryInfo target, string filter)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            this.target = target ?? throw new ArgumentNullException(nameof(target));
            watcher = new FileChangeWatcher(source, filter);
            watcher.Changed += OnChanged;
        }

        public void Start()
        {
            watcher.Start();
        }

        protected virtual void OnChanged(object sender, FileSystemEventArgs e)
        {
            // Deletions are skipped, and so are files already gone by the time the merged event
            // fires.
            if (e.ChangeType == WatcherChangeTypes.Deleted || !File.Exists(e.FullPath))
            {
                return;
            }
            if (!target.Exists)
            {
                target.Create();
            }
            // Only the file name is kept, so every copy lands directly in the target folder.
            File.Copy(e.FullPath, Path.Combine(target.FullName, Path.GetFileName(e.FullPath)), true);
        }

        public void Dispose()
        {
            watcher.Dispose();
        }
    }
}
