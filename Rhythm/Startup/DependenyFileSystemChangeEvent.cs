/*
 * Reports a change to a dependency file. ShouldRestart is a flag for handlers and is not acted on
 * here.
 */
using System.IO;
using Newtonsoft.Json;
using Rhythm.Diagnostics;
using Rhythm.Diagnostics.Trace;

namespace Rhythm.Startup
{
    /// <summary>
    /// 表示依赖项发生变动的事件。
    /// </summary>
	public class DependenyFileSystemChangeEvent : Event
    {
        public DependenyFileSystemChangeEvent()
		{ }

        public DependenyFileSystemChangeEvent(IEvent e) : base(e)
		{ }

		public FileSystemEventArgs FileSystemEventArgs
		{
			get;
			set;
		}

		public bool ShouldRestart
		{
			get;
			set;
		}

		public override string Message
		{
			get
			{
				// Without the file event args a fixed notice is returned; otherwise the full path
				// and the change type fill the template.
				var fs = FileSystemEventArgs;
				if (fs == null)
				{
					return "程序集发生变更，但是没有获得 FileSystemEventArgs 信息。";
				}
				return StringUtility.Format("程序集发生变更，{0} 被 {1}", fs.FullPath, fs.ChangeType.ToString());
			}
		}
	}
}
