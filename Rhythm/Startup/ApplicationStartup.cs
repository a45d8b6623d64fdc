/*
 * Runs startup in two phases that share static state. PreStart, called from ConfigureServices,
 * sets up logging, error display, exception handling, the IoC container, localization and modules,
 * then binds the event and command buses to the framework and module assemblies; PreStartFail
 * records any failing step in the shared status. RaiseStartup, called from Configure, waits on a
 * semaphore that pre-start releases on success or failure, rethrows any recorded failure,
 * dispatches the pre-startup and startup commands and closes the status timing.
 * PreLoadAssemblyAsync is a separate background warm-up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Mime;
using System.Reflection;
using System.Resources;
using System.IO;
using Newtonsoft.Json;
using Rhythm;
using Rhythm.Diagnostics;
using Rhythm.Globalization;
using Rhythm.IO;
using Rhythm.Configuration;
using Rhythm.Reflection;
using Rhythm.ErrorHandling;
using Rhythm.Collections;
using Rhythm.Transforms;
using Rhythm.Data;
using Rhythm.Logging;
using Rhythm.ViewEngines.Razor;
using Rhythm.Security.Management;
using Rhythm.Services;
using Rhythm.EventSourcing;
using Rhythm.Modular;
using NHibernate;
using System.Threading;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Builder;
using System.Collections.Concurrent;
using Rhythm.Data.Configuration;

namespace Rhythm.Startup
{
	public static class ApplicationStartup
	{
		/// <summary>
		/// The semaphore starts at zero with a maximum of one, so RaiseStartup blocks until
		/// pre-start releases it. Releasing it at count one would throw SemaphoreFullException.
		/// </summary>
		static SemaphoreSlim preStartSemaphore = new SemaphoreSlim(0, 1);
		/// <summary>
		/// This is set at the start of PreStartAsync, so any later call returns at once.
		/// </summary>
		internal static volatile bool hasPreStarted = false;
		private static ApplicationStartupStatus s_Status;
		static ExceptionHandlerManager exManager;
		static ILogger logger;
		static ModuleLoadResult moduleResult;

		public static ApplicationStartupStatus Status
		{
			get { return s_Status; }
			internal set { s_Status = value; }
		}

		public static void PreStart(IContext wc, StartupArgument argument)
		{
			try
			{
				// Wait wraps an escaping exception, including one from the awaited module task, in
				// an AggregateException, which is then recorded like any other failure.
				PreStartAsync(wc, argument).Wait();
			}
			catch (Exception ex)
			{
				PreStartFail("Error While Execute PreStartAsync method", ex);
			}
		}

		public static async Task PreStartAsync(IContext context, StartupArgument argument)
		{
			if (ApplicationStartup.hasPreStarted)
			{
				return;
			}
			ApplicationStartup.hasPreStarted = true;

			var status = new ApplicationStartupStatus();
			status.HasPreStarted = true;
			status.AppDomainInstanceId = AppDomainEx.CurrentDomain.Id.ToStringInvariant();
			s_Status = status;
			var domain = AppDomainEx.CurrentDomain;
			// The key joins a 14-digit local timestamp, the domain id and a 32-character hex GUID
			// with underscores, so it differs across restarts even when the domain id repeats.
			var key = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + domain.Id.ToStringInvariant() + "_" + Guid.NewGuid().ToString("N");
			domain.SetData("k", key);
			domain.SetData("RhythmAppDomainInstanceId", key);
			//
			//产生服务运行期间的唯一性ID。
			//
			status.AppDomainInstanceId = key;

			try
			{
				status.AppDomainInstanceId = key;
				//
				// 获取服务启动的时间点。
				//
				status.Stopwatch = new Stopwatch();
				status.Stopwatch.Start();
				status.StartTime = DateTime.Now;
			}
			catch (Exception ex)
			{
				PreStartFail("Error While init Stopwatch PreStart method", ex);
			}

			// Each following step returns on failure because later steps depend on it. If this
			// step fails, the logger stays null, so PreStartFail then only records the error in
			// the status.
			try
			{
				Log.Initialize();
				logger = Log.For(typeof(ApplicationStartup));
			}
			catch (Exception ex)
			{
				PreStartFail("Error Log.Initialize", ex);
				return;
			}

			ErrorDisplayDriver driver;
			try
			{
				var temp = new ErrorDisplayDriver();
				ErrorDisplayDriver.Instance = temp;
				driver = temp;
			}
			catch (Exception ex)
			{
				PreStartFail("Error init ErrorDisplayDriver", ex);
				return;
			}


			try
			{
				var temp = new ExceptionHandlerManager();
				ExceptionHandlerManager.Default = temp;
				exManager = temp;

				MethodExceptionHandlerUtility.AddDefaults(ExceptionHandlerManager.Default);
			}
			catch (Exception ex)
			{
				PreStartFail("Error init ExceptionHandlerManager", ex);
				return;
			}


			try
			{
				IoC.Initialize();
			}
			catch (Exception ex)
			{
				PreStartFail("Error IoC.Initialize", ex);
				return;
			}


			IoC.Default.Register<IErrorDisplayDriver>(driver);
			IoC.Default.Register<IExceptionManager>(exManager);


			//
			//本地化管理器，初始化后无论如何都有一个默认实现。
			//
			var lm = new LocalizationManager();
			LocalizationManager.Instance = lm;
			IoC.Default.Register<LocalizationManager>(lm);
			ModuleInfo[] modules = null;
			try
			{
				// ModuleManager.Modules, set here, is later read by the Razor runtime compilation
				// options and by RaiseStartup.
				moduleResult = await ModuleLoader.InitializeAsync();
				modules = moduleResult.Modules;
				ModuleManager.Modules = modules;
			}
			catch (Exception ex)
			{
				PreStartFail("Error ModuleLoader.InitializeAsync()", ex);
				return;
			}
			try
			{
				LocalizationStartup.InitializeAsync(context, lm);
			}
			catch (Exception ex)
			{
				PreStartFail("Error Initialize LocalizationManager", ex);
				return;
			}

			try
			{
                RegisterModuleStartupEvents(modules);
			}
			catch (Exception ex)
			{
				PreStartFail("Error RegisterModuleStartupEvents", ex);
				return;
			}
			// The semaphore is released before the module task is awaited, so RaiseStartup can go
			// on while that task still runs.
			preStartSemaphore.Release();
			if (moduleResult != null)
			{
				var task = moduleResult.PreApplicationStartNonBlockTask;
				if (task != null && !task.IsCompleted)
				{
					await task;
				}
			}
		}

        private static void PreStartFail(string message, Exception ex)
        {
            string msg = message + " -> " + ex.Message;
            // The exception is swapped in atomically, so a later failure replaces an earlier one.
            Interlocked.Exchange(ref s_Status.startupException, new WrappedException(msg, ex));
            if (logger != null)
            {
                logger.Error(msg, ex);
            }
			// A failure after pre-start released the semaphore (in the awaited module task) must
			// not release it twice.
			if (preStartSemaphore.CurrentCount == 0)
			{
				preStartSemaphore.Release();
			}
		}

		public static void RaiseStartup(WorkContext wc, StartupArgument startupArgument)
		{
			var status=s_Status;
			// The status is checked before waiting so that a failure already recorded is rethrown
			// at once. It is checked again after the wait for a failure recorded while this thread
			// was blocked.
			if (status.StartupException != null)
			{
				throw status.StartupException;
			}
			preStartSemaphore.Wait();
			if (status.startupException != null)
			{
				throw status.startupException;
			}
			var modules = ModuleManager.Modules;
			var preeventcmd = new ApplicationPreStartupCommand(wc)
			{
				Input = startupArgument
			};
			var cmd = new ApplicationStartupCommand(wc)
			{
				Input = startupArgument
			};
			//
			// 很大情况下，是由于反射类型不存在引起的，因此，
			// 我们需要检查具体的问题原因。然后在相应的阶段对问题进行捕获。
			//
			try
			{
				CommandBus.Default.Dispatch<ApplicationPreStartupCommand, StartupArgument, object>(preeventcmd, wc);

                //
                // 在这里执行各种组件、服务和实体集合的初始化工作。
                //
                CommandBus.Default.Dispatch<ApplicationStartupCommand, StartupArgument, object>(cmd, wc);
                // The block is empty: only beginning and ending a trace for the startup command on
                // EventBus.Default happens here.
                using (wc.BeginTrace(cmd, EventBus.Default))
                {
                }
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                // A single loader exception is thrown by itself, several go into one
                // AggregateException, and with none the original is rethrown unchanged.
                var ls = ex.LoaderExceptions;
                if (ls == null || ls.Length == 0) throw;
                if (ls.Length == 1) throw ls[0];
                throw new AggregateException("An ReflectionTypeLoadException occurred:" + ex.Message, ls);
            }
			// Each default converter is added to the default, JavaScript and camel-case settings
			// alike.
			var jsonConverters = JsonUtility.Converters.Defaults;
			if (jsonConverters != null)
			{
				for (int i = 0; i < jsonConverters.Count; i++)
				{
					var cv = jsonConverters[i];
					JsonUtility.Settings.Default.Converters.Add(cv);
					JsonUtility.Settings.Javascript.Converters.Add(cv);
					JsonUtility.Settings.CamelCase.Converters.Add(cv);
				}
			}
			// Timing stops only if the stopwatch is still running, so the elapsed time spans
			// pre-start through startup.
			status.IsStarted = true;
			var sw = status.Stopwatch;
			if (sw.IsRunning)
			{
				sw.Stop();
				status.ElapsedMilliseconds = sw.ElapsedMilliseconds;
				status.CompleteTime = DateTime.Now;
			}
		}


		/// <summary>
		/// 将当前服务的事件引擎注册至 EventBus.Default 和 CommandBus.Default 中。
		/// 必须在所有反射后的程序集加载后调用
		/// </summary>
		static void RegisterModuleStartupEvents(ModuleInfo[] modules)
		{
			// The framework assembly is bound only when the event bus does not list it yet. Each
			// module's entry assembly and, when present, its data assembly are bound to both
			// buses, and any error is rewrapped with the module's directory name.
			var ea = typeof(ApplicationStartup).Assembly;
			var bus = EventBus.Default;
			var cmd = CommandBus.Default;
			if (!EventBus.Default.Assemblies.Contains(ea))
			{
				exManager.InvokeWithTarget(bus, bus.Init, ea);
				exManager.InvokeWithTarget(cmd, cmd.Init, ea);
			}

			if (modules != null)
			{
				for (int i = 0; i < modules.Length; i++)
				{
					var m = modules[i];
					try
					{
						exManager.InvokeWithTarget(bus, bus.Init, m.EntryAssembly);
						exManager.InvokeWithTarget(cmd, cmd.Init, m.EntryAssembly);

						if (m.DataAssembly != null)
						{
							exManager.InvokeWithTarget(bus, bus.Init, m.DataAssembly);
							exManager.InvokeWithTarget(cmd, cmd.Init, m.DataAssembly);
						}
					}
					catch (Exception ex)
					{
						throw new WrappedException("Error Init Event/Command Bus for Module '" + m.Directory.Name + "' -> " + ex.Message, ex);
					}
				}
			}
		}

		private static void PreLoadAssemblyType<T>()
		{
			// Reads the members of every exported type and the parameters of each method so their
			// metadata loads now. A type or method that fails is skipped, and the rest are still
			// read.
			var ts = typeof(T).Assembly.GetExportedTypes();
			for (int i = 0; i < ts.Length; i++)
			{
				MemberInfo[] ms;
				try
				{
					ms = ts[i].GetMembers();
				}
				catch (Exception)
				{
					continue;
				}
				for (int k = 0; k < ms.Length; k++)
				{
					var m = ms[k];
					if (m is MethodInfo)
					{
						//预先加载一个方法会获得更快的启动效果。
						try
						{
							((MethodInfo)m).GetParameters();
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}

        /// <summary>
        /// 预先加载GLOBAL/BIN目录下的所有程序集。
        /// </summary>
        public static void PreLoadAssemblyAsync(DirectoryInfo globalBinDirectory)
		{
			// The work is queued on the thread pool, so this returns at once. Each dll in the
			// directory is loaded with failures ignored, then the types of three libraries are
			// read, and a one-entry dictionary is serialized and parsed back with the result
			// discarded.
			System.Threading.ThreadPool.QueueUserWorkItem(state =>
			{
				var files = globalBinDirectory.GetFiles("*.dll");
				for (int i = 0; i < files.Length; i++)
				{
					try
					{
						System.Reflection.Assembly.LoadFrom(files[i].FullName);
					}
					catch (Exception)
					{
					}
				}
                //大概就是为了加载和连接各种类型信息，将它们加入到内存中吧。
				PreLoadAssemblyType<NHibernate.Cfg.Configuration>();
				PreLoadAssemblyType<FluentNHibernate.Cfg.FluentConfiguration>();
                PreLoadAssemblyType<Microsoft.AspNetCore.Mvc.Controller>();
				JsonConvert.DeserializeObject<Dictionary<string, string>>(JsonConvert.SerializeObject(new Dictionary<string, string>
				{
					{ "key1", "value1" }
				}));
			});
		}
	}
}
