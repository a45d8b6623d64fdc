/*
 * Describes an application-level event that carries the hosting application, the work context
 * (also stored as the base event's Context) and the current AppDomainEx. JsonIgnore keeps these
 * object graphs out of Newtonsoft serialization, so a serialized event keeps only plain values and
 * Message.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Rhythm.Reflection;
using Rhythm.Diagnostics.Trace;
using Rhythm.Web;

namespace Rhythm.Startup
{
    public class ApplicationEvent : Event
    {
		[DebuggerStepThrough]
        public ApplicationEvent(WorkContext wc, HttpApplication app)
        {
            Application = app;
            WorkContext = wc;
			Context = wc;
            AppDomain = AppDomainEx.CurrentDomain;
		}

        [JsonIgnore]
        public HttpApplication Application
		{
			get;
			set;
		}
        [JsonIgnore]
        public Microsoft.AspNetCore.Http.HttpContext HttpContext
		{
			get;
			set;
		}

        /// <summary>
        /// 当前请求是否为静态请求。
        /// </summary>
		public bool IsRequestStatic
		{ get; set; }

        [JsonIgnore]
        public WorkContext WorkContext
		{
			get;
			set;
		}
        [JsonIgnore]
        public AppDomainEx AppDomain
		{
			get;
			set;
		}
		string m_AppBaseDirectory;
		public string AppBaseDirectory
		{
			get
			{
				// This is read lazily from AppDomainEx.CurrentDomain, which StartupBase fills with
				// the content root. A value set here wins, and setting null makes the next read
				// load it again.
				if (m_AppBaseDirectory == null)
				{
					m_AppBaseDirectory = AppDomainEx.CurrentDomain.BaseDirectory;
				}
				return m_AppBaseDirectory;
			}
			set { m_AppBaseDirectory = value; }
		}

		public override string Message
		{
			get
			{
				return "HttpApplication " + this.GetType().Name;
			}
		}
	}
}
