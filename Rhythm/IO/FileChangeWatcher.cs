using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Rhythm.IO
{
    /// <summary>
    /// Raises Changed when a watched file is changed, created or renamed into place. Events for
    /// the same path that come within a short quiet time are merged, so one save raises Changed
    /// once, with the last event seen. Changed is raised on a thread-pool thread.
    /// </summary>
    public class FileChangeWatcher : IDisposable
    {
        private const int QuietMilliseconds = 100;

        private readonly FileSystemWatcher watcher;
        private readonly Timer timer;
        private readonly Dictionary<string, FileSystemEventArgs> pending = new Dictionary<string, FileSystemEventArgs>();
        private bool disposed;

        public event FileSystemEventHandler Changed;

        public FileChangeWatcher(string file)
            : this(new FileInfo(file ?? throw new ArgumentNullException(nameof(file))).Directory, Path.GetFileName(file))
        {
        }

        /// <summary>
        /// Watches the files of dir that match filter, such as "*.dll"; subdirectories are not
        /// watched. Nothing is raised before Start.
        /// </summary>
        public FileChangeWatcher(DirectoryInfo dir, string filter)
        {
            if (dir == null)
                throw new ArgumentNullException(nameof(dir));

            watcher = new FileSystemWatcher(dir.FullName, filter ?? "*")
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.CreationTime
            };
            watcher.Changed += OnFileSystemEvent;
            watcher.Created += OnFileSystemEvent;
            watcher.Renamed += OnFileSystemEvent;

            timer = new Timer(OnQuiet);
        }

        /// <summary>
        /// Started watchers are kept alive until disposed, since callers often hold no reference
        /// to them and the system watcher holds its owner only weakly.
        /// </summary>
        private static readonly HashSet<FileChangeWatcher> started = new HashSet<FileChangeWatcher>();

        public void Start()
        {
            lock (started)
            {
                started.Add(this);
            }
            watcher.EnableRaisingEvents = true;
        }

        private void OnFileSystemEvent(object sender, FileSystemEventArgs e)
        {
            lock (pending)
            {
                if (disposed)
                    return;

                pending[e.FullPath] = e;
                timer.Change(QuietMilliseconds, Timeout.Infinite);
            }
        }

        private void OnQuiet(object state)
        {
            FileSystemEventArgs[] changes;
            lock (pending)
            {
                if (disposed)
                    return;

                changes = pending.Values.ToArray();
                pending.Clear();
            }

            var handler = Changed;
            if (handler == null)
                return;

            foreach (var change in changes)
            {
                foreach (FileSystemEventHandler h in handler.GetInvocationList())
                {
                    // A failing handler must not stop the others or end the process, since this
                    // runs on a timer thread.
                    try
                    {
                        h(this, change);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (pending)
            {
                if (disposed)
                    return;

                disposed = true;
                pending.Clear();
            }

            lock (started)
            {
                started.Remove(this);
            }
            watcher.EnableRaisingEvents = false;
            watcher.Dispose();
            timer.Dispose();
        }
    }
}
